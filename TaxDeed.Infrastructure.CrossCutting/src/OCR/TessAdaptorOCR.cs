/*
 * Exposes the static Tesseract OCR routine through an IOCRText instance.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.OCR
{
    public class TessAdaptorOCR : IOCRText
    {
        public string GetOCRText(byte[] image)
        {
            return TessOCR.GetOCRText(image);
        }
    }
}
