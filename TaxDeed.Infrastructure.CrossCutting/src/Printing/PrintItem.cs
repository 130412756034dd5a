/*
 * Prints one annotation page through a GDI+ PrintDocument whose PrintPage event is handled by
 * PrintLabelPage. Callers set the properties or call SetParameters, then call PrintToPrinter,
 * which leads to a single PrintLabelPage call. That handler measures the annotation, either as
 * plain text with GDI+ or as HTML rendered by HtmlRenderer to a WPF bitmap at printer resolution.
 * It places the annotation by page side and text direction and draws it as an HTML image, as
 * JSON-described barcode blocks or as plain text. It then optionally overlays a rotated image file
 * and reports that no pages follow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Printing
{
    public class PrintItem : IDisposable
    {
        private List<byte[]> _bytes;

        /// <summary>
        /// Created on first access, so the byte-array constructors can append without a null check.
        /// </summary>
        private List<byte[]> Bytes
        {
            get
            {
                if (_bytes == null)
                    _bytes = new List<byte[]>();
                return _bytes;
            }
        }

        private PrintDocument _printDoc;
        /// <summary>
        /// Created on first access and wired to PrintLabelPage exactly once, so every Print call
        /// renders through that handler. Reading this property is enough to create the document.
        /// </summary>
        public PrintDocument PrintDoc
        {
            get
            {
                if (_printDoc == null)
                {
                    _printDoc = new PrintDocument();
                    _printDoc.PrintPage += new PrintPageEventHandler(this.PrintLabelPage);
                }
                return _printDoc;
            }
        }

        public PrintItem(byte[] bytes, string printername, int copies = 1, bool collate = false, int frompage = -1, int topage = -1)
        {
            Bytes.Add(bytes);
        }

        public PrintItem(byte[][] bytes, string printername, int copies = 1, bool collate = false, int frompage = -1, int topage = -1)
        {
            foreach(var b in bytes)
            {
                Bytes.Add(b);
            }
        }

        /// <summary>
        /// Sets the printer on the lazily created PrintDoc. PrintLabelPage reads AnnotationText,
        /// which SetParameters fills from the Text setting.
        /// </summary>
        public PrintItem(List<string> annotationText, string printerName)
        {
            PrintDoc.PrinterSettings.PrinterName = printerName;
        }

        public int Copies { get; set; }

        public bool Collate { get; set; }

        public int FromPage { get; set; }

        public int ToPage { get; set; }

        public string PrinterName { get; set; }
        public string ImageFile { get; set; }

        public bool IsHtml { get; set; }

        public bool IsBarcode { get; set; }

        public string Text { get; set; }

        public List<string> AnnotationText { get; set; }

        public int AnnotationFontSize { get; set; }

        public string AnnotationFontName { get; set; }

        public string AnnotationTextColor { get; set; }

        public bool AddWhiteSpace { get; set; }

        public bool PreserveOriginalImageDimensions { get; set; }

        public PageSide PageSideToApplyAnnotation { get; set; }

        /// <summary>
        /// Custom coordinates used only when PageSideToApplyAnnotation is NONE. They can be set
        /// only through SetParameters keys ending in XLoc and YLoc.
        /// </summary>
        private int XLoc { get; set; }

        private int YLoc { get; set; }

        public TextDirection AnnotationTextDirection { get; set; }

        //horizontal offset for top annotations
        public int HOROFF{get; set;}

        /// <summary>
        /// PrintLabelPage always ORs NoWrap onto the result. Bottom-to-top combines right-to-left
        /// with vertical layout, and left-to-right or any other value adds nothing beyond NoWrap.
        /// </summary>
        private StringFormatFlags TextDirectionToStringFormatFlag(TextDirection direction)
        {
            switch (direction)
            {
                case TextDirection.BOTTOM_TO_TOP:
                    {
                        return StringFormatFlags.DirectionRightToLeft | StringFormatFlags.DirectionVertical;
                    }
                case TextDirection.RIGHT_TO_LEFT:
                    {
                        return StringFormatFlags.DirectionRightToLeft;
                    }
                case TextDirection.TOP_TO_BOTTOM:
                    {
                        return StringFormatFlags.DirectionVertical;
                    }
                case TextDirection.LEFT_TO_RIGHT:
                default:
                    return StringFormatFlags.NoWrap;
            }
        }

        /// <summary>
        /// Rotation applied to the HTML bitmap and to ImageFile so that they follow the text
        /// direction. Rotate180FlipX amounts to a vertical flip.
        /// </summary>
        public RotateFlipType GetRotateFlip(TextDirection direction)
        {
            switch (direction)
            {
                case TextDirection.BOTTOM_TO_TOP:
                    {
                        return RotateFlipType.Rotate270FlipNone;
                    }
                case TextDirection.RIGHT_TO_LEFT:
                    {
                        return RotateFlipType.Rotate180FlipX;
                    }
                case TextDirection.TOP_TO_BOTTOM:
                    {
                        return RotateFlipType.Rotate90FlipNone;
                    }
                case TextDirection.LEFT_TO_RIGHT:
                default:
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }
        /// <summary>
        /// Returns the anchor as Key = x and Value = y in the units of the given width and height.
        /// Any side not listed in the switch keeps the default (0, 0).
        /// </summary>
        private KeyValuePair<float, float> PageSideToXAndY(TextDirection direction, PageSide side, float width, float height, float strWidth, float strHeight, PrintPageEventArgs e)
        {
            KeyValuePair<float, float> XAndY = new KeyValuePair<float, float>();

            if (IsHtml)
            {
                // If the printer reports no vertical resolution, the horizontal one is used for
                // heights.
                int dpiPrinter = (e.PageSettings.PrinterResolution.Y == 0) ? e.PageSettings.PrinterResolution.X : e.PageSettings.PrinterResolution.Y;
                // HTML sizes are in printer-resolution pixels, so they are divided by dpi/96 to
                // undo the scaling in GetHtmlImage. For example, at 600 dpi a 1250-pixel width
                // becomes 200.
                strWidth = (float)(strWidth / (e.PageSettings.PrinterResolution.X / (double)96));
                strHeight = (float)(strHeight / (dpiPrinter / (double)96));
            }

            float xLeft = width - strWidth;
            float yTop = 0;
            float topXCenter = (width / 2) - (strWidth / 2);

            // For these two directions, each anchor moves right by the string width. For example,
            // with width 850 and strWidth 200, RIGHT gives x 850 instead of 650, TOP gives 200
            // instead of 0, and TOPCENTER gives 525 instead of 325. yTop is used as an x value.
            if (direction == TextDirection.RIGHT_TO_LEFT || direction == TextDirection.BOTTOM_TO_TOP)
            {
                xLeft = width;
                yTop = strWidth;
                topXCenter = topXCenter + strWidth;
            }
            switch (side)
            {
                case PageSide.BOTTOM:
                    XAndY = new KeyValuePair<float, float>(yTop, height - strHeight);
                    break;
                case PageSide.NONE:
                    //set to custom x and y coordinates
                    XAndY = new KeyValuePair<float, float>(XLoc, YLoc);
                    break;
                case PageSide.LEFT:
                case PageSide.TOP:
                    //Set the coordinates to the top left
                    XAndY = new KeyValuePair<float, float>(yTop, 0);
                    break;
                case PageSide.TOPCENTER:
                    //Set the coordinates to the top center
                    XAndY = new KeyValuePair<float, float>(topXCenter, 0);
                    break;

                case PageSide.RIGHT:
                    //Set the coordinates to the top right
                    XAndY = new KeyValuePair<float, float>(xLeft, 0);
                    break;
            }

            return XAndY;
        }

        /// <summary>
        /// Builds a single div whose CSS font size is scaled from 96 per inch to the printer's
        /// horizontal resolution. For example, size 12 at 600 dpi gives 75px, and the fallback size
        /// 10 gives 62.5px.
        /// </summary>
        private BitmapFrame GetHtmlImage(PrintPageEventArgs e)
        {
            var styles = new List<string>();
            if (AnnotationFontSize > 0)
            {
                styles.Add(String.Format("font-size: {0}px", AnnotationFontSize * (e.PageSettings.PrinterResolution.X / (double)96)));
            }
            else
            {
                styles.Add(String.Format("font-size: {0}px", 10 * (e.PageSettings.PrinterResolution.X / (double)96)));
            }

            if (!String.IsNullOrWhiteSpace(AnnotationFontName))
            {
                styles.Add(String.Format("font-family: {0}", AnnotationFontName));
            }
            if (!String.IsNullOrWhiteSpace(AnnotationTextColor))
            {
                styles.Add(String.Format("color: {0}", AnnotationTextColor));
            }

            // Text is placed into the markup as is, so it may carry its own tags. The styles are
            // joined with semicolons into one style attribute.
            var html = String.Format("<div style='width: 100%; {0}'>{1}</div>", String.Join(";", styles), Text);

            // The fonts folder is resolved against the process's current directory, unlike
            // ImageFile, which uses the assembly's folder. Every family found there is registered
            // before rendering.
            string fonts_folder = Path.Combine(Environment.CurrentDirectory, "fonts/");
            foreach (var fontFamily in Fonts.GetFontFamilies(fonts_folder))
            {
                TheArtOfDev.HtmlRenderer.WPF.HtmlRender.AddFontFamily(fontFamily);
            }

            var printerDpi = e.PageSettings.PrinterResolution.Y == 0 ? e.PageSettings.PrinterResolution.X : e.PageSettings.PrinterResolution.Y;
            // The minimum size fixes the width at the scaled page width with no height floor, and
            // the maximum size caps the height. For example, a 850 by 1100 page at 600 dpi allows
            // 5312.5 by 6875.
            return TheArtOfDev.HtmlRenderer.WPF.HtmlRender.RenderToImage(html,
                new System.Windows.Size((double)(e.PageBounds.Width) * (e.PageSettings.PrinterResolution.X / (double)96), 0), new System.Windows.Size(e.PageBounds.Width * (e.PageSettings.PrinterResolution.X / (double)96), e.PageBounds.Height * (printerDpi / (double)96)));
        }

        /// <summary>
        /// Prints an annotation label page.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        public void PrintLabelPage(object sender, PrintPageEventArgs e)
        {
            // A font is created only for non-HTML output and sized in points. For HTML it stays
            // null, which the using statement tolerates.
            using (Font myfont = IsHtml ? null : new Font(AnnotationFontName, AnnotationFontSize, GraphicsUnit.Point))
            {
                // Joins the lines with newlines. This needs AnnotationText to be set and non-empty
                // in every mode, since Aggregate without a seed throws on an empty list. In
                // barcode mode, the joined string is parsed as JSON.
                string annotation = AnnotationText.Aggregate((x, y) => x + Environment.NewLine + y);

                StringFormatFlags sFlags = StringFormatFlags.NoWrap | TextDirectionToStringFormatFlag(AnnotationTextDirection);
                using (StringFormat strFormat = new StringFormat(sFlags))
                {
                    BitmapFrame bitmapImage = null;
                    SizeF measuredSize = new SizeF();
                    if (IsHtml)
                    {
                        bitmapImage = GetSizeHtml(e, out measuredSize);
                    }
                    else
                    {
                        measuredSize = GetSize(e, myfont, annotation, strFormat);
                    }
                    int x, y, px, py;
                    // Returns the measured size unchanged. x and y are the raw anchor used for
                    // ImageFile, while px and py carry the HOROFF shift and are used for the
                    // annotation.
                    SizeF size = GetUpdatedSize(e, measuredSize, out x, out y, out px, out py);
                    if (IsHtml)
                    {
                        DrawAnnotationHtml(myfont, e.Graphics, px, py, e, bitmapImage);
                    }
                    else if (IsBarcode)
                    {
                        DrawBarcodeAnnotation(e, annotation, px, py);
                    }
                    else
                    {
                        DrawAnnotation(e, myfont, annotation, strFormat, px, py);
                    }
                    // The image is drawn after the annotation, so it lands on top of it.
                    AddImageFile(e, size, x, y);
                }
            }
            // Each Print call produces exactly one page.
            e.HasMorePages = false;
        }

        private void AddImageFile(PrintPageEventArgs e, SizeF size, int x, int y)
        {
            // The path is relative to the executing assembly's folder. A blank name or a missing
            // file means nothing is drawn.
            if (!string.IsNullOrWhiteSpace(ImageFile))
            {
                string exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string imageFile = Path.Combine(exePath, ImageFile);
                if (File.Exists(imageFile))
                {
                    using (Bitmap bitmap = new Bitmap(imageFile))
                    {
                        RotateFlipType typeImg = GetRotateFlip(AnnotationTextDirection);
                        if (typeImg != RotateFlipType.RotateNoneFlipNone)
                        {
                            bitmap.RotateFlip(typeImg);
                        }

                        // SourceOver blends the image over the annotation already on the page.
                        e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                        ImageAttributes attrs = new ImageAttributes();

                        float width = size.Width;
                        float height = size.Height;
                        if (IsHtml)
                        {
                            int dpiPrinter = (e.PageSettings.PrinterResolution.Y == 0) ? e.PageSettings.PrinterResolution.X : e.PageSettings.PrinterResolution.Y;
                            width = (float)(size.Width / (e.PageSettings.PrinterResolution.X / (double)96));
                            height = (float)(size.Height / (dpiPrinter / (double)96));
                        }
                        // Clamps the position to at most the clip size minus the annotation's
                        // measured size, not the bitmap's. For example, with clip width 850, width
                        // 200 and x 700, the image is drawn at x 650.
                        float maxWidthX = x >= e.Graphics.VisibleClipBounds.Size.Width - width ? e.Graphics.VisibleClipBounds.Size.Width - width : x;
                        float maxHeightY = y >= e.Graphics.VisibleClipBounds.Size.Height - height ? e.Graphics.VisibleClipBounds.Size.Height - height : y;
                        e.Graphics.DrawImage(bitmap, new Point((int)maxWidthX, (int)maxHeightY));
                    }
                }
            }
        }

        /// <summary>
        /// Rounds the anchor half away from zero, so 324.5 becomes 325. HOROFF is added to px only
        /// for left-to-right text and to py only for bottom-to-top text. For example, HOROFF 20
        /// moves a left-to-right stamp at x 325 to 345.
        /// </summary>
        private SizeF GetUpdatedSize(PrintPageEventArgs e, SizeF size, out int x, out int y, out int px, out int py)
        {
            //set foot note X and Y position
            KeyValuePair<float, float> footNoteXAndY = PageSideToXAndY(AnnotationTextDirection,
                PageSideToApplyAnnotation, e.Graphics.VisibleClipBounds.Size.Width,
                e.Graphics.VisibleClipBounds.Size.Height, size.Width, size.Height, e);

            x = Convert.ToInt32(Math.Round(footNoteXAndY.Key, 0, MidpointRounding.AwayFromZero));
            y = Convert.ToInt32(Math.Round(footNoteXAndY.Value, 0, MidpointRounding.AwayFromZero));
            // header stamp offset for the top and bottom
            px = AnnotationTextDirection == TextDirection.LEFT_TO_RIGHT ? x + HOROFF : x;
            py = (AnnotationTextDirection == TextDirection.BOTTOM_TO_TOP) ? (y + HOROFF) : y;

            return size;
        }

        private Point GetImagePoint(Size size, TextDirection direction, PageSide side, int width, int height, int y)
        {
            switch (direction)
            {
                case TextDirection.BOTTOM_TO_TOP:
                    {
                        return new Point((size.Width - width), y);
                    }
                case TextDirection.RIGHT_TO_LEFT:
                    {
                        return new Point(5, y);
                    }
                case TextDirection.TOP_TO_BOTTOM:
                    {
                        return new Point((size.Width - width), y);
                    }
                case TextDirection.LEFT_TO_RIGHT:
                default:
                    return new Point(5,5);
            }
        }

        /// <summary>
        /// Without a rendered bitmap nothing is drawn. Otherwise the bitmap is rotated, shrunk back
        /// by dpi/96 and clamped inside the visible clip area before drawing.
        /// </summary>
        private void DrawAnnotationHtml(Font myfont, Graphics g, int x, int y, PrintPageEventArgs e, BitmapFrame bitmapImage = null)
        {
            if (bitmapImage == null)
            {
                return;
            }

            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            using (var bitmap = GetBitmap(bitmapImage))
            {
                RotateFlipType typeImg = GetRotateFlip(AnnotationTextDirection);
                if (typeImg != RotateFlipType.RotateNoneFlipNone)
                {
                    bitmap.RotateFlip(typeImg);
                }

                // Width and height are taken after rotation. For example, a 1250 by 250 bitmap at
                // 600 dpi draws as 200 by 40, and an x of 820 on an 850-wide clip is pulled back
                // to 650.
                int width =(int) (bitmap.Width / (e.PageSettings.PrinterResolution.X / (double)96));
                int dpiPrinter = (e.PageSettings.PrinterResolution.Y == 0) ? e.PageSettings.PrinterResolution.X : e.PageSettings.PrinterResolution.Y;
                int height = (int)(bitmap.Height / (dpiPrinter / (double)96));
                var maxWidthX = x >= e.Graphics.VisibleClipBounds.Size.Width - width ? e.Graphics.VisibleClipBounds.Size.Width - width : x;
                var maxHeightY =  y >= e.Graphics.VisibleClipBounds.Size.Height - height ? e.Graphics.VisibleClipBounds.Size.Height - height : y;

                g.DrawImage(bitmap, new Rectangle(new Point((int)maxWidthX, (int)maxHeightY), new Size(width, height)));
            }
        }

        /// <summary>
        /// Copies the WPF pixels straight into a locked 32-bit premultiplied ARGB GDI+ bitmap of
        /// the same pixel size, without format conversion. Int32Rect.Empty selects the whole
        /// source, and the buffer size is height times stride.
        /// </summary>
        private static Bitmap GetBitmap(System.Windows.Media.Imaging.BitmapSource source)
        {
            Bitmap bmp = new Bitmap(
              source.PixelWidth,
              source.PixelHeight,
              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            BitmapData data = bmp.LockBits(
              new Rectangle(Point.Empty, bmp.Size),
              ImageLockMode.WriteOnly,
              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            source.CopyPixels(
              System.Windows.Int32Rect.Empty,
              data.Scan0,
              data.Height * data.Stride,
              data.Stride);
            // Must be called before the bitmap is drawn or rotated. The caller owns and disposes
            // the returned bitmap.
            bmp.UnlockBits(data);
            return bmp;
        }

        private void DrawBarcodeAnnotation(PrintPageEventArgs e, String annotation, int x, int y)
        {
            // The annotation must be a JSON array of BarcodeStampBlock objects.
            var blocks = Newtonsoft.Json.JsonConvert.DeserializeObject<List<BarcodeStampBlock>>(annotation);

            var bFormat = StringFormat.GenericTypographic;
            // Keeps typographic spacing but replaces its flags with the default ones.
            bFormat.FormatFlags = StringFormat.GenericDefault.FormatFlags;

            float yLocation = y;
            Brush brush = Brushes.Black;
            // MarginLeft is applied to each block separately, while yLocation accumulates down the
            // stamp. Blocks with blank text are skipped along with their MarginTop.
            foreach (var block in blocks)
            {
                if (String.IsNullOrWhiteSpace(block.Text))
                {
                    continue;
                }

                var xLocation = x + block.MarginLeft;
                yLocation += block.MarginTop;

                // Sizes are in points. The mode is chosen by Barcode first, then by whether
                // LineHeight is zero.
                using (var barcodeFont = new Font(block.FontName, block.FontSize, block.FontStyle))
                {
                    if (block.Barcode)
                    {
                        yLocation = DrawBarcodeAnnotationBarcode(e, xLocation, bFormat, yLocation, brush, block, barcodeFont);
                    }
                    else if (block.LineHeight == 0)
                    {
                        yLocation = DrawBarcodeAnnotationNonBarcode(e, xLocation, bFormat, yLocation, brush, block.Text, barcodeFont);
                    }
                    else
                    {
                        yLocation = DrawBarcodeAnnotationBlockLines(e, yLocation, bFormat, brush, block, xLocation, barcodeFont);
                    }
                }
            }
        }

        /// <summary>
        /// Draws into a box of the measured width and exactly LineHeight high, then advances by
        /// LineHeight whatever the font's real height is.
        /// </summary>
        private float DrawBarcodeAnnotationBarcode(PrintPageEventArgs e, int x, StringFormat bFormat, float yLocation, Brush brush, BarcodeStampBlock block, Font font)
        {
            SizeF size = e.Graphics.MeasureString(block.Text, font);
            e.Graphics.DrawString(block.Text, font, brush, new RectangleF(x, yLocation, size.Width, block.LineHeight), bFormat);
            yLocation += block.LineHeight;
            return yLocation;
        }

        /// <summary>
        /// A second font of size LineHeight in the same family and style is used only for spacing,
        /// and the text itself keeps the block's font. Newline-separated lines are drawn one by one
        /// with empty lines dropped. For example, heights 15 and 30 push each line down by 12
        /// before drawing and by 30 after it, 42 in all.
        /// </summary>
        private float DrawBarcodeAnnotationBlockLines(PrintPageEventArgs e, float yLocation, StringFormat bFormat, Brush brush, BarcodeStampBlock block, int xLocation, Font font)
        {
            using (var nonBarcodeFont = new Font(font.FontFamily, block.LineHeight, font.Style))
            {
                foreach (var line in block.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    SizeF size = e.Graphics.MeasureString(line, font);
                    var diff = nonBarcodeFont.Height - font.Height;
                    yLocation += (diff * .8F);
                    e.Graphics.DrawString(line, font, brush, new RectangleF(xLocation, yLocation, size.Width, nonBarcodeFont.Height), bFormat);
                    yLocation += nonBarcodeFont.Height;
                }
            }

            return yLocation;
        }

        /// <summary>
        /// Draws at a point and advances by the measured text height.
        /// </summary>
        private float DrawBarcodeAnnotationNonBarcode(PrintPageEventArgs e, int x, StringFormat bFormat, float yLocation, Brush brush, string text, Font font)
        {
            SizeF size = e.Graphics.MeasureString(text, font);

            e.Graphics.DrawString(text, font, brush, new PointF(x, yLocation), bFormat);
            yLocation += size.Height;
            return yLocation;
        }
        private void DrawAnnotation(PrintPageEventArgs e, Font myfont, String annotation, StringFormat strFormat,int x, int y)
        {
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;


            // The brush comes from Annotation.GetBrush, chosen by AnnotationTextColor.
            e.Graphics.DrawString(annotation, myfont, Annotation.GetBrush(AnnotationTextColor), new Point(x, y), strFormat);


        }

        private SizeF GetSize(PrintPageEventArgs e, Font myfont, String annotation, StringFormat strFormat)
        {
            

            // Uses the shorter side of the visible clip area, rounded, as the layout width. For
            // example, 850 by 1100 gives 850.
            return e.Graphics.MeasureString(annotation, myfont, Convert.ToInt32(Math.Round(Math.Min(e.Graphics.VisibleClipBounds.Size.Width, e.Graphics.VisibleClipBounds.Size.Height), 0, MidpointRounding.AwayFromZero)), strFormat);
        }

        /// <summary>
        /// The rendered frame is both measured here and reused for drawing, so the HTML is rendered
        /// only once per page. Its Width and Height are truncated to whole numbers.
        /// </summary>
        private BitmapFrame GetSizeHtml(PrintPageEventArgs e, out SizeF size)
        {

            BitmapFrame bitmapImage = GetHtmlImage(e);
            size = new Size((int)bitmapImage.Width, (int)bitmapImage.Height);
            return bitmapImage;
        }

        /// <summary>
        /// All settings must be in place first, because Print raises PrintPage and so calls
        /// PrintLabelPage.
        /// </summary>
        public void PrintToPrinter()
        {
            PrintDoc.Print();
        }

        public void SetParameters(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (var setting in annotationSettings)
                {
                    // Uses the text after the first underscore, so "Stamp_FontSize" becomes
                    // "FontSize". A key with no underscore is used whole, because IndexOf returns
                    // -1.
                    string key = setting.Key.Substring(setting.Key.IndexOf("_") + 1);
                    // Keys are visited in the SortedList's order. Under the same prefix,
                    // AnnotationTextDirection comes before PageSideToApplyAnnotation, so its
                    // fallback sees the side held before this call. Unknown keys are ignored.
                    switch (key)
                    {
                        case "XLoc":
                            // int.Parse and bool.Parse throw on malformed values, whereas IsHtml,
                            // IsBarcode and HOROFF fall back to false or 0.
                            XLoc = int.Parse(setting.Value);
                            break;
                        case "YLoc":
                            YLoc = int.Parse(setting.Value);
                            break;
                        case "Text":
                            var text = setting.Value;
                            Text = text;
                            // Splits on every '|' character and drops empty pieces, so "a||b|c"
                            // yields three lines.
                            var sText = text.Split("||".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            AnnotationText = sText.ToList<string>();
                            break;
                        case "FontSize":
                            AnnotationFontSize = int.Parse(setting.Value);
                            break;
                        case "FontName":
                            AnnotationFontName = setting.Value;
                            break;
                        case "TextColor":
                            AnnotationTextColor = setting.Value;
                            break;
                        case "AddWhiteSpace":
                            AddWhiteSpace = bool.Parse(setting.Value);
                            break;
                        case "PreserveOriginalImageDimensions":
                            PreserveOriginalImageDimensions = bool.Parse(setting.Value);
                            break;
                        case "PageSideToApplyAnnotation":
                            PageSide side;
                            // Enum.TryParse is case-sensitive, so a value such as "top" falls back
                            // to TOP.
                            if (!Enum.TryParse(setting.Value, out side))
                            {
                                PageSideToApplyAnnotation = PageSide.TOP;
                            }
                            else
                            {
                                PageSideToApplyAnnotation = side;
                            }
                            break;
                        case "AnnotationTextDirection":
                            TextDirection direction;
                            if (!Enum.TryParse(setting.Value, out direction))
                            {
                                // When the text has no valid direction, it runs horizontally for
                                // TOP and BOTTOM sides and vertically for any other side.
                                if (PageSideToApplyAnnotation == PageSide.TOP || PageSideToApplyAnnotation == PageSide.BOTTOM)
                                {
                                    AnnotationTextDirection = TextDirection.LEFT_TO_RIGHT;
                                }
                                else
                                {
                                    AnnotationTextDirection = TextDirection.TOP_TO_BOTTOM;
                                }
                            }
                            else
                            {
                                AnnotationTextDirection = direction;
                            }
                            break;
                        case "IsHtml":
                            bool isHtml = false;
                            bool.TryParse(setting.Value, out isHtml);
                            this.IsHtml = isHtml;
                            break;
                        case "IsBarcode":
                            bool isBarcode = false;
                            bool.TryParse(setting.Value, out isBarcode);
                            this.IsBarcode = isBarcode;
                            break;
                        case "ImageFile":
                            this.ImageFile = setting.Value;
                            break;
                        case "HOROFF":
                            int offsetVal = 0;
                            int.TryParse(setting.Value, out offsetVal);
                            HOROFF = offsetVal;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void Dispose()
        {
            // Reading PrintDoc here creates a document if none exists yet, and that document is
            // then disposed.
            if (PrintDoc != null)
                PrintDoc.Dispose();
        }
    }
}
