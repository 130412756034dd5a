// Stand-in for the ImageGear imaging toolkit's processing, annotation (ART) and display namespaces: merging
// pages and burning text marks in with System.Drawing; a reduction sets the page's depth.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ImageGear.Core;

namespace ImageGear.Processing
{
    public enum ImGearMergeModes { Copy }
    public enum ImGearBitonalReductionModes { Halftoning }
    public enum ImGearReductionMethods { Bitonal }

    public class ImGearBitonalReductionOptions
    {
        public ImGearBitonalReductionModes Mode { get; set; }
    }

    public class ImGearReductionOptions
    {
        public ImGearBitonalReductionOptions Bitonal { get; } = new ImGearBitonalReductionOptions();
    }

    public static class ImGearRasterProcessing
    {
        // Copies source onto target with its top-left corner at (x, y).
        public static void Merge(ImGearRasterPage target, ImGearRasterPage source, int x, int y, ImGearMergeModes mode)
        {
            using (var g = Graphics.FromImage(target.Bitmap))
                g.DrawImage(source.Bitmap, x, y, source.Bitmap.Width, source.Bitmap.Height);
        }

        /// <summary>
        /// Only the page's recorded colour space and depth change; the pixels stay 32-bit colour,
        /// whereas ImageGear's reduction converts the image data itself. Options and method are
        /// ignored here.
        /// </summary>
        public static void Reduce(ImGearRasterPage page, ImGearColorSpace colorSpace, int[] channelDepths, ImGearReductionMethods method, ImGearReductionOptions options)
        {
            page.DIB.ColorSpace = colorSpace;
            page.DIB.ChannelDepths = channelDepths;
        }
    }
}

namespace ImageGear.ART
{
    public enum ImGearARTFontStyles { Regular, Bold }
    public enum ImGearARTCoordinatesType { Page }
    public enum ImGearARTBurnInOptions { Apply }

    public abstract class ImGearARTMark
    {
    }

    public class ImGearARTText : ImGearARTMark
    {
        public ImGearARTText(ImGearRectangle rect, string text, ImGearRGBQuad color) { Rectangle = rect; Text = text; ForegroundColor = color; }
        public ImGearRectangle Rectangle { get; set; }
        public string Text { get; set; }
        public ImGearRGBQuad ForegroundColor { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public ImGearARTFontStyles FontStyleART { get; set; }
    }

    public class ImGearARTPage
    {
        public List<ImGearARTMark> Marks { get; } = new List<ImGearARTMark>();
        public void AddMark(ImGearARTMark mark, ImGearARTCoordinatesType coordinates) => Marks.Add(mark);
    }

    public static class ImGearART
    {
        // Draws each text mark into its rectangle on a copy of the page; the copy is 24-bit RGB.
        public static ImGearPage BurnIn(ImGearPage page, ImGearARTPage art, ImGearARTBurnInOptions options, object marks)
        {
            var result = new ImGearRasterPage(page.DIB.Width, page.DIB.Height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
            result.DIB.Palette = page.DIB.Palette;
            result.DIB.ImageResolution = page.DIB.ImageResolution;
            using (var g = Graphics.FromImage(result.Bitmap))
            {
                g.DrawImage(page.Bitmap, 0, 0, page.Bitmap.Width, page.Bitmap.Height);
                foreach (var text in art.Marks.OfType<ImGearARTText>())
                {
                    var style = text.FontStyleART == ImGearARTFontStyles.Bold ? FontStyle.Bold : FontStyle.Regular;
                    var r = text.Rectangle;
                    using (var font = new Font(text.FontName ?? "Arial", (float)(text.FontSize > 0 ? text.FontSize : 10), style))
                    using (var brush = new SolidBrush(Color.FromArgb(text.ForegroundColor.Red, text.ForegroundColor.Green, text.ForegroundColor.Blue)))
                        g.DrawString(text.Text, font, brush, new RectangleF(r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top));
                }
            }
            return result;
        }
    }
}

namespace ImageGear.Windows.Forms
{
    public static class ImGearWinForms
    {
        public static void AddWarning(object reserved, int code, string message)
            => System.Diagnostics.Trace.WriteLine("ImageGear warning " + code + ": " + message);
    }
}

namespace ImageGear.Display.NET
{
    // The namespace the client imports for ImageGear's display.
    public class ImGearPageDisplay
    {
    }
}

namespace ImageGear.Cleanup
{
    // The namespace the client imports for ImageGear's image clean-up.
    public static class ImGearCleanup
    {
    }
}

namespace ImageGear.Presentation.Codes
{
    // The namespace the client imports for ImageGear's barcode reading.
    public static class ImGearBarcodes
    {
    }
}
