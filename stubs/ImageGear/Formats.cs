// Stand-in for the ImageGear imaging toolkit's file formats (ImageGear.Formats and its Advanced and Office
// parts): the format list the code fills; pages are read with System.Drawing and written as TIFF.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;

namespace ImageGear.Formats
{
    public interface IImGearFormat
    {
    }

    public enum ImGearSavingModes { Overwrite, InsertPageAfter }

    public enum ImGearSavingFormats { TiffMMG4, PdfMMG4, Tiff, Pdf, Png, Jpeg, Bmp }

    public static class ImGearFileFormats
    {
        public static List<IImGearFormat> Filters { get; } = new List<IImGearFormat>();

        // Reads pageCount pages (-1: all) from firstPage on.
        public static ImGearDocument LoadDocument(Stream stream, int firstPage, int pageCount)
        {
            ImGearLicense.Demand();
            var doc = new ImGearDocument();
            var data = new MemoryStream();
            stream.CopyTo(data);
            var depths = TiffDepths(data);
            data.Position = 0;
            using (var image = Image.FromStream(data))
            {
                int frames = image.GetFrameCount(FrameDimension.Page);
                int last = pageCount < 0 ? frames : System.Math.Min(frames, firstPage + pageCount);
                for (int n = firstPage; n < last; n++)
                {
                    image.SelectActiveFrame(FrameDimension.Page, n);
                    var page = new ImGearRasterPage(image);
                    if (n < depths.Count && depths[n] == 1)
                    {
                        page.DIB.ColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Bitonal);
                        page.DIB.ChannelDepths = new[] { 1 };
                    }
                    doc.Pages.Add(page);
                }
            }
            return doc;
        }

        // Bits per pixel of each page of a TIFF (Mono's System.Drawing decodes 1-bit pages as 32-bit ones); none for other files.
        private static List<int> TiffDepths(MemoryStream data)
        {
            var depths = new List<int>();
            byte[] bytes = data.ToArray();
            if (bytes.Length < 4 || !(bytes[0] == 'I' && bytes[1] == 'I' || bytes[0] == 'M' && bytes[1] == 'M')) return depths;
            using (var tif = BitMiracle.LibTiff.Classic.Tiff.ClientOpen("in", "r", new MemoryStream(bytes), new BitMiracle.LibTiff.Classic.TiffStream()))
            {
                if (tif == null) return depths;
                do
                {
                    var bits = tif.GetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE);
                    var samples = tif.GetField(BitMiracle.LibTiff.Classic.TiffTag.SAMPLESPERPIXEL);
                    depths.Add((bits == null ? 1 : bits[0].ToInt()) * (samples == null ? 1 : samples[0].ToInt()));
                } while (tif.ReadDirectory());
            }
            return depths;
        }

        // Writes the page as a one-page TIFF: Group 4 when its depth is 1 bit, else RGB. PDF is not written here.
        public static void SavePage(ImGearPage page, Stream stream, int pageNumber, ImGearSavingModes saveMode, ImGearSavingFormats saveType)
        {
            ImGearLicense.Demand();
            if (saveType == ImGearSavingFormats.PdfMMG4 || saveType == ImGearSavingFormats.Pdf)
                throw new ImGearException("Saving as PDF is not available in this stand-in.");
            var resolution = page.DIB.ImageResolution;
            if (resolution != null && resolution.X > 0 && resolution.Y > 0) page.Bitmap.SetResolution(resolution.X, resolution.Y);
            byte[] tiff = StandIn.TiffPages.Write(new[] { page.Bitmap }, page.DIB.BitDepth == 1);
            stream.Write(tiff, 0, tiff.Length);
        }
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
