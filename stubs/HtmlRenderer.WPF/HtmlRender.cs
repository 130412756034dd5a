// Stands in for the HTML Renderer for WPF (HTML text drawn to an image): a renderer, which is not here, so
// rendering says so.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    public static class HtmlRender
    {
        public static void AddFontFamily(FontFamily fontFamily) { }

        public static BitmapFrame RenderToImage(string html, Size minSize, Size maxSize)
            => throw new NotSupportedException("The HTML renderer is not installed on this machine.");
    }
}
