// Stands in for ABCpdf 11 (TIFF pages to PDF and back). The library runs only under its licence; this stand-in
// installs no licence key it is handed, so a Doc cannot be made and every conversion stays behind the licence.
using System;
using System.Drawing;
using System.IO;

namespace WebSupergoo.ABCpdf11
{
    public static class XSettings
    {
        public static bool InstallRedistributionLicense(string license) { return false; }
    }

    public class XRect
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string String { get; set; }
    }

    public class XPoint
    {
        public string String { get; set; }
    }

    public class XImage : IDisposable
    {
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double HRes { get; private set; }
        public double VRes { get; private set; }
        public void SetData(byte[] data) { }
        public void Dispose() { }
    }

    public class XRendering
    {
        public enum Compression { CCITT4 }
        public enum ColorSpaceType { Bitonal }

        public double DotsPerInch { get; set; }
        public double DotsPerInchX { get; set; }
        public double DotsPerInchY { get; set; }
        public bool UseEmbeddedHalftone { get; set; }
        public int SaveQuality { get; set; }
        public string DefaultHalftone { get; set; }
        public Compression SaveCompression { get; set; }
        public ColorSpaceType ColorSpace { get; set; }
        public int BitsPerChannel { get; set; }
        public bool DrawAnnotations { get; set; }
        public bool SaveAppend { get; set; }
        public void Save(string name, Stream stream) { }
    }

    public class Doc : IDisposable
    {
        public Doc()
        {
            throw new InvalidOperationException("ABCpdf is not licensed: no licence was installed.");
        }

        public XRect Rect { get; } = new XRect();
        public XRect MediaBox { get; } = new XRect();
        public XRect CropBox { get; } = new XRect();
        public XPoint Pos { get; } = new XPoint();
        public XRendering Rendering { get; } = new XRendering();
        public int PageCount { get; private set; }
        public int PageNumber { get; set; }
        public int Page { get; set; }
        public void Read(string path) { }
        public void Read(byte[] data) { }
        public int AddPage() { return 0; }
        public int AddImage(XImage image) { return 0; }
        public int AddImageData(byte[] data) { return 0; }
        public int AddImageBitmap(Bitmap bitmap, bool transparent) { return 0; }
        public byte[] GetData() { return null; }
        public void Clear() { }
        public void Dispose() { }
    }
}
