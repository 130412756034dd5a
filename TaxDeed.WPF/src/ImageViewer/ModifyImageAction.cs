/*
 * Choices of how an image change is applied to existing images.
 */
namespace TaxDeed.WPF.ImageViewer
{
    public enum ModifyImageAction
    {
        Append,
        Replace,
        ReplaceAll,
        Insert
    }
}
