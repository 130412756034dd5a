// Stands in for the HTML Renderer for WPF (HTML text drawn to an image): a renderer, so a plain stand-in
// that answers with a white image of the asked width, one line high.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    public static class HtmlRender
    {
        public static void AddFontFamily(FontFamily fontFamily) { }

        public static BitmapFrame RenderToImage(string html, Size minSize, Size maxSize)
        {
            int width = (int)System.Math.Max(1, System.Math.Max(minSize.Width, maxSize.Width)), height = (int)System.Math.Max(1, System.Math.Max(minSize.Height, 20));
            var white = new byte[width * height];
            for (int i = 0; i < white.Length; i++) white[i] = 255;
            return BitmapFrame.Create(BitmapSource.Create(width, height, 96, 96, PixelFormats.Gray8, null, white, width));
        }
    }
}
