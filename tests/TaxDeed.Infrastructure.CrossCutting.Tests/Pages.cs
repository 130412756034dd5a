using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;

// Mono's libgdiplus is not safe for drawing from several threads at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TaxDeed.Infrastructure.CrossCutting.Tests
{
    /// <summary>Pages the tests make: white letter-shaped pages at 100 dpi with printed text.</summary>
    internal static class Pages
    {
        internal static Bitmap Bitmap(string text, int width = 850, int height = 1100)
        {
            var bmp = new Bitmap(width, height);
            bmp.SetResolution(100, 100);
            using (var g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 28, FontStyle.Bold))
            {
                g.Clear(Color.White);
                g.DrawString(text, font, Brushes.Black, 40, 200);
            }
            return bmp;
        }

        internal static byte[] Png(string text, int width = 850, int height = 1100)
        {
            using (var bmp = Bitmap(text, width, height))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>A Group 4 TIFF page.</summary>
        internal static byte[] Tiff(string text, int width = 850, int height = 1100)
        {
            return Utilities.ImageManipulation.Tiff.FromSinglePagesToMultiPage(new List<byte[]> { Png(text, width, height) }, 0);
        }

        /// <summary>
        /// Mono's libgdiplus writes no resolution into the TIFFs it saves (Windows' GDI+ does): the test
        /// puts back the one the page was saved at.
        /// </summary>
        internal static byte[] WithResolution(byte[] tiff, int dpi)
        {
            using (var bmp = new Bitmap(new MemoryStream(tiff)))
            {
                bmp.SetResolution(dpi, dpi);
                using (var page = Atalasoft.Imaging.AtalaImage.FromBitmap(bmp))
                    return page.ToByteArray(new Atalasoft.Imaging.Codec.TiffEncoder { Compression = Atalasoft.Imaging.Codec.TiffCompression.Group4FaxEncoding });
            }
        }

        internal static Size SizeOf(byte[] image)
        {
            using (var bmp = new Bitmap(new MemoryStream(image))) return bmp.Size;
        }
    }
}
