using System;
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
            string folder = Path.Combine(Path.GetTempPath(), "TaxDeedTestLogs");
            string line = "trace " + Guid.NewGuid();

            TraceLogging.LogInfo(line);

            Assert.Contains(line, File.ReadAllText(Directory.GetFiles(folder, "*applog " + DateTime.Now.ToString("yyyy-MM-dd") + ".txt", SearchOption.AllDirectories)[0]));
        }
    }
}
