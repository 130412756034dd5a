/*
 * Converts a PDF into a multi-page TIFF with Aspose.Pdf, either from a byte array to a byte array
 * or from one file path to another. Both overloads set the license, open the document and render
 * pages 1 through the page count at 300 DPI, with CCITT Group 4 compression, 4 bits per pixel,
 * landscape shape and blank pages kept.
 */
using System.IO;
using Aspose.Pdf;
using Aspose.Pdf.Devices;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif
{
    public class PDFConverter
    {
        public static byte[] GetTifFromPDF(byte[] ba)
        {

            Aspose.Pdf.License license = new Aspose.Pdf.License();
            // The license is loaded by relative file name on every call, before the document is
            // opened.
            license.SetLicense("Aspose.Pdf.lic");
            Aspose.Pdf.Document doc = new Aspose.Pdf.Document(new MemoryStream(ba));

            int pageCount = doc.Pages.Count;

            Resolution resolution = new Resolution(300);
            TiffSettings tifSettings = new TiffSettings();
            tifSettings.Compression = CompressionType.CCITT4;
            tifSettings.Depth = ColorDepth.Format4bpp;
            tifSettings.Shape = ShapeType.Landscape;
            tifSettings.SkipBlankPages = false;

            TiffDevice tifDevice = new TiffDevice(resolution, tifSettings);
            using (MemoryStream containedInTifStream = new MemoryStream())
            {
                // Page numbers are 1-based, so 1 through pageCount covers every page; ToArray
                // copies the TIFF out before the stream is disposed.
                tifDevice.Process(doc, 1, pageCount, containedInTifStream);
                return containedInTifStream.ToArray();
            }

        }

        public static void GetTifFromPDF(string file, string outFile)
        {
            // Any existing output file is removed first, so the device writes a fresh file at that
            // path.
            if (File.Exists(outFile)) File.Delete(outFile);

            Aspose.Pdf.License license = new Aspose.Pdf.License();
            license.SetLicense("Aspose.Pdf.lic");
            Aspose.Pdf.Document doc = new Aspose.Pdf.Document(file);

            int pageCount = doc.Pages.Count;

            Resolution resolution = new Resolution(300);
            TiffSettings tifSettings = new TiffSettings();
            tifSettings.Compression = CompressionType.CCITT4;
            tifSettings.Depth = ColorDepth.Format4bpp;
            tifSettings.Shape = ShapeType.Landscape;
            tifSettings.SkipBlankPages = false;

            TiffDevice tifDevice = new TiffDevice(resolution, tifSettings);
            using (MemoryStream containedInTifStream = new MemoryStream())
            {
                tifDevice.Process(doc, 1, pageCount, outFile);
            }

        }
    }
}
