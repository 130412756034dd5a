/*
 * Sends a tax-deed document to a recording service as PRIA request XML over a WCF client, and
 * later fetches the recorded result. SubmitDocument builds the request tree through
 * CreateRequestGroup and the smaller Create helpers, embeds the page images as Base64, serializes
 * the tree and submits it. ReceiveDocument asks for the package status using the cross-reference
 * number that served as the package identifier. Once the package is posted, it deserializes the
 * returned PRIA response, and GetResponseEndorsement and GetResponseImages copy the recording
 * details and page images into the result. Both public methods catch all exceptions and report
 * them through Success and Errors.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Web.Services;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.Repositories.ERecording.PriaClasses;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;

namespace TaxDeed.Infrastructure.Repositories.ERecording.ERecordProviders
{
    public class StandardERecord : IERecordProvider
    {
        /// <summary>
        /// Assembles the request tree from the top down. CreateRequest must run before
        /// CreatePriaRequest and the document assignment, because each later step writes into the
        /// single element the previous step created. Reordering these steps throws a
        /// NullReferenceException.
        /// </summary>
        private PriaRequestv242.PRIA_REQUEST_GROUP_Type CreateRequestGroup(ERecord erecord, Document doc, Case caseInfo)
        {
            PriaRequestv242.PRIA_REQUEST_GROUP_Type requestG = new PriaRequestv242.PRIA_REQUEST_GROUP_Type();
            requestG.PRIAVersionIdentifier = "2.4.1";    
            requestG.SUBMITTING_PARTY = new PriaRequestv242.PRIA_SUBMITTING_PARTY_Type[1];
            requestG.SUBMITTING_PARTY[0] = new PriaRequestv242.PRIA_SUBMITTING_PARTY_Type();
            // The ERecord's Agent is sent as the submitting party's login account.
            requestG.SUBMITTING_PARTY[0].LoginAccountIdentifier = erecord.Agent;

            requestG.REQUEST = CreateRequest();
            requestG.REQUEST[0].PRIA_REQUEST = CreatePriaRequest(erecord);

            requestG.REQUEST[0].PRIA_REQUEST[0].PACKAGE[0].PRIA_DOCUMENT = CreatePriaDocument(erecord, doc, caseInfo);

            // Three keys are always sent, in this order: case number, parcel ID and payment type.
            // The case's ERecordNoSendCaseNumAndParcel flag blanks the first two values but keeps
            // their names.
            requestG.REQUEST[0].KEY = new PriaRequestv242.PRIA_KEY_Type[3];
            requestG.REQUEST[0].KEY[0] = new PriaRequestv242.PRIA_KEY_Type();
            requestG.REQUEST[0].KEY[0]._Name = "._CaseNumber";
            if (!caseInfo.ERecordNoSendCaseNumAndParcel)
            {
                requestG.REQUEST[0].KEY[0]._Value = caseInfo.CaseNumber;
            }
            else
            {
                requestG.REQUEST[0].KEY[0]._Value = "";
            }
            requestG.REQUEST[0].KEY[1] = new PriaRequestv242.PRIA_KEY_Type();
            requestG.REQUEST[0].KEY[1]._Name = "._ParcelID";
            if (!caseInfo.ERecordNoSendCaseNumAndParcel)
            {
                requestG.REQUEST[0].KEY[1]._Value = caseInfo.ParcelID;
            }
            else
            {
                requestG.REQUEST[0].KEY[1]._Value = "";
            }
            requestG.REQUEST[0].KEY[2] = new PriaRequestv242.PRIA_KEY_Type();
            requestG.REQUEST[0].KEY[2]._Name = "._PaymentType";
            requestG.REQUEST[0].KEY[2]._Value = erecord.PaymentType;

            return requestG;
        }

        private PriaRequestv242.REQUEST_Type[] CreateRequest()
        {
            PriaRequestv242.REQUEST_Type[] req = new PriaRequestv242.REQUEST_Type[1];
            req[0] = new PriaRequestv242.REQUEST_Type();
            // DateTime.Now.ToString() uses the current culture's default format, so the timestamp
            // text depends on the server's locale.
            req[0].RequestDateTime = DateTime.Now.ToString();
            return req;
        }

        private PriaRequestv242.PRIA_REQUEST_Type[] CreatePriaRequest(ERecord erecord)
        {
            PriaRequestv242.PRIA_REQUEST_Type[] pRequest = new PriaRequestv242.PRIA_REQUEST_Type[1];
            pRequest[0] = new PriaRequestv242.PRIA_REQUEST_Type();
            pRequest[0].PACKAGE = new PriaRequestv242.PRIA_PACKAGE_Type[1];
            pRequest[0].PACKAGE[0] = new PriaRequestv242.PRIA_PACKAGE_Type();
            // The cross-reference number becomes the package identifier. ReceiveDocument later
            // checks status and retrieves the package by the same CrossRefNum, so both calls must
            // see the same value.
            pRequest[0].PACKAGE[0]._Identifier = erecord.CrossRefNum;
            
            return pRequest;
        }

        private PriaRequestv242.PRIA_DOCUMENT_Type[] CreatePriaDocument(ERecord erecord, Document doc, Case caseInfo)
        {
            PriaRequestv242.PRIA_DOCUMENT_Type[] docs = new PriaRequestv242.PRIA_DOCUMENT_Type[1];
            docs[0] = new PriaRequestv242.PRIA_DOCUMENT_Type();
            docs[0].DocumentNonRecordableIndicator = "N";
            docs[0].PRIAVersionIdentifier = "2.4.1";
            docs[0].RecordableDocumentSequenceIdentifier = "1";
            // The document type is sent as Other, and the ERecord's DocType is carried in _Code.
            docs[0].RecordableDocumentType = PriaRequestv242.PRIA_RecordableDocumentTypeEnumerated.Other;
            docs[0].RecordableDocumentTypeOtherDescription = "";
            docs[0]._Code = erecord.DocType;
            docs[0].CONSIDERATION = new PriaRequestv242.PRIA_CONSIDERATION_Type[1];
            docs[0].CONSIDERATION[0] = new PriaRequestv242.PRIA_CONSIDERATION_Type();
            // ConsiderationType "0" sends a zero amount. Any other value, null included, sends the
            // case's ERecordConsideration result as text.
            if (erecord.ConsiderationType == "0")
            {
                docs[0].CONSIDERATION[0]._Amount = "0";
            }
            else
            {
                docs[0].CONSIDERATION[0]._Amount = caseInfo.ERecordConsideration().ToString();
            }


            List<string> directNames = new List<string>();
            List<string> reverseNames = new List<string>();
            string[] names = null;

            // DirectNames and ReverseNames are newline-separated lists. Splitting "A\n\nB\n" gives
            // "A", "", "B" and "". The empty entries are dropped, leaving A and B, while entries
            // made only of spaces are kept.
            if (!string.IsNullOrEmpty(erecord.DirectNames))
            {
                names = erecord.DirectNames.Split("\n".ToCharArray());
                if (names != null && names.Count() > 0)
                {
                    foreach (string item in names)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            directNames.Add(item);
                        }
                    }
                }
            }
            names = null;
            if (!string.IsNullOrEmpty(erecord.ReverseNames))
            {
                names = erecord.ReverseNames.Split("\n".ToCharArray());
                if (names != null && names.Count() > 0)
                {
                    foreach (string item in names)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            reverseNames.Add(item);
                        }
                    }
                }
            }
            // Each direct name becomes a grantor and each reverse name a grantee, all sent as
            // unparsed non-person entities. With no names, that array is never created and stays
            // null.
            if (directNames.Count() > 0)
            {
                docs[0].GRANTOR = new PriaRequestv242.PRIA_GRANTOR_Type[directNames.Count()];
                for (int i = 0; i < directNames.Count(); i++)
                {
                    docs[0].GRANTOR[i] = new PriaRequestv242.PRIA_GRANTOR_Type();
                    docs[0].GRANTOR[i]._UnparsedName = directNames[i];
                    docs[0].GRANTOR[i].NonPersonEntityIndicator = "Y";
                }
            }

            if (reverseNames.Count() > 0)
            {
                docs[0].GRANTEE = new PriaRequestv242.PRIA_GRANTEE_Type[reverseNames.Count()];
                for (int i = 0; i < reverseNames.Count(); i++)
                {
                    docs[0].GRANTEE[i] = new PriaRequestv242.PRIA_GRANTEE_Type();
                    docs[0].GRANTEE[i]._UnparsedName = reverseNames[i];
                    docs[0].GRANTEE[i].NonPersonEntityIndicator = "Y";
                }
            }


            docs[0] = EmbedPriaDocument(docs[0], doc);

            return docs;
        }

        /// <summary>
        /// Embeds images only when DocumentImages and NormalImages are both non-null and
        /// NormalImages has entries. Otherwise pDoc comes back unchanged, with no EMBEDDED_FILE.
        /// </summary>
        private PriaRequestv242.PRIA_DOCUMENT_Type EmbedPriaDocument(PriaRequestv242.PRIA_DOCUMENT_Type pDoc, Document doc)
        {
            if (doc.DocumentImages != null && doc.NormalImages != null && doc.NormalImages.Count() > 0)
            {
                pDoc.EMBEDDED_FILE = new PriaRequestv242.PRIA_EMBEDDED_FILE_Type[doc.NormalImages.Count()];

                // Images are written in ImageSequence order. i starts at -1 and is raised before
                // use, so the first image fills slot 0 and the last fills slot Count - 1 of the
                // array sized above.
                var singleImages = doc.NormalImages.OrderBy(t => t.ImageSequence);
                int i = -1;
                foreach (var image in singleImages)
                {
                    // Each entry must be a DocumentImage. Anything else throws
                    // InvalidCastException, which the catch in SubmitDocument reports.
                    DocumentImage di = (DocumentImage)image;
                    i++;
                    // The file name joins the document Id and the image sequence, so document 42,
                    // sequence 3 becomes "42_3.tif".
                    string fileNameInDocFolder = string.Format(@"{0}_{1}.tif", doc.Id.ToString(), di.ImageSequence.ToString());
                    pDoc.EMBEDDED_FILE[i] = new PriaRequestv242.PRIA_EMBEDDED_FILE_Type();
                    pDoc.EMBEDDED_FILE[i].EmbeddedFileName = fileNameInDocFolder;
                    pDoc.EMBEDDED_FILE[i].EmbeddedFileType = "Image";
                    pDoc.EMBEDDED_FILE[i].FileDescription = "singlepage tif";
                    pDoc.EMBEDDED_FILE[i].FileEncodingType = "Base64";
                    pDoc.EMBEDDED_FILE[i].MIMEType = "TIF";
                    // TempImageBytes are Base64-encoded into a standalone XML text node, which is
                    // set as the only item of DOCUMENT.Any. The serializer then writes the encoded
                    // image as that element's text.
                    XmlDocument xDoc = new XmlDocument();
                    XmlNode node = xDoc.CreateNode(XmlNodeType.Text, null, null);
                    node.Value = Convert.ToBase64String(di.TempImageBytes);
                    pDoc.EMBEDDED_FILE[i].DOCUMENT = new pria24.DOCUMENT_Type();
                    pDoc.EMBEDDED_FILE[i].DOCUMENT.Any = new XmlNode[1];
                    pDoc.EMBEDDED_FILE[i].DOCUMENT.Any.SetValue(node, 0);
                }

            }
            return pDoc;
        }

        /// <summary>
        /// Serializes the request tree to a string. A StringWriter reports UTF-16 as its encoding,
        /// so the XML declaration in the returned text names utf-16.
        /// </summary>
        internal string CreateERecordXML(ERecord erecord, Document doc, Case caseInfo)
        {
            PriaRequestv242.PRIA_REQUEST_GROUP_Type requestG = CreateRequestGroup(erecord, doc, caseInfo);
            
            string retVal = null;
            XmlSerializer xml = new XmlSerializer(requestG.GetType());

            using (StringWriter sw = new StringWriter(new StringBuilder()))
            {
                xml.Serialize(sw, requestG);
                retVal = sw.ToString();
            }
            return retVal;
        }

        public ERecordSubmitReturn SubmitDocument(ERecord erecord, Document doc, Case caseInfo)
        {
            ERecordSubmitReturn result = new ERecordSubmitReturn();

            try
            {
                string xml = null;
                string wcfResult = null;

                xml = CreateERecordXML(erecord, doc, caseInfo);
                using (ERecordWCFServiceClient svcClient = ERecordWCFServiceHelper.GetERecordWCFServiceClient(erecord.EndPoint))
                {
                    // The client is disposed when the using block ends, before the reply is
                    // examined.
                    wcfResult = svcClient.SubmitPackage("1", "1", xml);
                }
                // A null or empty reply leaves Success at its default and PackageSubmittedXML
                // unset. Otherwise "true" or "false" in any letter case sets Success directly, any
                // other text counts as failure, and the sent XML is kept either way.
                if (!string.IsNullOrEmpty(wcfResult))
                {
                    bool receivedStatus = false;
                    if (Boolean.TryParse(wcfResult, out receivedStatus))
                    {
                        result.Success = receivedStatus;
                    }
                    else
                    {
                                            result.Success = false;
                    }

                    
                    result.PackageSubmittedXML = xml;
                }

            }
            catch (Exception ex)
            {
                // Any exception from building, serializing or sending ends here, with the full
                // exception text in Errors.
                result.Success = false;
                result.Errors = ex.ToString();
            }

            return result;
        }


        public ERecordReceiveReturn ReceiveDocument(ERecord erecord)
        {
            ERecordReceiveReturn result = new ERecordReceiveReturn(); 
            // Success starts false, so a status not matched below produces a failed result with no
            // Errors and NotReady not set.
            result.Success = false;
            try
            {
                string xmlReceived = "";
                string wcfResult = "";
                using (ERecordWCFServiceClient svcClient = ERecordWCFServiceHelper.GetERecordWCFServiceClient(erecord.EndPoint))
                {
                    wcfResult = svcClient.GetPackageStatus(erecord.CrossRefNum);
                    // The status reply is read as "id|status". With "4434|posted", TransactionID
                    // becomes 4434 and wcfResult becomes "posted". Later parts are rejoined with
                    // "|", so "7|suspended: x|y" leaves "suspended: x|y". A reply without "|" is
                    // tested as a whole, and a non-numeric first part leaves TransactionID
                    // unchanged.
                    string[] words = wcfResult.Split('|');
                    if (words != null && words.Count() > 1)
                    {
                        long transactionId = 0;
                        if (long.TryParse(words[0], out transactionId))
                        {
                            result.TransactionID = transactionId;
                        }
                        int ix = 0;
                        wcfResult = "";
                        foreach (string word in words)
                        {
                            ix++;
                            if (ix > 1)
                            {
                                if (ix > 2)
                                {
                                    wcfResult += "|";
                                }
                                wcfResult += word;
                            }
                        }
                    }
                    // Only a posted package is fetched. An empty reply or "error" in any case is a
                    // failure, and "pending" after NullSafeTrimToLower marks the package as not
                    // ready. Any other text is taken as the response XML.
                    if (string.Compare(wcfResult, "posted", true) == 0)
                    {
                        xmlReceived = svcClient.RetrievePackage(erecord.CrossRefNum);
                        if (string.IsNullOrEmpty(xmlReceived) || string.Compare(xmlReceived, "error", true) == 0)
                        {
                            result.Success = false;
                            result.Errors = string.Format("Empty package received or error on wcf for CrossRefNum: {0}!", erecord.CrossRefNum);
                        }
                        else if (xmlReceived.NullSafeTrimToLower() == "pending")
                        {
                            result.NotReady = true;
                            result.Success = false;
                        }
                        else
                        {
                            result.Success = true;
                        }
                    }                    
                    else if (wcfResult.Length >= 9 && string.Compare(wcfResult.Substring(0, 9), "suspended", true) == 0)
                    {
                        // A status that starts with "suspended" in any case carries its reason
                        // from index 11 onward, so "Suspended: Missing page" gives "Missing page".
                        // A status of 9 or 10 characters throws on this Substring and ends in the
                        // catch.
                        result.Success = false;
                        result.Errors = wcfResult.Substring(11, wcfResult.Length - 11);
                    }
                    else if (string.Compare(wcfResult, "pending", true) == 0)
                    {
                        // Pending is not an error. NotReady tells the caller to ask again later.
                        result.NotReady = true;
                        result.Success = false;
                    }
                }
                // Only a successful fetch is parsed. The raw XML is stored first and then
                // deserialized as a PRIA response group. Malformed XML throws, and the catch sets
                // Success to false with the exception text in Errors.
                if (result.Success)
                {
                    result.PackageReceivedXML = xmlReceived;
                    var serializerP = new XmlSerializer(typeof(FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_RESPONSE_GROUP_Type));
                    FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_RESPONSE_GROUP_Type priaResponse = null;
                    using (TextReader reader = new StringReader(xmlReceived))
                    {
                        priaResponse = (FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_RESPONSE_GROUP_Type)serializerP.Deserialize(reader);
                    }

                    if (priaResponse != null)
                    {
                        GetResponseEndorsement(ref result, priaResponse);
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

        internal void GetResponseEndorsement(ref ERecordReceiveReturn result, FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_RESPONSE_GROUP_Type priaResponse)
        {
            // Walks RESPONSE, RESPONSE_DATA, the first PRIA response, its PACKAGE and its first
            // PRIA_DOCUMENT. If any link is null or empty, the method returns without touching
            // result, so the Success already set by the caller stays true.
            if (priaResponse.RESPONSE != null && priaResponse.RESPONSE.RESPONSE_DATA != null && priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type != null &&
                priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type.Count() > 0 && priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0] != null &&
                priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0].PACKAGE != null && priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0].PACKAGE.PRIA_DOCUMENT != null &&
                priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0].PACKAGE.PRIA_DOCUMENT.Count() > 0 && priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0].PACKAGE.PRIA_DOCUMENT[0] != null)
            {
                FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_RECORDING_ENDORSEMENT_Type endorsement = priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0].PACKAGE.PRIA_DOCUMENT[0].RECORDING_ENDORSEMENT;
                if (endorsement != null)
                {
                    // The instrument number becomes CFN, the volume becomes Book, and the volume
                    // type description becomes BookType.
                    result.CFN = endorsement._InstrumentNumberIdentifier;
                    result.Book = endorsement._Volume;
                    result.BookType = endorsement._VolumeTypeOtherDescription;
                    long orderId = 0;
                    // A missing KEY array or "._OrderID" key leaves TransactionID as it was. The
                    // name comparison is case-sensitive.
                    if (long.TryParse(priaResponse.RESPONSE.KEY?.Where(x => string.Compare(x._Name, "._OrderID") == 0).FirstOrDefault()?._Value, out orderId))
                    {
                        result.TransactionID = orderId;
                    }
                    // A recorded date that fails to parse falls back to the local current time, so
                    // RecordDate is always filled once an endorsement exists.
                    DateTime recDate = DateTime.MinValue;
                    if (DateTime.TryParse(endorsement._RecordedDateTime, out recDate))
                    {
                        result.RecordDate = recDate;
                    }
                    else
                    {
                        result.RecordDate = DateTime.Now;
                    }
                    // Only the first volume page is used. With none, Page keeps its earlier value.
                    if (endorsement._VOLUME_PAGE != null && endorsement._VOLUME_PAGE.Count() > 0)
                    {
                        result.Page = endorsement._VOLUME_PAGE[0]._NumberIdentifier; 
                    }

                    


                    FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_EMBEDDED_FILE_Type[] embeddedFiles = priaResponse.RESPONSE.RESPONSE_DATA.PRIA_RESPONSE_Type[0].PACKAGE.PRIA_DOCUMENT[0].EMBEDDED_FILE;

                    // Images are replaced only when the first document carries embedded files.
                    // Otherwise result.Images keeps whatever it already held.
                    if (embeddedFiles != null && embeddedFiles.Count() > 0)
                    {
                        result.Images = GetResponseImages(embeddedFiles);
                    }
                }
                else
                {
                    // A document without a recording endorsement counts as a failure, even though
                    // the package was posted and parsed.
                    result.Success = false;
                    result.Errors = "Unable to process endorsement from xml.";
                }
            }
        }

        /// <summary>
        /// Decodes each embedded file's Base64 DOCUMENT text and passes the bytes to
        /// Tiff.ToSinglePages. Every byte array it returns becomes one image. Invalid Base64 throws
        /// FormatException, which the catch in ReceiveDocument reports.
        /// </summary>
        private List<ERecordReceiveImage> GetResponseImages(FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_EMBEDDED_FILE_Type[] embeddedFiles)
        {
            List<ERecordReceiveImage> images = new List<ERecordReceiveImage>();

            if (embeddedFiles != null && embeddedFiles.Count() > 0)
            {
                foreach (FENRIZA.ERecord.PriaClasses.PRIA_RESPONSE_v2_4_2_STD.PRIA_EMBEDDED_FILE_Type file in embeddedFiles)
                {
                    List<byte[]> pageImages = Tiff.ToSinglePages(Convert.FromBase64String(file.DOCUMENT));
                    if (pageImages != null && pageImages.Count() > 0)
                    {
                        // The counter restarts at 1 for each file, so two files of two pages each
                        // yield sequences 1, 2, 1, 2.
                        int ctr = 1;
                        foreach (byte[] image in pageImages)
                        {
                            ERecordReceiveImage i = new ERecordReceiveImage();
                            i.ImageSequence = ctr;
                            i.ImageBytes = image;
                            images.Add(i);
                            ctr++;
                        }
                    }
                }
            }
            return images;
        }
    }
}
