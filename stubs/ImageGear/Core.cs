// Stand-in for the ImageGear imaging toolkit's core (ImageGear.Core): licence settings, pages and their
// image data, drawn with System.Drawing. The licence accepts no solution key, so pages are neither loaded
// nor saved.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageGear.Core
{
    public class ImGearException : Exception
    {
        public ImGearException(string message) : base(message) { }
    }

    public static class ImGearLicense
    {
        public static void SetSolutionName(string name) { }
        public static void SetSolutionKey(int key1, int key2, int key3, int key4) { }

        // The stand-in cannot tell a valid solution key from another, so it accepts none: loading and saving
        // pages refuse, as the library does without a licence.
        internal static ImGearException Refusal()
        {
            return new ImGearException("ImageGear is not licensed: this stand-in accepts no solution key.");
        }
    }

    public delegate void ImGearWarningFunction(object reserved, int code, string message);

    public static class ImGearWarning
    {
        public static ImGearWarningFunction AddWarning { get; set; }
    }

    public enum ImGearColorSpaceIDs { Bitonal, RGB }

    public class ImGearColorSpace
    {
        public ImGearColorSpace(ImGearColorSpaceIDs value) { Value = value; }
        public ImGearColorSpaceIDs Value { get; }
    }

    public class ImGearResolution
    {
    }

    public class ImGearPalette
    {
    }

    public class ImGearDIB
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public ImGearColorSpace ColorSpace { get; set; }
        public int[] ChannelDepths { get; set; } = new int[0];
        public int BitDepth { get { int sum = 0; foreach (var d in ChannelDepths) sum += d; return sum; } }
        public ImGearPalette Palette { get; set; }
        public ImGearResolution ImageResolution { get; set; }
    }

    public abstract class ImGearPage
    {
        public ImGearDIB DIB { get; } = new ImGearDIB();

        // The pixels, held as 32-bit ARGB whatever the page's depth, so that they can be drawn on.
        internal Bitmap Bitmap { get; set; }
    }

    public class ImGearRasterPage : ImGearPage
    {
        public ImGearRasterPage(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocateData)
        {
            DIB.Width = width;
            DIB.Height = height;
            DIB.ColorSpace = colorSpace;
            DIB.ChannelDepths = channelDepths;
            Bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(Bitmap)) g.Clear(Color.White);
        }
    }

    public class ImGearDocument
    {
        public List<ImGearPage> Pages { get; } = new List<ImGearPage>();
    }

    public struct ImGearRectangle
    {
        public ImGearRectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
    }

    public struct ImGearRGBQuad
    {
        public ImGearRGBQuad(int red, int green, int blue) { Red = (byte)red; Green = (byte)green; Blue = (byte)blue; }
        public byte Red, Green, Blue;
    }
}

namespace ImageGear.Evaluation
{
    using ImageGear.Core;

    public static class ImGearEvaluationManager
    {
        // The evaluation licence is granted by the vendor's licence manager, which is not here: refused.
        public static void Initialize() => throw new ImGearException("ImageGear evaluation licence refused: no licence manager on this machine.");
    }
}
