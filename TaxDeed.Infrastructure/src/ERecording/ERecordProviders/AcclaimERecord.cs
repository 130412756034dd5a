/*
 * Submits a document for eRecording and later fetches the recorded package. SubmitDocument posts
 * the XML that StandardERecord builds and returns the service's transaction id. ReceiveDocument
 * fetches by the ERecord's transaction id and has the same StandardERecord fill the endorsement.
 * Neither method throws: any exception becomes text in Errors.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Dalvaza.Domain.MainModule.Entitiesx;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using PriaResponse = FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_RESPONSE_GROUP_Type;

namespace TaxDeed.Infrastructure.Repositories.ERecording.ERecordProviders
{
    /// <summary>
    /// eRecording through the Acclaim eRecord service: the PRIA package StandardERecord builds,
    /// sent with the agent's key and password; the recorded package is fetched by transaction id
    /// and its endorsement read the way StandardERecord reads it.
    /// </summary>
    public class AcclaimERecord : IERecordProvider
    {
        /// <summary>
        /// Goes with both the submit and the fetch request; it is not taken from the ERecord.
        /// </summary>
        private const string PriaVersion = "2.4.1";
        private readonly StandardERecord _pria = new StandardERecord();

        public ERecordSubmitReturn SubmitDocument(ERecord erecord, Document doc, Case caseInfo)
        {
            ERecordSubmitReturn result = new ERecordSubmitReturn();
            try
            {
                string xml = _pria.CreateERecordXML(erecord, doc, caseInfo);
                var client = AcclaimHelper.GetAcclaimServiceClient(erecord.EndPoint);
                SubmitPackageResponse response = client.SubmitPriaPackage(new SubmitPackageRequest { AgentKey = erecord.Agent, AgentPassword = erecord.Password, PriaPackage = xml, PriaVersion = PriaVersion });
                // Success means only that ErrorMessage is null or empty; TransactionID is copied
                // either way.
                result.Success = string.IsNullOrEmpty(response.ErrorMessage);
                result.Errors = response.ErrorMessage;
                result.TransactionID = response.TransactionId;
                // The XML is kept even when the service reported an error.
                result.PackageSubmittedXML = xml;
            }
            catch (Exception ex)
            {
                result.Success = false;
                // ToString gives the type, message, inner exceptions and stack trace.
                result.Errors = ex.ToString();
            }
            return result;
        }

        public ERecordReceiveReturn ReceiveDocument(ERecord erecord)
        {
            ERecordReceiveReturn result = new ERecordReceiveReturn();
            // Set up front so the error branch and the not-ready branch both report failure.
            result.Success = false;
            try
            {
                var client = AcclaimHelper.GetAcclaimServiceClient(erecord.EndPoint);
                // A null transaction id is sent as 0.
                GetPackageResponse response = client.GetPriaPackage(new GetPackageRequest { AgentKey = erecord.Agent, AgentPassword = erecord.Password, PriaVersion = PriaVersion, TransactionId = (int)erecord.TransactionId.GetValueOrDefault() });
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    result.Errors = response.ErrorMessage;
                }
                else if (string.IsNullOrEmpty(response.PriaPackage))
                {
                    // With no error and no package, the document is not recorded yet, and Success
                    // stays false.
                    result.NotReady = true;
                }
                else
                {
                    // Success and the raw XML are set before parsing. If deserialization throws,
                    // the catch turns Success back to false, but PackageReceivedXML keeps the
                    // text.
                    result.Success = true;
                    result.PackageReceivedXML = response.PriaPackage;
                    using (TextReader reader = new StringReader(response.PriaPackage))
                    {
                        // The root must be PRIA_RESPONSE_GROUP with no namespace; otherwise
                        // Deserialize throws InvalidOperationException.
                        var priaResponse = (PriaResponse)new XmlSerializer(typeof(PriaResponse)).Deserialize(reader);
                        if (priaResponse != null)
                            _pria.GetResponseEndorsement(ref result, priaResponse);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Errors = ex.ToString();
            }
            return result;
        }
    }
}
