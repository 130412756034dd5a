// Stands in for ABCpdf 11: pages and images go into a PDF through PDFsharp 6.2.4; drawing a PDF page to an
// image hands on to Debian's poppler-utils (`pdftoppm`), and TIFF output goes through BitMiracle.LibTiff.NET.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace WebSupergoo.ABCpdf11
{
    public static class XSettings
    {
        public static bool InstallRedistributionLicense(string license) { return true; }
    }

    /// <summary>A rectangle in points, origin bottom left, as "left bottom right top" or a paper name.</summary>
    public class XRect
    {
        public double Left, Bottom, Right, Top;
        public double Width { get { return Right - Left; } set { Right = Left + value; } }
        public double Height { get { return Top - Bottom; } set { Top = Bottom + value; } }
        public string String
        {
            get { return string.Join(" ", new[] { Left, Bottom, Right, Top }.Select(v => v.ToString(CultureInfo.InvariantCulture))); }
            set
            {
                if (value == "Letter") value = "0 0 612 792";
                else if (value == "Legal") value = "0 0 612 1008";
                var v = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                Left = v[0]; Bottom = v[1]; Right = v[2]; Top = v[3];
            }
        }
    }

    public class XPoint
    {
        public double X, Y;
        public string String
        {
            get { return X.ToString(CultureInfo.InvariantCulture) + " " + Y.ToString(CultureInfo.InvariantCulture); }
            set { var v = value.Split(' '); X = double.Parse(v[0], CultureInfo.InvariantCulture); Y = double.Parse(v[1], CultureInfo.InvariantCulture); }
        }
    }

    public class XImage : IDisposable
    {
        internal byte[] Data;
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double HRes { get; private set; }
        public double VRes { get; private set; }

        public void SetData(byte[] data)
        {
            using (var bmp = new Bitmap(new MemoryStream(data)))
            {
                Width = bmp.Width; Height = bmp.Height; HRes = bmp.HorizontalResolution; VRes = bmp.VerticalResolution;
            }
            Data = data;
        }

        public void Dispose() { }
    }

    public class XRendering
    {
        public enum Compression { Auto, None, LZW, CCITT4, Jpeg }
        public enum ColorSpaceType { Rgb, Gray, Bitonal, Cmyk }

        private readonly Doc _doc;
        internal XRendering(Doc doc) { _doc = doc; }

        public double DotsPerInch { get { return DotsPerInchX; } set { DotsPerInchX = DotsPerInchY = value; } }
        public double DotsPerInchX { get; set; } = 72;
        public double DotsPerInchY { get; set; } = 72;
        public bool UseEmbeddedHalftone { get; set; }
        public int SaveQuality { get; set; }
        public string DefaultHalftone { get; set; }
        public Compression SaveCompression { get; set; }
        public ColorSpaceType ColorSpace { get; set; }
        public int BitsPerChannel { get; set; }
        public bool DrawAnnotations { get; set; }
        public bool SaveAppend { get; set; }

        /// <summary>Draws the doc's current page; the name's extension picks the format.</summary>
        public void Save(string name, Stream stream)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string pdf = Path.Combine(dir, "in.pdf");
                File.WriteAllBytes(pdf, _doc.GetData());
                Doc.Run("pdftoppm", string.Format(CultureInfo.InvariantCulture, "-png -rx {0} -ry {1} -f {2} -l {2} -singlefile \"{3}\" \"{4}\"",
                    DotsPerInchX, DotsPerInchY, _doc.PageNumber, pdf, Path.Combine(dir, "page")));
                using (var bmp = new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(dir, "page.png")))))
                {
                    bmp.SetResolution((float)DotsPerInchX, (float)DotsPerInchY);
                    string ext = Path.GetExtension(name).ToLowerInvariant();
                    byte[] bytes;
                    if (ext == ".tif" || ext == ".tiff")
                        bytes = StandIn.TiffPages.Write(new[] { bmp }, ColorSpace == ColorSpaceType.Bitonal || SaveCompression == Compression.CCITT4);
                    else
                    {
                        var ms = new MemoryStream();
                        bmp.Save(ms, ext == ".png" ? System.Drawing.Imaging.ImageFormat.Png : ext == ".bmp" ? System.Drawing.Imaging.ImageFormat.Bmp
                            : ext == ".gif" ? System.Drawing.Imaging.ImageFormat.Gif : System.Drawing.Imaging.ImageFormat.Jpeg);
                        bytes = ms.ToArray();
                    }
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            finally { Directory.Delete(dir, true); }
        }
    }

    public class Doc : IDisposable
    {
        private PdfDocument _pdf = new PdfDocument();

        public Doc()
        {
            Rendering = new XRendering(this);
            MediaBox.String = "Letter";
            Rect.String = "0 0 612 792";
        }

        public XRect Rect { get; } = new XRect();
        public XRect MediaBox { get; } = new XRect();
        public XRect CropBox { get; } = new XRect();
        public XPoint Pos { get; } = new XPoint();
        public XRendering Rendering { get; private set; }
        public int PageCount { get { return _pdf.PageCount; } }
        /// <summary>Page ids are the 1-based page numbers.</summary>
        public int PageNumber { get; set; }
        public int Page { get { return PageNumber; } set { PageNumber = value; } }

        public void Read(string path) { Read(File.ReadAllBytes(path)); }

        public void Read(byte[] data)
        {
            _pdf = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Modify);
            PageNumber = _pdf.PageCount > 0 ? 1 : 0;
            if (_pdf.PageCount > 0)
            {
                var box = _pdf.Pages[0].MediaBox;
                MediaBox.String = CropBox.String = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", box.X1, box.Y1, box.X2, box.Y2);
            }
        }

        public int AddPage()
        {
            var page = _pdf.AddPage();
            page.MediaBox = new PdfRectangle(new PdfSharp.Drawing.XPoint(MediaBox.Left, MediaBox.Bottom), new PdfSharp.Drawing.XPoint(MediaBox.Right, MediaBox.Top));
            return _pdf.PageCount;
        }

        public int AddImage(XImage image) { return AddImageData(image.Data); }

        public int AddImageData(byte[] data)
        {
            using (var bmp = new Bitmap(new MemoryStream(data))) return AddImageBitmap(bmp, false);
        }

        /// <summary>Draws the bitmap stretched to Rect on the current page.</summary>
        public int AddImageBitmap(Bitmap bitmap, bool transparent)
        {
            var png = new MemoryStream();
            bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            var page = _pdf.Pages[PageNumber - 1];
            using (var gfx = XGraphics.FromPdfPage(page))
            using (var img = PdfSharp.Drawing.XImage.FromStream(png))
                gfx.DrawImage(img, Rect.Left, page.Height.Point - Rect.Top, Rect.Width, Rect.Height);
            return PageNumber;
        }

        /// <summary>The PDF so far; PDFsharp closes a document it saves, so it is read back to go on.</summary>
        public byte[] GetData()
        {
            var ms = new MemoryStream();
            _pdf.Save(ms, false);
            _pdf = PdfReader.Open(new MemoryStream(ms.ToArray()), PdfDocumentOpenMode.Modify);
            return ms.ToArray();
        }

        public void Clear() { _pdf = new PdfDocument(); PageNumber = 0; }

        public void Dispose() { }

        internal static void Run(string program, string args)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                p.OutputDataReceived += (s, e) => { };
                p.BeginOutputReadLine();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(program + " failed: " + err);
            }
        }
    }
}
