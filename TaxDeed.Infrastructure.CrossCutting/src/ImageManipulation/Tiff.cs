/*
 * Splits multi-page TIFFs into one TIFF per page and joins pages into one multi-page TIFF, all in
 * memory. Each page goes through CopyPage, which copies the listed tags and the raw strips or
 * tiles from an open reader to a writer made by Write, so TIFF pixel data is not decoded or
 * re-encoded. Input that is not a TIFF is first made into a one-page TIFF by EncodePage, which
 * decodes it through System.Drawing. CreateCustomMsgTiff draws a message page and sends it down
 * that same path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LibTiff = BitMiracle.LibTiff.Classic;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    /// <summary>
    /// Splits a multi-page TIFF into single-page TIFFs and joins pages into one. Pages are copied with
    /// their encoded data and tags as they are, so a Group 4 page stays Group 4.
    /// </summary>
    public static class Tiff
    {
        /// <summary>
        /// These tags are copied from each source page. A tag the page lacks is skipped, and tags
        /// not in this list are not carried to the copy.
        /// </summary>
        private static readonly LibTiff.TiffTag[] PageTags =
        {
            LibTiff.TiffTag.IMAGEWIDTH, LibTiff.TiffTag.IMAGELENGTH, LibTiff.TiffTag.BITSPERSAMPLE, LibTiff.TiffTag.SAMPLESPERPIXEL,
            LibTiff.TiffTag.COMPRESSION, LibTiff.TiffTag.PHOTOMETRIC, LibTiff.TiffTag.FILLORDER, LibTiff.TiffTag.ORIENTATION,
            LibTiff.TiffTag.PLANARCONFIG, LibTiff.TiffTag.ROWSPERSTRIP, LibTiff.TiffTag.TILEWIDTH, LibTiff.TiffTag.TILELENGTH,
            LibTiff.TiffTag.XRESOLUTION, LibTiff.TiffTag.YRESOLUTION, LibTiff.TiffTag.RESOLUTIONUNIT, LibTiff.TiffTag.PREDICTOR,
            LibTiff.TiffTag.T4OPTIONS, LibTiff.TiffTag.T6OPTIONS, LibTiff.TiffTag.COLORMAP, LibTiff.TiffTag.EXTRASAMPLES,
            LibTiff.TiffTag.SAMPLEFORMAT, LibTiff.TiffTag.JPEGTABLES, LibTiff.TiffTag.YCBCRSUBSAMPLING, LibTiff.TiffTag.REFERENCEBLACKWHITE,
            LibTiff.TiffTag.DOCUMENTNAME, LibTiff.TiffTag.IMAGEDESCRIPTION, LibTiff.TiffTag.ARTIST, LibTiff.TiffTag.SOFTWARE, LibTiff.TiffTag.DATETIME
        };

        /// <summary>
        /// Each directory of the input becomes its own TIFF, numbered page 0 of 1. SetDirectory
        /// comes before each copy because CopyPage reads the reader's current directory.
        /// </summary>
        public static List<byte[]> ToSinglePages(this byte[] image)
        {
            var pages = new List<byte[]>();
            using (var from = Open(image))
            {
                short count = from.NumberOfDirectories();
                for (short i = 0; i < count; i++)
                {
                    from.SetDirectory(i);
                    pages.Add(Write(to => CopyPage(from, to, 0, 1)));
                }
            }
            return pages;
        }

        public static List<byte[]> GetSinglePagesBytes(string fileName)
        {
            return ToSinglePages(File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// Joins the pages, in order, into one TIFF; every page of a multi-page input is taken. A page that
        /// is not a TIFF (PNG, JPEG, BMP) is first saved as one: Group 4 for saveFormat 0, else LZW.
        /// </summary>
        public static byte[] FromSinglePagesToMultiPage(List<byte[]> pages, int saveFormat = 0)
        {
            if (pages == null || pages.Count == 0)
                throw new ArgumentException("There are no pages to join.", nameof(pages));
            // TIFF input passes through untouched, and anything else is encoded as one page first,
            // so every source below can be opened as a TIFF.
            var sources = pages.Select(p => IsTiff(p) ? p : EncodePage(p, saveFormat)).ToList();
            // The total is counted first because each copied page records it in PAGENUMBER. For
            // example, a 3-page TIFF plus a PNG gives 4, with pages numbered 0 to 3.
            int total = sources.Sum(s => { using (var t = Open(s)) return (int)t.NumberOfDirectories(); });
            int pageNumber = 0;
            return Write(to =>
            {
                foreach (var source in sources)
                    using (var from = Open(source))
                        for (short i = 0; i < from.NumberOfDirectories(); i++)
                        {
                            from.SetDirectory(i);
                            // pageNumber runs across all sources rather than per source, so
                            // numbering continues from one input to the next.
                            CopyPage(from, to, pageNumber++, total);
                        }
            });
        }

        public static void FromSinglePagesToMultiPage(List<byte[]> pages, string fileName)
        {
            File.WriteAllBytes(fileName, FromSinglePagesToMultiPage(pages));
        }

        /// <summary>
        /// A letter page (8.5 x 11 in at 200 dpi, landscape when asked) holding the message in large
        /// print, put where a page could not be made; Group 4.
        /// </summary>
        public static byte[] CreateCustomMsgTiff(string message, bool landscape)
        {
            // 1700 x 2200 pixels at 200 dpi is 8.5 x 11 inches; landscape swaps the sides.
            int w = landscape ? 2200 : 1700, h = landscape ? 1700 : 2200;
            using (var bmp = new Bitmap(w, h))
            {
                bmp.SetResolution(200, 200);
                using (var g = Graphics.FromImage(bmp))
                using (var font = new Font(FontFamily.GenericSansSerif, 36, FontStyle.Bold))
                {
                    g.Clear(Color.White);
                    g.DrawString(message, font, Brushes.Black, new RectangleF(100, 100, w - 200, h - 200),
                        new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }
                var ms = new MemoryStream();
                // The drawing is saved as PNG only so EncodePage can read it back, and saveFormat
                // 0 makes it a bitonal Group 4 page.
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return EncodePage(ms.ToArray(), 0);
            }
        }

        private static bool IsTiff(byte[] data)
        {
            // This checks the TIFF header. Byte order 'II' has 42 in byte 2 (little-endian), and
            // 'MM' has it in byte 3 (big-endian). Input of four bytes or fewer is not taken as
            // TIFF.
            return data.Length > 4 && ((data[0] == 'I' && data[1] == 'I' && data[2] == 42) || (data[0] == 'M' && data[1] == 'M' && data[3] == 42));
        }

        private static LibTiff.Tiff Open(byte[] data)
        {
            var tif = LibTiff.Tiff.ClientOpen("in", "r", new MemoryStream(data), new LibTiff.TiffStream());
            // A null from ClientOpen becomes an exception, so callers never get a null reader.
            if (tif == null)
                throw new ArgumentException("The image is not a readable TIFF.");
            return tif;
        }

        private static byte[] Write(Action<LibTiff.Tiff> write)
        {
            var ms = new MemoryStream();
            using (var to = LibTiff.Tiff.ClientOpen("out", "w", ms, new LibTiff.TiffStream()))
                write(to);
            // The buffer is read only after the writer is disposed, so whatever it finishes on
            // close is in the returned bytes.
            return ms.ToArray();
        }

        private static void CopyPage(LibTiff.Tiff from, LibTiff.Tiff to, int pageNumber, int pageCount)
        {
            foreach (var tag in PageTags)
            {
                var value = from.GetField(tag);
                if (value != null)
                    to.SetField(tag, value.Select(v => v.Value).ToArray());
            }
            to.SetField(LibTiff.TiffTag.SUBFILETYPE, LibTiff.FileType.PAGE);
            // PAGENUMBER holds this page's zero-based index and the total page count.
            to.SetField(LibTiff.TiffTag.PAGENUMBER, pageNumber, pageCount);
            bool tiled = from.IsTiled();
            // Data moves in the source's own layout (tiles or strips), chunk by chunk and still
            // compressed. The copied tags must describe that data, so the compression, strip and
            // tile tags are in PageTags.
            int chunks = tiled ? from.NumberOfTiles() : from.NumberOfStrips();
            for (int i = 0; i < chunks; i++)
            {
                var buffer = new byte[tiled ? from.RawTileSize(i) : from.RawStripSize(i)];
                if (tiled) { from.ReadRawTile(i, buffer, 0, buffer.Length); to.WriteRawTile(i, buffer, buffer.Length); }
                else { from.ReadRawStrip(i, buffer, 0, buffer.Length); to.WriteRawStrip(i, buffer, buffer.Length); }
            }
            // Ends this page's directory, so the next CopyPage on the same writer starts a new
            // page.
            to.WriteDirectory();
        }

        /// <summary>Any image System.Drawing reads, as a one-page TIFF: bitonal Group 4 for saveFormat 0, else RGB LZW.</summary>
        private static byte[] EncodePage(byte[] image, int saveFormat)
        {
            using (var bmp = new Bitmap(new MemoryStream(image)))
            {
                int w = bmp.Width, h = bmp.Height;
                bool bitonal = saveFormat == 0;
                return Write(to =>
                {
                    to.SetField(LibTiff.TiffTag.IMAGEWIDTH, w);
                    to.SetField(LibTiff.TiffTag.IMAGELENGTH, h);
                    to.SetField(LibTiff.TiffTag.XRESOLUTION, (double)bmp.HorizontalResolution);
                    to.SetField(LibTiff.TiffTag.YRESOLUTION, (double)bmp.VerticalResolution);
                    to.SetField(LibTiff.TiffTag.RESOLUTIONUNIT, LibTiff.ResUnit.INCH);
                    to.SetField(LibTiff.TiffTag.PLANARCONFIG, LibTiff.PlanarConfig.CONTIG);
                    to.SetField(LibTiff.TiffTag.ROWSPERSTRIP, h);
                    to.SetField(LibTiff.TiffTag.SAMPLESPERPIXEL, bitonal ? 1 : 3);
                    to.SetField(LibTiff.TiffTag.BITSPERSAMPLE, bitonal ? 1 : 8);
                    to.SetField(LibTiff.TiffTag.PHOTOMETRIC, bitonal ? LibTiff.Photometric.MINISWHITE : LibTiff.Photometric.RGB);
                    to.SetField(LibTiff.TiffTag.COMPRESSION, bitonal ? LibTiff.Compression.CCITTFAX4 : LibTiff.Compression.LZW);
                    // Bitonal rows pack 8 pixels per byte, rounded up, so a width of 1700 needs
                    // 213 bytes. RGB rows take 3 bytes per pixel.
                    var row = new byte[bitonal ? (w + 7) / 8 : w * 3];
                    for (int y = 0; y < h; y++)
                    {
                        // The row is cleared each time because bitonal pixels are set by OR-ing
                        // bits in, and a bit left from the previous row would show as black.
                        Array.Clear(row, 0, row.Length);
                        for (int x = 0; x < w; x++)
                        {
                            // With MINISWHITE a set bit is black. A pixel is black when A is above
                            // 127 and R+G+B is below 384, an average under 128; grey 100,100,100
                            // sums to 300 and is black. Bits fill from the high end, so x=9 sets
                            // 0x40 in byte 1.
                            Color c = bmp.GetPixel(x, y);
                            if (!bitonal) { row[x * 3] = c.R; row[x * 3 + 1] = c.G; row[x * 3 + 2] = c.B; }
                            else if (c.A > 127 && c.R + c.G + c.B < 384) row[x / 8] |= (byte)(0x80 >> (x % 8));
                        }
                        to.WriteScanline(row, y);
                    }
                    to.WriteDirectory();
                });
            }
        }
    }
}
