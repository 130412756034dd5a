/*
 * Returns one fixed land description as OCR text for any image, so code using the OCR interface
 * gets the same text every time without running a recognition engine.
 */
using System;
using System.Linq;
using Tesseract;
using Aspose.Pdf;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.OCR
{
    public class MockOCR : IOCRText
    {
        /// <summary>
        /// The image bytes are never read, so null or empty input gives the same text.
        /// </summary>
        public string GetOCRText(byte[] image)
        {
            return "Southwest quarter of Southwest quarter (SW ¼ of SW ¼) and West Half of Southeast quarter of Southwest quarter (W½ E¼ SW¼) of Section Eleven (11), Township Four (4) North of Range Eight (8) West, containing sixty (60) acres of land, more or less, together with the residence, garage, barns and garden used by J. R. Doe, Jr. for the past ten (10) years, and also the garage building now being used as a pipe storage room, but there is excepted from this sale all other buildings and improvements on said property which are expressly reserved by the vendor.";
           
        }
    }

}
