// Stands in for Atalasoft DotImage (stamping a page): hands on to System.Drawing (Mono's libgdiplus) for the
// drawing, and to BitMiracle.LibTiff.NET for writing the TIFF with its compression and tags.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Atalasoft.Imaging
{
    public struct Dpi
    {
        public Dpi(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    /// <summary>A page held as a 32 bpp bitmap, so that it can be drawn on whatever it was read from.</summary>
    public class AtalaImage : IDisposable
    {
        internal Bitmap Bitmap;

        internal AtalaImage(int width, int height, Dpi resolution)
        {
            Bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Bitmap.SetResolution((float)resolution.X, (float)resolution.Y);
        }

        /// <summary>
        /// The page read from a file is always redrawn into a 32 bpp ARGB bitmap here, whereas
        /// DotImage keeps the pixel format the file has.
        /// </summary>
        public AtalaImage(string fileName) : this(new Bitmap(new MemoryStream(File.ReadAllBytes(fileName)))) { }

        private AtalaImage(Bitmap source) : this(source.Width, source.Height, new Dpi(source.HorizontalResolution, source.VerticalResolution))
        {
            using (var g = Graphics.FromImage(Bitmap)) g.DrawImage(source, 0, 0, source.Width, source.Height);
        }

        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }
        public Dpi Resolution { get { return new Dpi(Bitmap.HorizontalResolution, Bitmap.VerticalResolution); } }

        public static AtalaImage FromByteArray(byte[] data)
        {
            using (var source = new Bitmap(new MemoryStream(data))) return new AtalaImage(source);
        }

        public static AtalaImage FromBitmap(Bitmap bitmap) { return new AtalaImage(bitmap); }

        public static AtalaImage FromBitmap(Bitmap bitmap, bool disposeBitmap)
        {
            var image = new AtalaImage(bitmap);
            if (disposeBitmap) bitmap.Dispose();
            return image;
        }

        public byte[] ToByteArray(Codec.TiffEncoder encoder)
        {
            var tags = encoder.TiffTags == null ? null : encoder.TiffTags.Select(t => new KeyValuePair<int, object>(t.Id, t.Data)).ToList();
            return StandIn.TiffPages.Write(Bitmap, encoder.Compression == Codec.TiffCompression.Group4FaxEncoding, tags);
        }

        public void Dispose() { Bitmap.Dispose(); }
    }
}

namespace Atalasoft.Imaging.Codec
{
    public enum TiffCompression { Lzw, Group4FaxEncoding }

    public class TiffEncoder
    {
        public TiffCompression Compression { get; set; }
        public Metadata.TiffTagCollection TiffTags { get; set; }
    }
}

namespace Atalasoft.Imaging.Metadata
{
    public class TiffTag
    {
        /// <summary>
        /// The dataType argument is dropped here, unlike DotImage's TiffTag, which keeps it as the
        /// tag's type; ToByteArray passes on only the id and the value.
        /// </summary>
        public TiffTag(int id, object data, Enum dataType) { Id = id; Data = data; }
        public int Id { get; }
        public object Data { get; }
    }

    public class TiffTagCollection : List<TiffTag> { }
}

namespace Atalasoft.Imaging.ImageProcessing
{
    public class ImageResults
    {
        public ImageResults(AtalaImage image, bool isImageSourceImage) { Image = image; IsImageSourceImage = isImageSourceImage; }
        public AtalaImage Image { get; }
        public bool IsImageSourceImage { get; }
    }

    public abstract class ImageCommand
    {
        public abstract ImageResults Apply(AtalaImage image);
    }

    /// <summary>Draws the overlay onto the image itself at the position; its pixels of the given color are left out.</summary>
    public class OverlayCommand : ImageCommand
    {
        private readonly AtalaImage _overlay;
        private readonly Point _position;
        private readonly Color _transparentColor;

        public OverlayCommand(AtalaImage overlay, Point position, Color transparentColor)
        {
            _overlay = overlay; _position = position; _transparentColor = transparentColor;
        }

        public override ImageResults Apply(AtalaImage image)
        {
            using (var g = Graphics.FromImage(image.Bitmap))
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorKey(_transparentColor, _transparentColor);
                g.DrawImage(_overlay.Bitmap, new Rectangle(_position, _overlay.Bitmap.Size), 0, 0, _overlay.Width, _overlay.Height, GraphicsUnit.Pixel, attributes);
            }
            return new ImageResults(image, true);
        }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Transforms
{
    /// <summary>A new image of the given size filled with the color, the old one drawn at the position.</summary>
    public class ResizeCanvasCommand : ImageCommand
    {
        private readonly Size _size;
        private readonly Point _position;
        private readonly Color _fill;

        public ResizeCanvasCommand(Size size, Point position, Color fill) { _size = size; _position = position; _fill = fill; }

        public override ImageResults Apply(AtalaImage image)
        {
            var result = new AtalaImage(_size.Width, _size.Height, image.Resolution);
            using (var g = Graphics.FromImage(result.Bitmap))
            {
                g.Clear(_fill);
                g.DrawImage(image.Bitmap, _position.X, _position.Y, image.Width, image.Height);
            }
            return new ImageResults(result, false);
        }
    }
}

namespace Atalasoft.Imaging.Drawing
{
    public class SolidFill
    {
        public SolidFill(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class Canvas
    {
        private readonly AtalaImage _image;

        public Canvas(AtalaImage image) { _image = image; }

        public void DrawText(string text, Point position, Font font, SolidFill fill)
        {
            using (var g = Graphics.FromImage(_image.Bitmap))
            using (var brush = new SolidBrush(fill.Color))
                g.DrawString(text, font, brush, position);
        }
    }
}
