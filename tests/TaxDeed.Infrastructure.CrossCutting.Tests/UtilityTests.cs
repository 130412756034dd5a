/*
 * Checks password hashing by round trip, and checks that trace logging writes a given line into a
 * file under the configured log folder.
 */
using System;
using System.Configuration;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Password;
using Xunit;

namespace TaxDeed.Infrastructure.CrossCutting.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void APasswordValidatesAgainstItsHashAndAWrongOneDoesNot()
        {
            string hash = PasswordHash.CreateHash("s3cret!");

            Assert.True(PasswordHash.ValidatePassword("s3cret!", hash));
            Assert.False(PasswordHash.ValidatePassword("s3cret?", hash));
        }

        [Fact]
        public void ATraceLineIsWrittenToTheLogFolder()
        {
            // The folder comes from the logpath app setting; a fresh GUID in the line means a
            // match can only come from this run.
            string folder = ConfigurationManager.AppSettings["logpath"];
            string line = "trace " + Guid.NewGuid();

            TraceLogging.LogInfo(line);

            // Any day's file: the date may roll over between the write and the read.
            Assert.Contains(Directory.GetFiles(folder, "*applog *.txt", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains(line));
        }
    }
}
