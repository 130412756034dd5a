using System;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Password;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using Xunit;

namespace TaxDeed.Infrastructure.CrossCutting.Tests
{
    public class Receipt
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public decimal? Amount { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string Scratch { get; set; }
    }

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
        public void AnObjectGoesToXmlAndBack()
        {
            var receipt = new Receipt { Id = 7, Name = "Smith & Sons", Amount = 12.50m, Scratch = "not kept" };

            var back = Serializer.DeserializeResponse<Receipt>(Serializer.SerializeResponse(receipt, receipt.GetType()));

            Assert.Equal(new object[] { 7L, "Smith & Sons", 12.50m, null }, new object[] { back.Id, back.Name, back.Amount, back.Scratch });
        }

        [Fact]
        public void TextThatIsNotTheTypeReadsAsNull()
        {
            Assert.Null(Serializer.DeserializeResponse<Receipt>("<Other><Id>1</Id></Other>"));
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
