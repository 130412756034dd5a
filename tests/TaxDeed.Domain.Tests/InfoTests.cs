/*
 * Tests reading typed settings, turning an exception into a log record, saving and reloading a log
 * as XML, gathering workstation details, resolving country calculator links, and handing out
 * sequence numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaxDeed.Domain.Entities;
using Xunit;

namespace TaxDeed.Domain.Tests
{
    public class InfoTests
    {
        // Keys match trimmed and in any case; typed readers turn unknown or undefined values into defaults.
        [Theory]
        [InlineData("2", NSFOption.AllowAndUseTodaysDate)]
        [InlineData("7", NSFOption.None)]
        public void SettingsAreReadThroughTheRetriever(string nsf, NSFOption expected)
        {
            // NSFOption "2" maps to AllowAndUseTodaysDate, while "7" is not a defined value and
            // gives None. The SMTP server is trimmed, the non-numeric port gives 0, and a missing
            // key gives "".
            var settings = new Setting.Retriever(new List<Setting>
            {
                new Setting { SettingKey = " nsfoption ", SettingValue = nsf },
                new Setting { SettingKey = "SMTPServer", SettingValue = " mail.county.gov " },
                new Setting { SettingKey = "SMTPPort", SettingValue = "x" },
            });
            Assert.Equal(expected, settings.NSFOption);
            Assert.Equal("mail.county.gov", settings.GetSMTPSettings().Server);
            Assert.Equal(0, settings.GetSMTPSettings().Port);
            Assert.Equal("", settings.GetValueForKey("missing"));
        }

        [Fact]
        public void AnErrorBecomesALogRecord()
        {
            // Throwing and catching the exception fills in its stack trace, so LogStack can
            // contain this method's name.
            Exception error;
            try { throw new InvalidOperationException("posting failed"); }
            catch (Exception ex) { error = ex; }

            // The second argument is expected to become CreateByUserId.
            var log = LogInfo.CreateNew(error, 42);

            Assert.Equal("ERROR", log.LogCategory);
            Assert.Equal("posting failed", log.LogMessage);
            Assert.Equal("System.InvalidOperationException", log.LogType);
            Assert.Contains("AnErrorBecomesALogRecord", log.LogStack);
            Assert.Equal(42, log.CreateByUserId);
            Assert.False(string.IsNullOrEmpty(log.WorkstationName));
        }

        [Fact]
        public void ALogRecordSavedAgainReplacesTheFile()
        {
            // A random temp file keeps the test independent of other files.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var log = new LogInfo { LogMessage = "first" };
            log.SaveToXML(path);
            log.LogMessage = "second";
            // The second save is expected to replace the file's contents, so loading it back
            // returns only "second".
            log.SaveToXML(path);
            Assert.Equal("second", LogInfo.LoadXMLFromFile(path).LogMessage);
            File.Delete(path);
        }

        [Fact]
        public void WorkStationInfoIsGatheredAndWrittenAsXml()
        {
            // The workstation name is compared with the machine name ignoring case. The XML round
            // trip is expected to keep the name and the install path.
            var ws = WorkStation.UpdateInfo(new WorkStation());

            Assert.Equal(Environment.MachineName, ws.WorkstationName, ignoreCase: true);
            Assert.False(string.IsNullOrEmpty(ws.OSBits));
            var copy = WorkStation.LoadXML(ws.ToXML());
            Assert.Equal(ws.WorkstationName, copy.WorkstationName);
            Assert.Equal(ws.InstallPath, copy.InstallPath);
        }

        [Fact]
        public void CountryNamesResolveToTheirCalculatorLink()
        {
            // The name lookup is expected to ignore case, since "canada" finds Canada's link.
            Assert.Contains(Country.GetCountries(), c => c.CountryName == "Canada" && c.CountryCode == "10054");
            Assert.EndsWith("country=10054&m=1&p=0&o=1", Country.GetLinkByName("canada"));
        }

        [Fact]
        public void ACounterStoredWithoutAValueHandsOutNumbersInTurn()
        {
            // A new counter hands out 0 and then 1. The large getter shares the same counter and
            // continues with 2.
            var counter = new SequenceNumber();
            Assert.Equal(0L, counter.GetAndAdvanceSequenceNumber());
            Assert.Equal(1L, counter.GetAndAdvanceSequenceNumber());
            Assert.Equal(2m, counter.GetAndAdvanceLargeSequenceNumber());
        }
    }
}
