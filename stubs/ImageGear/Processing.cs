// Stand-in for the ImageGear imaging toolkit's processing, annotation (ART) and display namespaces: the
// members called; the pixel work needs the imaging engine, which is not here.
using System.Collections.Generic;
using ImageGear.Core;

namespace ImageGear.Processing
{
    public enum ImGearMergeModes { Copy, Add, Subtract, And, Or, Xor }
    public enum ImGearBitonalReductionModes { Threshold, Halftoning, ErrorDiffusion }
    public enum ImGearReductionMethods { Bitonal, Gray, Palette }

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
        public static void Merge(ImGearRasterPage target, ImGearRasterPage source, int x, int y, ImGearMergeModes mode)
            => throw new ImGearException("The ImageGear imaging engine is not installed on this machine.");

        public static void Reduce(ImGearRasterPage page, ImGearColorSpace colorSpace, int[] channelDepths, ImGearReductionMethods method, ImGearReductionOptions options)
            => throw new ImGearException("The ImageGear imaging engine is not installed on this machine.");
    }
}

namespace ImageGear.ART
{
    public enum ImGearARTFontStyles { Regular, Bold, Italic, Underline }
    public enum ImGearARTCoordinatesType { Page, Device }
    public enum ImGearARTBurnInOptions { Apply, Selected }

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
        public static ImGearPage BurnIn(ImGearPage page, ImGearARTPage art, ImGearARTBurnInOptions options, object marks)
            => throw new ImGearException("The ImageGear imaging engine is not installed on this machine.");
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
