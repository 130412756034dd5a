/*
 * Implements the e-recording provider with fixed results and contacts no service. SubmitDocument
 * always reports success with cross-reference "123" and an empty submitted XML. ReceiveDocument
 * reports a recorded document built from constant values, plus any test images found on local
 * disk.
 */
using System;
using System.Xml.Serialization;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.Repositories.ERecording.PriaClasses;
using System.IO;

namespace TaxDeed.Infrastructure.Repositories.ERecording.ERecordProviders
{
    public class OnCoreERecord : IERecordProvider
    {
        public ERecordSubmitReturn SubmitDocument(ERecord erecord, Document doc, Case caseInfo)
        {
            ERecordSubmitReturn result = new ERecordSubmitReturn();

            try
            {
                string loginName = "";
                string documentTitle = "";
                bool sendImages = false;
                bool isSingleCertSale = false;
                int authorizeErrorHandlingId = 0;
                bool authorizeErrorIds = false;
                int globalerrorId = 0;
                string errorMessageAdditional = "";

                result.Success = true;
                result.CrossRefNumber = "123";
                result.PackageSubmittedXML = "";
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Errors = ex.ToString();
            }

            return result;
        }

        public ERecordReceiveReturn ReceiveDocument(ERecord erecord)
        {
            ERecordReceiveReturn result = new ERecordReceiveReturn();
            try
            {
                string loginName = "";
                string xmlReceived = "";

                // Success is set to true before the image files are read. A failed read takes the
                // catch below, which sets it back to false and stores the full exception text in
                // Errors.
                result.Success = true;
                // Transaction ID, CFN, book type, book and page are constants. Only RecordDate
                // varies, taking the local current time.
                result.TransactionID = 4434343;
                result.CFN = "789012";
                result.BookType = "OR";
                result.Book = "123";
                result.Page = "456";
                result.RecordDate = DateTime.Now;
                result.PackageReceivedXML = "";

                // Images come from two fixed local paths, each added only if the file exists, so
                // the list ends with zero, one or two images. Both images get ImageSequence 0.
                if (File.Exists(@"c:\temp\test.tif"))
                {
                    ERecordReceiveImage img = new ERecordReceiveImage();
                    img.ImageSequence = 0;
                    img.ImageBytes = File.ReadAllBytes(@"c:\temp\test.tif");
                    result.Images.Add(img);
                }
                if (File.Exists(@"c:\temp\test2.tif"))
                {
                    ERecordReceiveImage img = new ERecordReceiveImage();
                    img.ImageSequence = 0;
                    img.ImageBytes = File.ReadAllBytes(@"c:\temp\test2.tif");
                    result.Images.Add(img);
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
