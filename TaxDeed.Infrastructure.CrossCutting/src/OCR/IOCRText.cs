/*
 * Contract for extracting recognised text from raw image bytes as one string.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.OCR
{
    public interface IOCRText
    {
        string GetOCRText(byte[] image);
    }
}
