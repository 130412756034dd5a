/*
 * Selects which subset of images GetImageSet returns.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging
{
    public enum ImageType
    {
        Normal = 0,
        Original = 1,
        HiddenImages = 2,
        NonHiddenImages = 3
    }
}
