// Stands in for Aspose.Pdf (PDF pages to TIFF). The library runs only under its licence; this stand-in accepts
// no licence file, so SetLicense refuses and every conversion stays behind the licence.
using System;
using System.IO;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("Aspose.Pdf is not licensed: the licence " + licenseName + " is not accepted.");
        }
    }

    public class Document
    {
        public Document(Stream input) { Pages = new PageCollection(); }

        public Document(string fileName) : this(Stream.Null) { }

        public PageCollection Pages { get; private set; }
    }

    public class PageCollection
    {
        public int Count { get; private set; }
    }
}

namespace Aspose.Pdf.Devices
{
    public enum CompressionType { CCITT4 }
    public enum ColorDepth { Format4bpp }
    public enum ShapeType { Landscape }

    public class Resolution
    {
        public Resolution(int value) { }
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
        public TiffDevice(Resolution resolution, TiffSettings settings) { }

        public void Process(Document document, int fromPage, int toPage, string outputFileName) { }

        public void Process(Document document, int fromPage, int toPage, Stream output) { }
    }
}
