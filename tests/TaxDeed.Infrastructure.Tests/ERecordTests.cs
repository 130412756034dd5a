/*
 * Checks that the standard e-recording provider's private endorsement reader fills a receive
 * result from a PRIA response group deserialized from inline XML. The private method is reached by
 * reflection.
 */
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.Repositories.ERecording.ERecordProviders;
using Xunit;

namespace TaxDeed.Infrastructure.Tests
{
    public class ERecordTests
    {
        // A recorded response whose KEY list has no "._OrderID" key still yields the endorsement,
        // and the transaction id taken from the status reply is kept.
        [Fact]
        public void ResponseWithoutAnOrderIdKeyStillRecordsTheEndorsement()
        {
            // The only KEY is CaseNumber. The endorsement supplies instrument number, volume, date
            // and a nested page number.
            const string xml = "<PRIA_RESPONSE_GROUP><RESPONSE><KEY _Name=\"CaseNumber\" _Value=\"2019-0042\" /><RESPONSE_DATA><PRIA_RESPONSE><PACKAGE><PRIA_DOCUMENT>"
                + "<RECORDING_ENDORSEMENT _InstrumentNumberIdentifier=\"2019012345\" _Volume=\"1234\" _RecordedDateTime=\"2019-05-06T10:30:00\"><_VOLUME_PAGE _NumberIdentifier=\"56\" /></RECORDING_ENDORSEMENT>"
                + "</PRIA_DOCUMENT></PACKAGE></PRIA_RESPONSE></RESPONSE_DATA></RESPONSE></PRIA_RESPONSE_GROUP>";
            var response = (PRIA_RESPONSE_GROUP_Type)new XmlSerializer(typeof(PRIA_RESPONSE_GROUP_Type)).Deserialize(new StringReader(xml));
            // The result is read back from args[0] after the call. That way the test sees it
            // whether the method changes the object in place or replaces it through a ref
            // parameter.
            var args = new object[] { new ERecordReceiveReturn { Success = true, TransactionID = 77 }, response };

            typeof(StandardERecord).GetMethod("GetResponseEndorsement", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new StandardERecord(), args);

            var result = (ERecordReceiveReturn)args[0];
            Assert.True(result.Success);
            // The arrays are compared element by element as boxed values, so each expected
            // literal's type must match its property's type. This is why 77 is written as 77L.
            Assert.Equal(new object[] { "2019012345", "1234", "56", 77L, new System.DateTime(2019, 5, 6, 10, 30, 0) },
                new object[] { result.CFN, result.Book, result.Page, result.TransactionID, result.RecordDate });
        }
    }
}
