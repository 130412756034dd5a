/*
 * Three OCR choices, numbered from zero in declaration order.
 */
namespace TaxDeed.WPF.ImageViewer
{
    public enum OCRMode
    {
        OCRLegal,
        OCRParcelID,
        OCRClipboard
    }
}
