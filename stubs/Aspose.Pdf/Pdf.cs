// Stands in for Aspose.Pdf (PDF pages to TIFF): hands on to Debian's poppler-utils (`pdfinfo` for the
// page count, `pdftoppm` to draw the pages), then joins the drawn pages into one TIFF through BitMiracle.LibTiff.NET.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(string licenseName) { }
    }

    public class Document
    {
        internal readonly byte[] Data;

        public Document(Stream input)
        {
            using (var ms = new MemoryStream()) { input.CopyTo(ms); Data = ms.ToArray(); }
            Pages = new PageCollection(Poppler.PageCount(Data));
        }

        public Document(string fileName) : this(File.OpenRead(fileName)) { }

        public PageCollection Pages { get; private set; }
    }

    public class PageCollection
    {
        internal PageCollection(int count) { Count = count; }
        public int Count { get; private set; }
    }

    internal static class Poppler
    {
        internal static string Run(string program, string args)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(program + " failed with exit code " + p.ExitCode);
                return output;
            }
        }

        internal static int PageCount(byte[] pdf)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, pdf);
                return int.Parse(Regex.Match(Run("pdfinfo", "\"" + file + "\""), @"Pages:\s*(\d+)").Groups[1].Value);
            }
            finally { File.Delete(file); }
        }
    }
}

namespace Aspose.Pdf.Devices
{
    public enum CompressionType { LZW, CCITT4, CCITT3, RLE, None }
    public enum ColorDepth { Default, Format8bpp, Format4bpp, Format1bpp }
    public enum ShapeType { None, Landscape, Portait }

    public class Resolution
    {
        public Resolution(int value) { X = value; Y = value; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class TiffSettings
    {
        public CompressionType Compression { get; set; }
        public ColorDepth Depth { get; set; }
        public ShapeType Shape { get; set; }
        public bool SkipBlankPages { get; set; }
    }

    public class TiffDevice
    {
        private readonly Resolution _resolution;
        private readonly TiffSettings _settings;

        public TiffDevice(Resolution resolution, TiffSettings settings)
        {
            _resolution = resolution;
            _settings = settings;
        }

        public void Process(Document document, int fromPage, int toPage, string outputFileName)
        {
            using (var fs = File.Create(outputFileName)) Process(document, fromPage, toPage, fs);
        }

        public void Process(Document document, int fromPage, int toPage, Stream output)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string pdf = Path.Combine(dir, "in.pdf");
                File.WriteAllBytes(pdf, document.Data);
                Poppler.Run("pdftoppm", string.Format("-tiff -r {0} -f {1} -l {2} \"{3}\" \"{4}\"", _resolution.X, fromPage, toPage, pdf, Path.Combine(dir, "p")));
                var pages = Directory.GetFiles(dir, "p*.tif").OrderBy(f => f).Select(f => new Bitmap(new MemoryStream(File.ReadAllBytes(f)))).ToList();
                byte[] tiff = StandIn.TiffPages.Write(pages, _settings.Compression == CompressionType.CCITT4);
                output.Write(tiff, 0, tiff.Length);
                pages.ForEach(p => p.Dispose());
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
