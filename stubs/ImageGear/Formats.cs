// Stand-in for the ImageGear imaging toolkit's file formats (ImageGear.Formats and its Advanced and Office
// parts): the format list the code fills; loading and saving pages stay behind the licence, which refuses.
using System.Collections.Generic;
using System.IO;
using ImageGear.Core;

namespace ImageGear.Formats
{
    public interface IImGearFormat
    {
    }

    public enum ImGearSavingModes { InsertPageAfter }

    public enum ImGearSavingFormats { TiffMMG4, PdfMMG4 }

    public static class ImGearFileFormats
    {
        public static List<IImGearFormat> Filters { get; } = new List<IImGearFormat>();

        public static ImGearDocument LoadDocument(Stream stream, int firstPage, int pageCount) => throw ImGearLicense.Refusal();

        public static void SavePage(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes saveMode, ImGearSavingFormats saveType)
            => throw ImGearLicense.Refusal();
    }

    public static class ImGearCommonFormats
    {
        public static void Initialize() { }
    }

    public static class ImGearCameraRawFormats
    {
        public static void Initialize() { }
    }

    public static class ImGearAdvancedFormats
    {
        public static void Initialize() { }
    }
}

namespace ImageGear.Formats.Advanced
{
    // The namespace the client imports for the advanced formats; ImGearAdvancedFormats stands in ImageGear.Formats.
    public static class ImGearAdvancedFormatsInfo
    {
    }
}

namespace ImageGear.Formats.Office
{
    public static class ImGearOffice
    {
        // Word documents need the vendor's office component, which is not here: no format is made.
        public static ImageGear.Formats.IImGearFormat CreateWordFormat() => null;
    }
}
