// Stands in, under Mono only, for the WPF imaging types (PresentationCore) that the stamping and printing
// code names; Mono has no WPF. With it the code loads and its plain-text paths run; the WPF-only paths
// (HTML stamps, the WPF TIFF encoder) answer that WPF is not on this machine.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media
{
    public class FontFamily { }

    public static class Fonts
    {
        public static ICollection<FontFamily> GetFontFamilies(string location) { return new List<FontFamily>(); }
    }

    public abstract class ImageSource
    {
        public abstract double Width { get; }
        public abstract double Height { get; }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal static Exception NoWpf() { return new PlatformNotSupportedException("WPF imaging is not on this machine."); }
        public override double Width { get { throw NoWpf(); } }
        public override double Height { get { throw NoWpf(); } }
        public double DpiX { get { throw NoWpf(); } }
        public double DpiY { get { throw NoWpf(); } }
        public int PixelWidth { get { throw NoWpf(); } }
        public int PixelHeight { get { throw NoWpf(); } }
        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride) { throw NoWpf(); }
    }

    public abstract class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(BitmapSource source) { throw NoWpf(); }
    }

    public class BitmapImage : BitmapSource
    {
        public Stream StreamSource { get; set; }
        public void BeginInit() { }
        public void EndInit() { throw NoWpf(); }
    }

    public enum TiffCompressOption { Default, None, Ccitt3, Ccitt4, Lzw, Rle, Zip }

    public abstract class BitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();
        public void Save(Stream stream) { throw BitmapSource.NoWpf(); }
    }

    public class PngBitmapEncoder : BitmapEncoder { }

    public class TiffBitmapEncoder : BitmapEncoder
    {
        public TiffCompressOption Compression { get; set; }
    }
}
