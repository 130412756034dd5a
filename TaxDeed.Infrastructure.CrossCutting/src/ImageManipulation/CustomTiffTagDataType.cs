/*
 * Lists TIFF field data types with the numeric codes the TIFF format uses, 1 through 13, plus None
 * as 0.
 */
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    public enum CustomTiffTagDataType
    {
        None = 0,
        Byte = 1,
        Ascii = 2,
        Short = 3,
        Long = 4,
        Rational = 5,
        SByte = 6,
        Undefined = 7,
        SShort = 8,
        SLong = 9,
        SRational = 10,
        Float = 11,
        Double = 12,
        Ifd = 13
    }
}
