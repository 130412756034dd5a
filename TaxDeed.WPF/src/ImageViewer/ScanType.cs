/*
 * Image input choices, numbered from zero in declaration order.
 */
namespace TaxDeed.WPF.ImageViewer
{
    public enum ScanType
    {
        FileImport,
        Scan,
        ScanDuplex,
        ScanUI
    }
}
