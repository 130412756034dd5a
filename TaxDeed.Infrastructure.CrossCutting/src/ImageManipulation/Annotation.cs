/*
 * Stamps text, an optional picture, or an HTML fragment rendered to an image onto a band along one
 * edge of a scanned page, can strip that band back off, and returns the result as TIFF bytes. Each
 * constructor first redraws the supplied image onto a white 300 DPI bitmap that every later step
 * reads from, then applies defaults and any settings from a keyed list. ApplyAnnotation sizes the
 * band with DPIToAdd and places it with SetWorkingRec. It may let ImageFunctions.AddWhiteSpace
 * make room for the band, then runs ApplyTextAndImage to copy the page, lay out the content in an
 * unrotated strip, turn it for the chosen edge and draw it into the band. The Mode field, the
 * cached HTML frame and the band size are instance state shared by these steps, so settings should
 * be complete before the first apply or remove call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    /// <summary>
    /// Holds the decoded source, its 300 DPI copy and any annotation picture until Dispose; bitmaps
    /// returned by GetStampImage belong to the caller.
    /// </summary>
    public class Annotation: IDisposable
    {
        /// <summary>
        /// Decoded source image, kept until Dispose; after construction only its size and
        /// resolution have been read.
        /// </summary>
        private Image OriginalImage = null;
        private bool OriginalInfoFound = false;
        private Rectangle ImageRectangle = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// White-backed copy of the source redrawn at 300 DPI with the same size in inches; all
        /// band placement, cropping and drawing read from it.
        /// </summary>
        private Bitmap ImageToReceiveAnnotation { get; set; }
        /// <summary>
        /// Starts as APPLY, the enum default; RemoveAnnotation may switch it to REMOVE, which makes
        /// both brushes transparent.
        /// </summary>
        private AnnotationMode Mode;
        /// <summary>
        /// Lines produced from the Text setting; null until Text is set through SetParameters or
        /// this property is assigned. Non-HTML layout and DPIToAdd read it.
        /// </summary>
        public List<System.String> AnnotationText { get; set; }
        /// <summary>
        /// Whole text as supplied; the HTML renderer inserts it as markup as it stands.
        /// </summary>
        public System.String Text { get; set; }
        public int AnnotationFontSize { get; set; }
        public String AnnotationFontName { get; set; }
        /// <summary>
        /// Color name looked up by GetBrush in text mode, and passed as the CSS color value in HTML
        /// mode.
        /// </summary>
        public String AnnotationTextColor { get; set; }
        /// <summary>
        /// When true, room is made for the band and its background is white; when false, the band
        /// is drawn over the page with a transparent background.
        /// </summary>
        public bool AddWhiteSpace { get; set; }
        /// <summary>
        /// Passed to ImageFunctions.AddWhiteSpace, and on removal it chooses between keeping the
        /// full page size and returning only the cropped content.
        /// </summary>
        public bool PreserveOriginalImageDimensions { get; set; }
        public PageSide PageSideToApplyAnnotation { get; set; }
        public TextDirection AnnotationTextDirection { get; set; }
        /// <summary>
        /// Optional picture placed beside the text; scaled to the band thickness when drawn.
        /// </summary>
        private System.Drawing.Image AnnotationImage { get; set; }
        private ImageLocation AnnotationImagePosition { get; set; }
        /// <summary>
        /// Picture height in inches, turned into pixels by DPIToAdd; it stays 0 unless set, and
        /// then the picture does not widen the band.
        /// </summary>
        private decimal AnnotationImageHeight { get; set; }
        /// <summary>
        /// Start position along the band for TOP and BOTTOM, and the band's left edge for any other
        /// side value.
        /// </summary>
        private int XLoc { get; set; }
        /// <summary>
        /// Start position along the band for LEFT and RIGHT, and the band's top for any other side
        /// value.
        /// </summary>
        private int YLoc { get; set; }
        /// <summary>
        /// Resolution of the working copy: 300 after construction with an image, 0 without one.
        /// </summary>
        private int TargetVerticalDPI { get; set; }
        private int TargetHorizontalDPI { get; set; }
        private int OriginalVerticalDPI { get; set; }
        private int OriginalHorizontalDPI { get; set; }
        /// <summary>
        /// Band thickness in pixels from the last DPIToAdd call made by ApplyAnnotation or
        /// GetStampImage.
        /// </summary>
        private int annotationHeight_DPI { get; set; }
        /// <summary>
        /// Source DPI divided by 300; font point sizes are multiplied by it before drawing on the
        /// working copy.
        /// </summary>
        private decimal fontAdjustment { get; set; }
        /// <summary>
        /// 0 selects CCITT Group 4 compression when saving; any other number selects LZW.
        /// </summary>
        private int SaveFormat { get; set; }
        /// <summary>
        /// Selects HTML rendering of Text instead of drawing the AnnotationText lines.
        /// </summary>
        private bool IsHtml { get; set; }

        /// <summary>
        /// REMOVE makes the background and foreground brushes transparent.
        /// </summary>
        private enum AnnotationMode
        {
            APPLY = 0, REMOVE = 1
        }

        /// <summary>
        /// Copies the bytes into a stream and builds the 300 DPI working copy from it; bytes that
        /// cannot be decoded make Image.FromStream throw out of the constructor.
        /// </summary>
        public Annotation(Byte[] imageBytes, SortedList<string, string> annotationSettings = null)
        {
            OriginalVerticalDPI = 0;
            OriginalHorizontalDPI = 0;

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                ms.Write(imageBytes, 0, imageBytes.Length);
                SetImageToReceiveAnnotation(ms);
            }

            // Defaults first, then settings, so any supplied setting overrides a default.
            SetDefaults();
            SetParameters(annotationSettings);
            // Location is forwarded to SaveImageAsByteArray; ApplyAnnotation(int) overwrites it.
            this.Location = annoImageRequestLocation.WindowsClient;
        }

        /// <summary>
        /// Without an image, ImageToReceiveAnnotation stays null and fontAdjustment stays 0, so
        /// ApplyAnnotation returns null with "No Image Supplied", and GetStampImage also needs an
        /// image.
        /// </summary>
        public Annotation(SortedList<string, string> annotationSettings = null)
        {
            OriginalVerticalDPI = 0;
            OriginalHorizontalDPI = 0;
            SetDefaults();
            SetParameters(annotationSettings);
            this.Location = annoImageRequestLocation.WindowsClient;
        }

        /// <summary>
        /// Re-encodes the given image in its own format and loads it back through the same path as
        /// the byte constructor, so the caller keeps ownership of imageToAnnotate.
        /// </summary>
        public Annotation(Image imageToAnnotate, SortedList<string, string> annotationSettings = null)
        {
            OriginalVerticalDPI = 0;
            OriginalHorizontalDPI = 0;

            using (System.IO.MemoryStream MS = new System.IO.MemoryStream())
            {
                imageToAnnotate.Save(MS, imageToAnnotate.RawFormat);
                SetImageToReceiveAnnotation(MS);
            }

            SetDefaults();
            SetParameters(annotationSettings);
            this.Location = annoImageRequestLocation.WindowsClient;
        }

        /// <summary>
        /// Decodes the stream from its start and redraws the image at 300 DPI with the same size in
        /// inches, so every later pixel measurement assumes 300 DPI whatever the scan's resolution
        /// was.
        /// </summary>
        private void SetImageToReceiveAnnotation(System.IO.Stream imageStream)
        {
            imageStream.Position = 0;
            OriginalImage = System.Drawing.Image.FromStream(imageStream);
            OriginalHorizontalDPI = Convert.ToInt32(OriginalImage.HorizontalResolution);
            OriginalVerticalDPI = Convert.ToInt32(OriginalImage.VerticalResolution);
                // A 1700 x 2200 scan at 200 DPI is 8.5 x 11 inches, giving a 2550 x 3300 target at
                // 300 DPI, and a 300 DPI scan keeps its pixel size. A reported resolution of 0
                // makes the decimal division throw.
                decimal WidthInInches = (decimal)OriginalImage.Width / (decimal)OriginalHorizontalDPI;
                decimal HeightInInches = (decimal)OriginalImage.Height / (decimal)OriginalVerticalDPI;

                int newWidth = (int)(WidthInInches * 300);
                int newHeight = (int)(HeightInInches * 300);

            TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("Annotation.SetImageToReceiveAnnotation Width = " + newWidth + " height = " + newHeight);

            ImageToReceiveAnnotation = new Bitmap(newWidth, newHeight);
            ImageToReceiveAnnotation.SetResolution(300, 300);
            TargetHorizontalDPI = Convert.ToInt32(ImageToReceiveAnnotation.HorizontalResolution);
            TargetVerticalDPI = Convert.ToInt32(ImageToReceiveAnnotation.VerticalResolution);

            // In the 200 DPI example this is 200 / 300, about 0.667, so a 12 point font is drawn
            // at 8 points.
            fontAdjustment = (decimal)OriginalVerticalDPI / (decimal)TargetVerticalDPI;

            // Half sizes of source and target, rounded down, define the four quadrants that the
            // loop copies one at a time.
            int sourceWidth = OriginalImage.Width / 2;
            int sourceHeight = OriginalImage.Height / 2;
            int destWidth = ImageToReceiveAnnotation.Width / 2;
            int destHeight = ImageToReceiveAnnotation.Height / 2;

            int x = 0;
            int y = 0;
            int sx = 0;
            int sy = 0;

            Rectangle wholePage = new Rectangle(new Point(0, 0), new Size(ImageToReceiveAnnotation.Width, ImageToReceiveAnnotation.Height));

            // Each pass maps one source quadrant to the matching target quadrant, scaling with
            // bicubic interpolation: pass 1 top-left, 2 bottom-left, 3 top-right, 4 bottom-right.
            for (int i = 1; i <=4; i++)
            {
                switch (i)
                {
                    case 1:
                        {
                            x = 0;
                            y = 0;
                            sx = 0;
                            sy = 0;
                            break;
                        }
                    case 2:
                        {
                            x = 0;
                            y = destHeight;
                            sx = 0;
                            sy = sourceHeight;
                            break;
                        }
                    case 3:
                        {
                            x = destWidth;
                            y = 0;
                            sx = sourceWidth;
                            sy = 0;
                            break;
                        }
                    case 4:
                        {
                            x = destWidth;
                            y = destHeight;
                            sx = sourceWidth;
                            sy = sourceHeight;
                            break;
                        }
                }

                Rectangle destRect = new Rectangle(new Point(x, y), new Size(destWidth, destHeight));
                Rectangle sourceRect = new Rectangle(new Point(sx, sy), new Size(sourceWidth, sourceHeight));

                using (Graphics g = Graphics.FromImage(ImageToReceiveAnnotation))
                {
                    // The white fill happens once, before the first quadrant, so later passes do
                    // not paint over quadrants already drawn.
                    if (i == 1)
                    {
                        g.FillRectangle(Brushes.White, wholePage);
                    }
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(OriginalImage, destRect, sourceRect, GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// AnnotationText, AnnotationImageHeight, SaveFormat and IsHtml are left at their field
        /// defaults (null, 0, 0, false), so text must come from the Text setting or the
        /// AnnotationText property.
        /// </summary>
        private void SetDefaults()
        {
            XLoc = 0;
            YLoc = 0;
            AnnotationFontSize = 12;
            AnnotationFontName = "Times New Roman";
            AnnotationTextColor = "Black";
            AddWhiteSpace = true;
            PreserveOriginalImageDimensions = true;
            PageSideToApplyAnnotation = PageSide.TOP;
            AnnotationTextDirection = TextDirection.LEFT_TO_RIGHT;
        }

        /// <summary>
        /// Decodes the bytes and copies them into a new Bitmap, so the decoded image and its stream
        /// can be closed here while AnnotationImage stays usable. The picture affects output only
        /// when DPIToAdd and StampImage run afterwards.
        /// </summary>
        public void AddImageToAnnotation(Byte[] annotationImage, ImageLocation loc)
        {
            using (System.IO.MemoryStream MS = new System.IO.MemoryStream())
            {
                MS.Write(annotationImage, 0, annotationImage.Length);
                MS.Position = 0;
                using (System.Drawing.Image decoded = System.Drawing.Image.FromStream(MS))
                {
                    AnnotationImage = new Bitmap(decoded);
                }
            }
            AnnotationImagePosition = loc;
        }

        /// <summary>
        /// Round-trips the picture through its own encoded format into the byte overload, leaving
        /// the caller's image untouched and owned by the caller.
        /// </summary>
        public void AddImageToAnnotation(System.Drawing.Image annotationimage, ImageLocation loc)
        {
            using (System.IO.MemoryStream MS = new System.IO.MemoryStream())
            {
                annotationimage.Save(MS, annotationimage.RawFormat);
                AddImageToAnnotation(MS.ToArray(), loc);
            }
        }

        /// <summary>
        /// Loads the picture straight from disk without copying it, and sets the same position as
        /// the other overloads.
        /// </summary>
        public void AddImageToAnnotation(String fileName, ImageLocation loc)
        {
            AnnotationImage = System.Drawing.Image.FromFile(fileName);
            AnnotationImagePosition = loc;
        }

        /// <summary>
        /// Applies each setting in the list's key order; a null list changes nothing and names that
        /// match no case are ignored. Int32.Parse, bool.Parse and decimal.Parse throw on bad
        /// values, while the enum, SaveFormat and IsHtml cases fall back to defaults.
        /// </summary>
        public void SetParameters(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (KeyValuePair<string, string> thisSetting in annotationSettings)
                {
                    // Only the part after the first underscore names the setting, so "Stamp_XLoc"
                    // sets XLoc; for a key with no underscore IndexOf gives -1, plus one is 0, and
                    // the whole key is used.
                    string parameterName = thisSetting.Key.Substring(thisSetting.Key.IndexOf("_") + 1);
                    switch (parameterName)
                    {
                        case "XLoc":
                            {
                                XLoc = System.Int32.Parse(thisSetting.Value);
                                break;
                            }
                        case "YLoc":
                            {
                                YLoc = System.Int32.Parse(thisSetting.Value);
                                break;
                            }
                        case "Text":
                            {
                                string txt = thisSetting.Value;
                                // The unsplit value is kept for the HTML path, which renders it as
                                // markup.
                                this.Text = txt;

                                // Splitting on the characters of "||" means every single '|'
                                // separates lines, and empty pieces are dropped: "A||B|C" gives A,
                                // B, C. The next step also removes lines that are only whitespace.
                                string[] lines = txt.Split("||".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                AnnotationText = lines.ToList();
                                AnnotationText.RemoveAll(t => (t ?? "").Trim() == "");
                                break;
                            }
                        case "FontSize":
                            {
                                AnnotationFontSize = Int32.Parse(thisSetting.Value);
                                break;
                            }
                        case "FontName":
                            {
                                AnnotationFontName = thisSetting.Value;
                                break;
                            }
                        case "TextColor":
                            {
                                AnnotationTextColor = thisSetting.Value;
                                break;
                            }
                        case "AddWhiteSpace":
                            {
                                AddWhiteSpace = bool.Parse(thisSetting.Value);
                                break;
                            }
                        case "PreserveOriginalImageDimensions":
                            {
                                PreserveOriginalImageDimensions = bool.Parse(thisSetting.Value);
                                break;
                            }
                        case "PageSideToApplyAnnotation":
                            {
                                PageSide loc;
                                // Enum.TryParse is case-sensitive here; an unknown name falls back
                                // to TOP.
                                if (!Enum.TryParse(thisSetting.Value, out loc))
                                {
                                    PageSideToApplyAnnotation = PageSide.TOP;
                                    break;
                                }
                                PageSideToApplyAnnotation = loc;
                                break;
                            }
                        // On an unparsable value the fallback depends on PageSideToApplyAnnotation
                        // as it stands at this moment. Keys are visited in sorted order, so with a
                        // shared prefix "X_AnnotationTextDirection" comes before
                        // "X_PageSideToApplyAnnotation", and the fallback sees the earlier side
                        // (TOP by default) and picks RIGHT_TO_LEFT.
                        case "AnnotationTextDirection":
                            {
                                TextDirection loc;
                                if (!Enum.TryParse(thisSetting.Value, out loc))
                                {
                                    if (PageSideToApplyAnnotation == PageSide.TOP || PageSideToApplyAnnotation == PageSide.BOTTOM)
                                    {
                                        AnnotationTextDirection = TextDirection.RIGHT_TO_LEFT;
                                    }
                                    else
                                    {
                                        AnnotationTextDirection = TextDirection.TOP_TO_BOTTOM;
                                    }
                                    break;
                                }
                                AnnotationTextDirection = loc;
                                break;
                            }
                        case "AnnotationImageHeight":
                            {
                                // Height in inches; DPIToAdd multiplies it by the working DPI of
                                // 300, so 0.5 becomes 150 pixels.
                                AnnotationImageHeight = decimal.Parse(thisSetting.Value);
                                break;
                            }
                        case "AnnotationImagePosition":   // Actual Value = one of the values of the enum ImageLocation
                            {
                                ImageLocation loc;
                                if (!Enum.TryParse(thisSetting.Value, out loc))
                                {
                                    AnnotationImagePosition = ImageLocation.BEFORETEXT;
                                    break;
                                }
                                AnnotationImagePosition = loc;
                                break;
                            }
                        case "SaveFormat":
                            {
                                int i = 0;
                                // An unparsable value leaves 0, which selects CCITT Group 4.
                                int.TryParse(thisSetting.Value, out i);
                                this.SaveFormat = i;
                                break;
                            }
                        case "IsHtml":
                            {
                                bool i = false;
                                // An unparsable value leaves false, the text-line path.
                                bool.TryParse(thisSetting.Value, out i);
                                this.IsHtml = i;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Passed to SaveImageAsByteArray as its locale argument.
        /// </summary>
        private annoImageRequestLocation Location { get; set; }

        /// <summary>
        /// Same as the private overload but discards the error text, so a null result is the only
        /// failure signal.
        /// </summary>
        public Byte[] RemoveAnnotation()
        {
            System.String haserrors = System.String.Empty;
            return RemoveAnnotation(out haserrors);
        }

        /// <summary>
        /// Casts the integer straight to annoImageRequestLocation with no range check and keeps it
        /// on the instance for later saves; the error text is discarded.
        /// </summary>
        public Byte[] ApplyAnnotation(Int32 locale = 1)
        {
            this.Location = (annoImageRequestLocation)locale;
            System.String haserrors = System.String.Empty;
            return ApplyAnnotation(out haserrors);
        }

        /// <summary>
        /// Returns TIFF bytes of the annotated page, or null with the reason in haserrors. The band
        /// is sized and placed first, the optional white-space step may produce a larger working
        /// page, and the final bitmap is encoded only when no step reported an error. Every bitmap
        /// created here is disposed before returning.
        /// </summary>
        public Byte[] ApplyAnnotation(out System.String haserrors)
        {
            Byte[] buff = null;
            Image AnnotatedImage = null;
            haserrors = System.String.Empty;

            try
            {
                if (ImageToReceiveAnnotation == null)
                {
                    haserrors = "No Image Supplied";
                    return buff;
                }

                Rectangle workingRec = new Rectangle(new Point(0, 0), new Size(0, 0));
                Image workingImage = null;
                try
                {
                    // DPIToAdd must run before SetWorkingRec because the band rectangle is built
                    // from its result.
                    annotationHeight_DPI = DPIToAdd();
                    SetWorkingRec(out workingRec, annotationHeight_DPI);

                    // ImageFunctions.AddWhiteSpace returns the working page with room for the
                    // band; it also writes ImageRectangle and may set haserrors.
                    if (AddWhiteSpace)
                    {
                        workingImage = TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation.ImageFunctions.AddWhiteSpace(ImageToReceiveAnnotation, annotationHeight_DPI, PageSideToApplyAnnotation, PreserveOriginalImageDimensions, out ImageRectangle, out haserrors);
                    }

                    // Falls back to the 300 DPI copy when no working page was made or the
                    // white-space step reported an error; ApplyTextAndImage resets haserrors, so
                    // an earlier error text does not survive this call.
                    if (workingImage != null && haserrors.Length == 0)
                    {
                        AnnotatedImage = ApplyTextAndImage(workingImage, workingRec, out haserrors);
                    }
                    else
                    {
                        AnnotatedImage = ApplyTextAndImage(ImageToReceiveAnnotation, workingRec, out haserrors);
                    }
                }
                finally
                {
                    // ApplyTextAndImage returns a new bitmap, so the working page can be released
                    // here whether or not that step failed.
                    if (workingImage != null) { workingImage.Dispose(); workingImage = null; }
                }

                if (haserrors.Length == 0)
                {
                    buff = SaveImageAsByteArray(AnnotatedImage, this.Location, this.SaveFormat);
                }
            }
            catch (Exception ex)
            {
                // Any exception clears and drops the buffer, returns the message as haserrors and
                // logs it with the stack trace.
                if (buff != null)
                {
                    Array.Clear(buff, 0, buff.Length);
                    buff = null;
                }
                haserrors = ex.Message;
                TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("ApplyAnnotation - Exception: " + haserrors);
                TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("ApplyAnnotation - StackTrace: " + ex.StackTrace.ToString());
            }
            finally
            {
                if (AnnotatedImage != null) { AnnotatedImage.Dispose(); AnnotatedImage = null; }
            }
            return buff;
        }

        /// <summary>
        /// Encodes an image as a single-page TIFF and returns the bytes, or null after logging when
        /// encoding throws. saveFormat 0 gives CCITT Group 4, anything else LZW.
        /// </summary>
        public static Byte[] SaveImageAsByteArray(Image source, annoImageRequestLocation locale = annoImageRequestLocation.WindowsClient, int saveFormat = 0)
        {
            Byte[] buff = null;

            // Path.GetTempFileName creates an empty file for each name; the finally block deletes
            // both whatever happens.
            string tempFileNameAnno = System.IO.Path.GetTempFileName();
            string tempFileNameNoAnno = System.IO.Path.GetTempFileName();
            try
            {
                // Looks up the TIFF codec by format GUID; quality 100 and the chosen compression
                // are passed as the two encoder parameters.
                ImageCodecInfo myImageCodecInfo = GetEncoder(System.Drawing.Imaging.ImageFormat.Tiff);

                using (EncoderParameters myEncoderParameters = new EncoderParameters(2))
                {
                    Encoder myEncoder = Encoder.Quality;
                    Encoder myEncoder2 = Encoder.Compression;
                    using (EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, (long)100))
                    {
                        using (EncoderParameter myEncoderParameter2 = new EncoderParameter(myEncoder2, (long)((saveFormat == 0) ? EncoderValue.CompressionCCITT4 : EncoderValue.CompressionLZW)))
                        {
                            myEncoderParameters.Param[0] = myEncoderParameter;
                            myEncoderParameters.Param[1] = myEncoderParameter2;

                            using (System.IO.MemoryStream MS = new System.IO.MemoryStream())
                            {
                                var os = Environment.OSVersion;
                                // On OS version 5.2 the image is first saved as plain TIFF,
                                // decoded with WPF and re-encoded with TiffBitmapEncoder using the
                                // matching compression; every other version saves directly through
                                // GDI+ with the encoder parameters.
                                if (os.Version.Major.ToString() == "5" && os.Version.Minor.ToString() == "2")
                                {
                                    source.Save(MS, ImageFormat.Tiff);
                                    MS.Position = 0;
                                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                                    bitmapImage.BeginInit();
                                    // MS stays open through encoder.Save, which runs inside the
                                    // same using block, so the WPF decoder can still read it.
                                    bitmapImage.StreamSource = MS;
                                    bitmapImage.EndInit();

                                    System.Windows.Media.Imaging.TiffBitmapEncoder encoder = new System.Windows.Media.Imaging.TiffBitmapEncoder();
                                    encoder.Compression = (saveFormat == 0) ? System.Windows.Media.Imaging.TiffCompressOption.Ccitt4 : System.Windows.Media.Imaging.TiffCompressOption.Lzw;
                                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                                    using (System.IO.MemoryStream MSResult = new System.IO.MemoryStream())
                                    {
                                        encoder.Save(MSResult);
                                        buff = MSResult.ToArray();
                                    }
                                }
                                else
                                {
                                    MS.Position = 0;
                                    source.Save(MS, myImageCodecInfo, myEncoderParameters);
                                    MS.Position = 0;
                                    buff = MS.ToArray();
                                }
                            }
                        }
                    }
                    myEncoder = null;
                    myEncoder2 = null;
                }
                myImageCodecInfo = null;
            }
            catch (Exception ex)
            {
                TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("SaveImageAsByteArray - Exception = " + ex.Message.ToString());
                TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("SaveImageAsByteArray - StackTrace = " + ex.StackTrace.ToString());
            }
            finally
            {
                if (System.IO.File.Exists(tempFileNameAnno))
                {
                    System.IO.File.Delete(tempFileNameAnno);
                }
                if (System.IO.File.Exists(tempFileNameNoAnno))
                {
                    System.IO.File.Delete(tempFileNameNoAnno);
                }
            }
            return buff;
        }

        /// <summary>
        /// Always takes the WPF re-encoding path, with no OS check, temp files or catch, so
        /// encoding errors reach the caller. saveFormat 0 gives CCITT Group 4, anything else LZW.
        /// </summary>
        public static Byte[] SaveImageAsByteArrayEx(Image source, int saveFormat)
        {
            Byte[] buff = null;
            using (System.IO.MemoryStream MS = new System.IO.MemoryStream())
            {
                using (System.IO.MemoryStream MSResult = new System.IO.MemoryStream())
                {
                    MS.Position = 0;
                    source.Save(MS, ImageFormat.Tiff);
                    MS.Position = 0;

                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = MS;
                    bitmapImage.EndInit();

                    System.Windows.Media.Imaging.TiffBitmapEncoder encoder = new System.Windows.Media.Imaging.TiffBitmapEncoder();
                    encoder.Compression = (saveFormat == 0) ? System.Windows.Media.Imaging.TiffCompressOption.Ccitt4 : System.Windows.Media.Imaging.TiffCompressOption.Lzw;
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                    encoder.Save(MSResult);
                    buff = MSResult.ToArray();
                }
            }

            return buff;
        }

        /// <summary>
        /// With AddWhiteSpace the band is cut away by copying the rest of the page to the origin;
        /// without it the page is redrawn through ApplyTextAndImage in REMOVE mode, where every
        /// brush is transparent. Errors come back in haserrors without logging, and the result is
        /// then null.
        /// </summary>
        private Byte[] RemoveAnnotation(out System.String haserrors)
        {
            Byte[] buff = null;
            haserrors = System.String.Empty;

            Bitmap AnnotatedImage = null;
            try
            {
                Rectangle workingRec = new Rectangle(0, 0, 0, 0);
                Rectangle origRect = new Rectangle(0, 0, 0, 0);

                if (this.AddWhiteSpace)
                {
                    //Calculate Add White
                    int annotationHeight_DPI = DPIToAdd();
                    SetWorkingRec(out workingRec, annotationHeight_DPI);

                    //Get Original Subsection
                    origRect = GetOriginalImageRec(workingRec);

                    //Create new picture image and create a brush
                    if (this.PreserveOriginalImageDimensions == true)
                    {
                        // PreserveOriginalImageDimensions keeps the full size of the page redrawn
                        // at 300 DPI. Otherwise only the cropped page area is kept.
                        AnnotatedImage = new Bitmap(this.ImageToReceiveAnnotation.Width, this.ImageToReceiveAnnotation.Height);
                        AnnotatedImage.SetResolution(300, 300);
                    }
                    else
                    {
                        // Cropped size: a 300-pixel TOP band on a 2550 x 3300 page leaves a 2550 x
                        // 3000 image.
                        AnnotatedImage = new Bitmap(origRect.Width, origRect.Height);
                        AnnotatedImage.SetResolution(300, 300);
                    }

                    using (Graphics newImage = Graphics.FromImage(AnnotatedImage))
                    {
                        newImage.FillRectangle(Brushes.White, 0, 0, AnnotatedImage.Width, AnnotatedImage.Height);
                        newImage.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        // Copies origRect of the 300 DPI page to the top-left corner, so with
                        // preserved dimensions the white strip ends up along the bottom edge for
                        // TOP and BOTTOM bands and along the right edge for LEFT and RIGHT bands.
                        newImage.DrawImage(this.ImageToReceiveAnnotation, 0, 0, origRect, GraphicsUnit.Pixel);
                    }
                }
                else
                {
                    // Calculate remove region for annotation
                    Rectangle actuallWorkingRec = new Rectangle(new Point(0, 0), new Size(0, 0));
                    int annotationHeight_DPI = DPIToAdd();
                    SetWorkingRec(out actuallWorkingRec, annotationHeight_DPI);
                    // Mode stays REMOVE on this instance afterwards, since nothing here sets it
                    // back, so any ApplyAnnotation call on the same object must come before this
                    // one.
                    this.Mode = AnnotationMode.REMOVE;
                    AnnotatedImage = ApplyTextAndImage(ImageToReceiveAnnotation, actuallWorkingRec, out haserrors) as Bitmap;
                }
                if (haserrors.Length == 0)
                {
                    buff = SaveImageAsByteArray(AnnotatedImage, this.Location, this.SaveFormat);
                }
            }
            catch (Exception ex)
            {
                haserrors = ex.Message;
            }
            finally
            {
                if (AnnotatedImage != null) { AnnotatedImage.Dispose(); AnnotatedImage = null; }
            }
            return buff;
        }

        /// <summary>
        /// Returns the part of the 300 DPI page outside the band, or the whole page when
        /// AddWhiteSpace is false. Example: a 300-pixel BOTTOM band on 2550 x 3300 gives (0, 0,
        /// 2550, 3000), and a 300-pixel LEFT band gives (300, 0, 2250, 3300).
        /// </summary>
        private Rectangle GetOriginalImageRec(Rectangle workRec)
        {
            Rectangle origRect = new Rectangle(0, 0, 0, 0);
            if (!this.AddWhiteSpace)
            {
                origRect.X = 0;
                origRect.Y = 0;
                origRect.Width = this.ImageToReceiveAnnotation.Width;
                origRect.Height = this.ImageToReceiveAnnotation.Height;
                return origRect;
            }
            switch (PageSideToApplyAnnotation)
            {
                case PageSide.TOP:
                    {
                        origRect.X = 0;
                        origRect.Y = workRec.Height;
                        origRect.Width = workRec.Width;
                        origRect.Height = (this.ImageToReceiveAnnotation.Height - workRec.Height);
                        break;
                    }
                case PageSide.BOTTOM:
                    {
                        origRect.X = 0;
                        origRect.Y = 0;
                        origRect.Width = workRec.Width;
                        origRect.Height = (this.ImageToReceiveAnnotation.Height - workRec.Height);
                        break;
                    }
                case PageSide.LEFT:
                    {
                        origRect.X = workRec.Width;
                        origRect.Y = 0;
                        origRect.Width = (this.ImageToReceiveAnnotation.Width - workRec.Width);
                        origRect.Height = workRec.Height;
                        break;
                    }
                case PageSide.RIGHT:
                    {
                        origRect.X = 0;
                        origRect.Y = 0;
                        origRect.Width = (this.ImageToReceiveAnnotation.Width - workRec.Width);
                        origRect.Height = workRec.Height;
                        break;
                    }
                // Any other side value is treated like TOP.
                default:
                    {
                        origRect.X = 0;
                        origRect.Y = workRec.Height;
                        origRect.Width = workRec.Width;
                        origRect.Height = (this.ImageToReceiveAnnotation.Height - workRec.Height);
                        break;
                    }
            }
            return origRect;
        }

        /// <summary>
        /// White only when applying with added white space, so the band covers what lies beneath;
        /// otherwise transparent, so the page shows through or, in REMOVE mode, nothing is painted.
        /// </summary>
        private Brush GetBackgroundBrush()
        {
            if (Mode == AnnotationMode.APPLY)
            {
                if (!this.AddWhiteSpace)
                {
                    return Brushes.Transparent;
                }
                return Brushes.White;
            }
            return Brushes.Transparent;
        }

        /// <summary>
        /// Text uses the configured color when applying and is invisible in REMOVE mode.
        /// </summary>
        private Brush GetForegroundBrush()
        {
            if (Mode == AnnotationMode.APPLY)
            {
                return GetBrush(this.AnnotationTextColor);
            }
            return Brushes.Transparent;
        }

        /// <summary>
        /// Returns the first installed codec whose FormatID matches the format's GUID, or null when
        /// none does; the search runs over the decoder list.
        /// </summary>
        public static ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the band rectangle on the 300 DPI page for the chosen edge, whiteSpace pixels
        /// thick and spanning the whole page along that edge. With a 2550 x 3300 page and 300: TOP
        /// gives (0, 0, 2550, 300), BOTTOM (0, 3000, 2550, 300), RIGHT (2250, 0, 300, 3300).
        /// </summary>
        private void SetWorkingRec(out Rectangle workingRec, int whiteSpace)
        {
            workingRec = new Rectangle();

            switch (PageSideToApplyAnnotation)
            {
                case PageSide.TOP:
                    {
                        workingRec.Width = this.ImageToReceiveAnnotation.Width;
                        workingRec.Height = whiteSpace;
                        workingRec.X = 0;
                        workingRec.Y = 0;
                        break;
                    }
                case PageSide.BOTTOM:
                    {
                        workingRec.Width = this.ImageToReceiveAnnotation.Width;
                        workingRec.Height = whiteSpace;
                        workingRec.X = 0;
                        workingRec.Y = this.ImageToReceiveAnnotation.Height - whiteSpace;
                        break;
                    }
                case PageSide.LEFT:
                    {
                        workingRec.Width = whiteSpace;
                        workingRec.Height = this.ImageToReceiveAnnotation.Height;
                        workingRec.X = 0;
                        workingRec.Y = 0;
                        break;
                    }
                case PageSide.RIGHT:
                    {
                        workingRec.Width = whiteSpace;
                        workingRec.Height = this.ImageToReceiveAnnotation.Height;
                        workingRec.X = this.ImageToReceiveAnnotation.Width - whiteSpace;
                        workingRec.Y = 0;
                        break;
                    }
                // Any other side places the band at (XLoc, YLoc) and runs it to the right edge of
                // the page.
                default:
                    {
                        workingRec.Width = this.ImageToReceiveAnnotation.Width - XLoc;
                        workingRec.Height = whiteSpace;
                        workingRec.X = XLoc;
                        workingRec.Y = YLoc;
                        break;
                    }
            }
        }

        /// <summary>
        /// Renders only the text lines onto a new bitmap sized like the non-HTML layout, without
        /// picture, rotation or page; the caller owns and must dispose the returned bitmap. It uses
        /// the same band sizing as ApplyAnnotation and updates annotationHeight_DPI.
        /// </summary>
        public Image GetStampImage()
        {
            Rectangle workingRec = new Rectangle(new Point(0, 0), new Size(0, 0));
            annotationHeight_DPI = DPIToAdd();
            SetWorkingRec(out workingRec, annotationHeight_DPI);

            // This bitmap only provides a Graphics for MeasureString; its swapped width and height
            // do not affect the result.
            using (Bitmap annoImage = new Bitmap(workingRec.Size.Height, workingRec.Size.Width))
            {
                annoImage.SetResolution(300, 300);

                List<SizeF> TextSizes = new List<SizeF>();
                // Point size scaled by fontAdjustment: 12 with a 200 DPI source gives 8; a result
                // of 0 makes the Font constructor throw.
                int TextSize = Convert.ToInt32(AnnotationFontSize * fontAdjustment);
                Font myfont = new Font(AnnotationFontName, TextSize, FontStyle.Bold, GraphicsUnit.Point);

                using (Graphics g = Graphics.FromImage(annoImage))
                {
                    foreach (String textLine in this.AnnotationText)
                    {
                        TextSizes.Add(g.MeasureString(textLine, myfont));
                    }
                }

                int MaxWidth = 0;
                foreach (SizeF textsize in TextSizes)
                {
                    if (textsize.Width > MaxWidth) { MaxWidth = (Convert.ToInt32(textsize.Width) + 1); }
                }

                // The band thickness is shared among the lines: 301 pixels over 3 lines gives 100
                // each with remainder 1, so the first line gets 101. An empty list counts as one
                // line to avoid dividing by zero, and then no rows are produced.
                int annoImageHeight = GetAnnotationHeight(workingRec);
                int lineCount = AnnotationText.Count;
                if (lineCount == 0) { lineCount = 1; }
                int textLineHeight = Convert.ToInt32(annoImageHeight / lineCount);
                int remainder = annoImageHeight % lineCount;
                List<Size> TextSizesFinal = new List<Size>();
                int height = 0;
                for (int i = 0; i < AnnotationText.Count; i++)
                {
                    if (remainder > 0)
                    {
                        height = textLineHeight + 1;
                        remainder--;
                    }
                    else
                    {
                        height = textLineHeight;
                    }
                    TextSizesFinal.Add(new Size(MaxWidth, height));
                }

                int AdjustWidth = 8; //I just pulled this number out of the hat;   It accounts for the forecolor, backcolor space
                Size textRecSize = new Size(MaxWidth + AdjustWidth, annoImageHeight);

                Bitmap textBitMap = new Bitmap(textRecSize.Width, textRecSize.Height);
                textBitMap.SetResolution(300, 300);

                int flags = 0;
                flags &= (int)StringFormatFlags.NoClip;
                flags &= (int)StringFormatFlags.NoWrap;

                using (StringFormat strFormat = new StringFormat((StringFormatFlags)flags))
                {
                    strFormat.LineAlignment = StringAlignment.Center;
                    strFormat.Alignment = StringAlignment.Near;

                    using (Graphics g = Graphics.FromImage(textBitMap))
                    {
                        Rectangle finalRec = new Rectangle(new Point(0, 0), textRecSize);
                        g.FillRectangle(GetBackgroundBrush(), finalRec);
                        int x = 2;
                        int y = 0;
                        for (int i = 0; i < AnnotationText.Count; i++)
                        {
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawString(AnnotationText[i], myfont, GetForegroundBrush(), new Rectangle(new Point(x, y), TextSizesFinal[i]), strFormat);
                            y = y + TextSizesFinal[i].Height;
                        }
                    }
                }
                return textBitMap;
            }
        }

        /// <summary>
        /// Produces a new page bitmap with the annotation drawn in the band. The steps run in a
        /// fixed order: SetupBitmap copies the page and creates the strip, GetTextSize measures or
        /// renders the content, StampImage lays text and picture into the strip, RotateImage turns
        /// it for the page side, and DrawFinalImage paints it into workingRec. On an exception the
        /// message is logged and returned in haserrors, and the partly drawn page is still
        /// returned.
        /// </summary>
        private Image ApplyTextAndImage(Image img, Rectangle workingRec, out System.String haserrors)
        {
            Bitmap answer = null;
            haserrors = System.String.Empty;
            Bitmap annoImage = null;

            try
            {
                workingRec = SetupBitmap(img, workingRec, out answer, out annoImage);

                Font myfont = null;
                List<Size> TextSizesFinal = null;
                Size textRecSize;

                System.Windows.Media.Imaging.BitmapFrame bitmapImage = GetTextSize(workingRec, annoImage, out myfont, out TextSizesFinal, out textRecSize);

                StampImage(workingRec, annoImage, myfont, TextSizesFinal, textRecSize, bitmapImage);

                RotateImage(annoImage);
                DrawFinalImage(workingRec, answer, annoImage);
            }
            catch (Exception ex)
            {
                TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("ApplyTextAndImage - Exception = " + ex.Message.ToString());
                TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo("ApplyTextAndImage - Stack Trace = " + ex.StackTrace.ToString());
                haserrors = ex.Message;
            }
            finally
            {
                // The strip is disposed here in every case; only the page bitmap leaves this
                // method, and the caller disposes it.
                if (annoImage != null) { annoImage.Dispose(); }
            }
            return answer;
        }

        /// <summary>
        /// Stretches the rotated strip to fill workingRec exactly; for LEFT and RIGHT the strip was
        /// built with its sides swapped, so after a 90 or 270 degree turn its shape matches the
        /// band.
        /// </summary>
        private static void DrawFinalImage(Rectangle workingRec, Bitmap answer, Bitmap annoImage)
        {
            using (Graphics finalImage = Graphics.FromImage(answer))
            {
                finalImage.InterpolationMode = InterpolationMode.HighQualityBicubic;
                finalImage.DrawImage(annoImage, workingRec);
            }
        }

        /// <summary>
        /// Rotates the strip in place; a rotation of 0 leaves it as laid out.
        /// </summary>
        private void RotateImage(Bitmap annoImage)
        {
            int rotation = GetRotation();
            if (rotation != 0)
            {
                annoImage.RotateFlip(GetRoatateFlipEnum(rotation));
            }
        }

        /// <summary>
        /// Draws the content into a text bitmap of textRecSize, scales the optional picture to the
        /// band thickness, then places both along the strip at the offsets from GetTextOffset and
        /// GetImageOffset. The picture is drawn after the text, so it covers the text where they
        /// overlap.
        /// </summary>
        private void StampImage(Rectangle workingRec, Bitmap annoImage, Font myfont, List<Size> TextSizesFinal, Size textRecSize, System.Windows.Media.Imaging.BitmapFrame bitmapImage = null)
        {
            using (Bitmap textBitMap = new Bitmap(textRecSize.Width, textRecSize.Height))
            {
                textBitMap.SetResolution(300, 300);

                int flags = 0;
                flags &= (int)StringFormatFlags.NoClip;
                flags &= (int)StringFormatFlags.NoWrap;
                using (StringFormat strFormat = new StringFormat((StringFormatFlags)flags))
                {
                    strFormat.LineAlignment = StringAlignment.Center;
                    strFormat.Alignment = StringAlignment.Near;
                    using (Graphics g = Graphics.FromImage(textBitMap))
                    {
                        Rectangle FinalRec = new Rectangle(new Point(0, 0), textRecSize);
                        g.FillRectangle(GetBackgroundBrush(), FinalRec);

                        int x = 2;
                        int y = 0;

                        // x = 2 leaves a small left inset; the returned y is not read afterwards.
                        y = AddAnnotation(myfont, TextSizesFinal, strFormat, g, x, y, bitmapImage);
                    }

                    decimal stampImageAdjF = 0;
                    int stampImageAdjH = 0;
                    int stampImageAdjW = 0;

                    // The picture keeps its aspect ratio at band height: a 200 x 100 picture in a
                    // 300-pixel band gets factor 3 and is drawn at 600 x 300. Without a picture
                    // the stamp size is 0 x 0 and adds no offset.
                    if (this.AnnotationImage != null)
                    {
                        stampImageAdjF = (decimal)GetAnnotationHeight(workingRec) / (decimal)this.AnnotationImage.Height;
                        stampImageAdjH = GetAnnotationHeight(workingRec);
                        stampImageAdjW = Convert.ToInt32(this.AnnotationImage.Width * stampImageAdjF);
                    }

                    Size adjustedStampSize = new Size(stampImageAdjW, stampImageAdjH);

                    // The offset is computed from the whole text bitmap width, including its extra
                    // padding.
                    int xOffset = GetTextOffset(annoImage.Size, textBitMap.Size, adjustedStampSize);

                    using (Graphics gText = Graphics.FromImage(annoImage))
                    {
                        Point point = new Point(xOffset, 0);
                        Rectangle rec = new Rectangle(point, textRecSize);
                        gText.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        gText.DrawImage(textBitMap, rec);
                    }

                    if (this.AnnotationImage != null)
                    {
                        int xOffsetImg = GetImageOffset(annoImage.Size, textBitMap.Size, adjustedStampSize);
                        using (Graphics gImage = Graphics.FromImage(annoImage))
                        {
                            Point point = new Point(xOffsetImg, 0);
                            Rectangle rec = new Rectangle(point, adjustedStampSize);
                            gImage.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            gImage.DrawImage(this.AnnotationImage, rec);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the HTML frame or the plain text lines according to IsHtml and returns the y
        /// just below the drawn content.
        /// </summary>
        private int AddAnnotation(Font myfont, List<Size> TextSizesFinal, StringFormat strFormat, Graphics g, Int32 x, Int32 y, System.Windows.Media.Imaging.BitmapFrame bitmapImage = null)
        {
            if (this.IsHtml)
            {
                return AddAnnotationHtml(myfont, TextSizesFinal, strFormat, g, x, ref y, bitmapImage);
            }

            return AddAnnotationNonHtml(myfont, TextSizesFinal, strFormat, g, x, ref y);
        }

        /// <summary>
        /// Draws the rendered frame at its own pixel size at (x, y); with no frame nothing is drawn
        /// and y comes back unchanged. The font and row sizes are not used on this path.
        /// </summary>
        private int AddAnnotationHtml(Font myfont, List<Size> TextSizesFinal, StringFormat strFormat, Graphics g, Int32 x, ref Int32 y, System.Windows.Media.Imaging.BitmapFrame bitmapImage = null)
        { 
            if (bitmapImage == null)
            {
                return y;
            }

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.DrawImage(GetBitmap(bitmapImage), new Rectangle(new Point(x, y), new Size(bitmapImage.PixelWidth, bitmapImage.PixelHeight)));
            y = y + bitmapImage.PixelHeight;
            return y;
        }

        /// <summary>
        /// Copies the WPF frame's pixels into a new 32-bit premultiplied GDI+ bitmap with the same
        /// DPI; Int32Rect.Empty copies the whole source into a buffer of height times stride bytes.
        /// </summary>
        private static Bitmap GetBitmap(System.Windows.Media.Imaging.BitmapSource source)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(source.PixelWidth, source.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            bmp.SetResolution((float)source.DpiX, (float)source.DpiY);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new Rectangle(System.Drawing.Point.Empty, bmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            source.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);

            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Draws each line left-aligned and vertically centred in its row from TextSizesFinal,
        /// advancing y by the row height; TextSizesFinal must hold one entry for each line of
        /// AnnotationText.
        /// </summary>
        private int AddAnnotationNonHtml(Font myfont, List<Size> TextSizesFinal, StringFormat strFormat, Graphics g, Int32 x, ref Int32 y)
        { 
            for (int i = 0; i < AnnotationText.Count; i++)
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawString(AnnotationText[i], myfont, GetForegroundBrush(), new Rectangle(new Point(x, y), TextSizesFinal[i]), strFormat);
                y = y + TextSizesFinal[i].Height;
            }
            return y;
        }

        /// <summary>
        /// The HTML path returns the rendered frame and leaves the font and sizes null; the text
        /// path fills them in and returns null.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapFrame GetTextSize(Rectangle workingRec, Bitmap annoImage, out Font myfont, out List<Size> TextSizesFinal, out Size textRecSize)
        {
            if (this.IsHtml)
            {
                return GetTextSizeHtml(workingRec, annoImage, out myfont, out TextSizesFinal, out textRecSize);
            }
            GetTextSizeNonHtml(workingRec, annoImage, out myfont, out TextSizesFinal, out textRecSize);
            return null;
        }

        /// <summary>
        /// Width is the frame's pixel width; the height goes through GetAnnotationHeight, so for
        /// TOP and BOTTOM it is the frame height, for LEFT and RIGHT it is the frame width, and it
        /// is 0 when the frame has no height.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapFrame GetTextSizeHtml(Rectangle workingRec, Bitmap annoImage, out Font myfont, out List<Size> TextSizesFinal, out Size textRecSize)
        {
            myfont = null;
            TextSizesFinal = null;
            System.Windows.Media.Imaging.BitmapFrame bitmapImage = this.HtmlImage;
            textRecSize = new Size(bitmapImage.PixelWidth, GetAnnotationHeight(new Rectangle(0, 0, bitmapImage.PixelWidth, bitmapImage.PixelHeight)));
            return bitmapImage;
        }

        private System.Windows.Media.Imaging.BitmapFrame _htmlImage;
        /// <summary>
        /// Renders the HTML on first use and reuses that frame afterwards, so changes to Text, font
        /// or color after the first DPIToAdd or apply call do not reach the output.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapFrame HtmlImage
        {
            get
            {
                if (this._htmlImage == null)
                {
                    this._htmlImage = GetHtmlImage();
                }
                return this._htmlImage;
            }
        }

        /// <summary>
        /// Wraps Text in a div styled from the font size, family and color and renders it with
        /// HtmlRenderer at the page width. The font size is scaled by page DPI over 96: 12 at 300
        /// DPI gives 37.5px, and a size of 0 or less falls back to 10, which gives 31.25px.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapFrame GetHtmlImage()
        {
            List<string> styleValues = new List<string>();
            if (this.AnnotationFontSize > 0)
            {
                styleValues.Add(string.Format("font-size: {0}px", AnnotationFontSize * (ImageToReceiveAnnotation.HorizontalResolution / 96d)));
            }
            else
            {
                styleValues.Add(string.Format("font-size: {0}px", 10d * (ImageToReceiveAnnotation.HorizontalResolution / 96d)));
            }
            if (!string.IsNullOrWhiteSpace(this.AnnotationFontName))
            {
                styleValues.Add(String.Format("font-family: {0}", AnnotationFontName));
            }
            if (!string.IsNullOrWhiteSpace(this.AnnotationTextColor))
            {
                styleValues.Add(String.Format("color: {0}", this.AnnotationTextColor));
            }

            string textLine = string.Format("<div style='width: 100%; {0}'>{1}</div>", string.Join(";", styleValues), Text);

            // Every font in a fonts folder under the current directory is registered with the
            // renderer on each call, so the CSS font-family can name them.
            foreach (System.Windows.Media.FontFamily fontFamily in System.Windows.Media.Fonts.GetFontFamilies(Path.Combine(Environment.CurrentDirectory, "fonts/")))
            {
                TheArtOfDev.HtmlRenderer.WPF.HtmlRender.AddFontFamily(fontFamily);
            }
            // Passes the page width with zero height, and the full page size, as the renderer's
            // two size limits.
            return TheArtOfDev.HtmlRenderer.WPF.HtmlRender.RenderToImage(textLine,
                new System.Windows.Size(ImageToReceiveAnnotation.Width, 0),
                new System.Windows.Size(ImageToReceiveAnnotation.Width, ImageToReceiveAnnotation.Height));
        }

        /// <summary>
        /// Measures each line in a bold font at the adjusted size using the strip's Graphics, then
        /// gives every line the widest measured width and a share of the band thickness.
        /// </summary>
        private void GetTextSizeNonHtml(Rectangle workingRec, Bitmap annoImage, out Font myfont, out List<Size> TextSizesFinal, out Size textRecSize)
        {
            List<SizeF> TextSizes = new List<SizeF>();
            int TextSize = Convert.ToInt32(AnnotationFontSize * fontAdjustment);
            myfont = new Font(AnnotationFontName, TextSize, FontStyle.Bold, GraphicsUnit.Point);

            using (Graphics g = Graphics.FromImage(annoImage))
            {
                foreach (String textLine in this.AnnotationText)
                {
                    TextSizes.Add(g.MeasureString(textLine, myfont));
                }
            }

            int MaxWidth = 0;
            foreach (SizeF textsize in TextSizes)
            {
                // Keeps the widest line, rounded to the nearest whole pixel plus one: widths 120.4
                // and 98.7 give 121.
                if (textsize.Width > MaxWidth) { MaxWidth = (Convert.ToInt32(textsize.Width) + 1); }
            }

            int annoImageHeight = GetAnnotationHeight(workingRec);

            int lineCount = AnnotationText.Count;
            if (lineCount == 0) { lineCount = 1; }

            // Same split as in GetStampImage: 301 pixels over 3 lines gives rows of 101, 100 and
            // 100.
            int textLineHeight = Convert.ToInt32(annoImageHeight / lineCount);

            int remainder = annoImageHeight % lineCount;

            TextSizesFinal = new List<Size>();
            int height = 0;
            for (int i = 0; i < AnnotationText.Count; i++)
            {
                if (remainder > 0)
                {
                    height = textLineHeight + 1;
                    remainder--;
                }
                else
                {
                    height = textLineHeight;
                }
                TextSizesFinal.Add(new Size(MaxWidth, height));
            }

            int AdjustWidth = 8; //I just pulled this number out of the hat;   It accounts for the forecolor, backcolor space
            textRecSize = new Size(MaxWidth + AdjustWidth, annoImageHeight);
        }

        /// <summary>
        /// Creates the output page at img's size, fills it white and draws the 300 DPI copy
        /// stretched into origRect, so img supplies only its dimensions. It then makes the strip,
        /// sized like the band for TOP and BOTTOM and with width and height swapped for LEFT and
        /// RIGHT so the text can be laid out horizontally before rotation, and fills it with the
        /// background brush.
        /// </summary>
        private Rectangle SetupBitmap(Image img, Rectangle workingRec, out Bitmap answer, out Bitmap annoImage)
        {
            answer = new Bitmap(img.Width, img.Height);
            answer.SetResolution(300, 300);

            Rectangle origRect = GetOriginalImageRec(workingRec);
            using (Graphics g = Graphics.FromImage(answer))
            {
                Rectangle wholePage = new Rectangle(new Point(0, 0), new Size(answer.Width, answer.Height));
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.FillRectangle(Brushes.White, wholePage);
                g.DrawImage(this.ImageToReceiveAnnotation, origRect);
            }

            if (PageSideToApplyAnnotation == PageSide.BOTTOM || PageSideToApplyAnnotation == PageSide.TOP)
            {
                annoImage = new Bitmap(workingRec.Size.Width, workingRec.Size.Height);
                annoImage.SetResolution(300, 300);
            }
            else
            {
                annoImage = new Bitmap(workingRec.Size.Height, workingRec.Size.Width);
                annoImage.SetResolution(300, 300);
            }

            using (Graphics annoGfx = Graphics.FromImage(annoImage))
            {
                annoGfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                annoGfx.FillRectangle(GetBackgroundBrush(), new Rectangle(new Point(0, 0), new Size(annoImage.Width, annoImage.Height)));
            }
            return workingRec;
        }

        /// <summary>
        /// Degrees to turn the strip: TOP or BOTTOM get 180 for RIGHT_TO_LEFT text and 0 otherwise;
        /// LEFT or RIGHT get 270 for BOTTOM_TO_TOP and 90 otherwise; any other side gets 0.
        /// </summary>
        private int GetRotation()
        {
            Int32 rotation = 0;
            switch (PageSideToApplyAnnotation)
            {
                case PageSide.TOP:
                    {
                        switch (AnnotationTextDirection)
                        {
                            case TextDirection.RIGHT_TO_LEFT: { rotation = 180; break; }
                            default: { rotation = 0; break; }
                        }
                        break;
                    }
                case PageSide.BOTTOM:
                    {
                        switch (AnnotationTextDirection)
                        {
                            case TextDirection.RIGHT_TO_LEFT: { rotation = 180; break; }
                            default: { rotation = 0; break; }
                        }
                        break;
                    }
                case PageSide.LEFT:
                    {
                        switch (AnnotationTextDirection)
                        {
                            case TextDirection.BOTTOM_TO_TOP: { rotation = 270; break; }
                            default: { rotation = 90; break; }
                        }
                        break;
                    }
                case PageSide.RIGHT:
                    {
                        switch (AnnotationTextDirection)
                        {
                            case TextDirection.BOTTOM_TO_TOP: { rotation = 270; break; }
                            default: { rotation = 90; break; }
                        }
                        break;
                    }
                default:
                    {
                        rotation = 0;
                        break;
                    }
            }

           
            return rotation;
        }

        /// <summary>
        /// Maps 90, 180 and 270 to clockwise turns without flipping; any other value leaves the
        /// image as it is.
        /// </summary>
        private RotateFlipType GetRoatateFlipEnum(int roatate)
        {
            RotateFlipType flipEnumRoatate = RotateFlipType.RotateNoneFlipNone;

            switch (roatate)
            {
                case 90: flipEnumRoatate = RotateFlipType.Rotate90FlipNone; break;
                case 180: flipEnumRoatate = RotateFlipType.Rotate180FlipNone; break;
                case 270: flipEnumRoatate = RotateFlipType.Rotate270FlipNone; break;
                default: flipEnumRoatate = RotateFlipType.RotateNoneFlipNone; break;
            }

            return flipEnumRoatate;
        }

        /// <summary>
        /// Returns where the text starts along the unrotated strip. The start is XLoc for TOP and
        /// BOTTOM and YLoc for LEFT and RIGHT, and it drops to 0 when text, picture and start
        /// together would overrun the strip: with a 2550 strip, 2000 text, 600 picture and XLoc
        /// 100, 2700 &gt; 2550, so the start becomes 0. With BEFORETEXT the text follows the
        /// picture, at 600 in that case.
        /// </summary>
        private int GetTextOffset(Size imageSize, Size TextSize, Size annotationImageSize)
        {
            Int32 xOffset = 0;
            Int32 width = imageSize.Width;
            Int32 xcord = 0;

            switch (PageSideToApplyAnnotation)
            {
                case PageSide.TOP:
                    {
                        xcord = this.XLoc;
                        break;
                    }
                case PageSide.BOTTOM:
                    {
                        xcord = this.XLoc;
                        break;
                    }
                case PageSide.LEFT:
                    {
                        xcord = this.YLoc;
                        break;
                    }
                case PageSide.RIGHT:
                    {
                        xcord = this.YLoc;
                        break;
                    }
                default:
                    {
                        xcord = this.XLoc;
                        break;
                    }
            }

            Int32 calcTextLen = TextSize.Width + annotationImageSize.Width + xcord;
            if (calcTextLen > width)
            {
                calcTextLen -= xcord;
                xcord = 0;
            }

            if (AnnotationImagePosition == ImageLocation.BEFORETEXT)
            {
                xOffset = annotationImageSize.Width + xcord;
            }
            else
            {
                xOffset = xcord;
            }

            return xOffset;
        }

        /// <summary>
        /// Places the picture along the strip with the same start position and overrun rule as
        /// GetTextOffset.
        /// </summary>
        private int GetImageOffset(Size imagesize, Size TextSize, Size annotationImageSize)
        {
            Int32 xOffset = 0;
            Int32 width = imagesize.Width;
            Int32 xcord = 0;

            switch (PageSideToApplyAnnotation)
            {
                case PageSide.TOP:
                    {
                        xcord = this.XLoc;
                        break;
                    }
                case PageSide.BOTTOM:
                    {
                        xcord = this.XLoc;
                        break;
                    }
                case PageSide.LEFT:
                    {
                        xcord = this.YLoc;
                        break;
                    }
                case PageSide.RIGHT:
                    {
                        xcord = this.YLoc;
                        break;
                    }
                default:
                    {
                        xcord = this.XLoc;
                        break;
                    }
            }

            Int32 calcTextLen = TextSize.Width + annotationImageSize.Width + xcord;
            if (calcTextLen > width)
            {
                calcTextLen -= xcord;
                xcord = 0;
            }

            if (AnnotationImagePosition == ImageLocation.BEFORETEXT)
            {
                xOffset = annotationImageSize.Width + xcord;
            }
            else
            {
                // Otherwise the picture follows the text, at the start plus the text bitmap width.
                xOffset = xcord + TextSize.Width;
            }

            return xOffset;
        }

        /// <summary>
        /// Band thickness in strip terms: height for TOP, BOTTOM and any other side, and width for
        /// LEFT and RIGHT, because those strips are laid out turned a quarter. Returns 0 when the
        /// rectangle's height is not positive.
        /// </summary>
        private int GetAnnotationHeight(Rectangle workingRec)
        {
            int annoImageHeight = 0;
            if (workingRec.Height > 0)
            {
                switch (PageSideToApplyAnnotation)
                {
                    case PageSide.TOP:
                        {
                            annoImageHeight = workingRec.Height;
                            break;
                        }
                    case PageSide.BOTTOM:
                        {
                            annoImageHeight = workingRec.Height;
                            break;
                        }
                    case PageSide.LEFT:
                        {
                            annoImageHeight = workingRec.Width;
                            break;
                        }
                    case PageSide.RIGHT:
                        {
                            annoImageHeight = workingRec.Width;
                            break;
                        }
                    default:
                        {
                            annoImageHeight = workingRec.Height;
                            break;
                        }
                }
            }

            return annoImageHeight;
        }

        /// <summary>
        /// Maps seven color names, compared in lower case, to solid brushes; any other name,
        /// including "Black", gives black, and a null name throws on ToLower.
        /// </summary>
        public static Brush GetBrush(string brushColor)
        {
            Brush thisBrush = Brushes.Black;
            switch (brushColor.ToLower())
            {
                case "red": { thisBrush = Brushes.Red; break; }
                case "orange": { thisBrush = Brushes.Orange; break; }
                case "yellow": { thisBrush = Brushes.Yellow; break; }
                case "green": { thisBrush = Brushes.Green; break; }
                case "blue": { thisBrush = Brushes.Blue; break; }
                case "indigo": { thisBrush = Brushes.Indigo; break; }
                case "violet": { thisBrush = Brushes.Violet; break; }
            }
            return thisBrush;
        }

        /// <summary>
        /// Computes the band thickness in pixels as the larger of picture height and content
        /// height, plus one. Picture height is AnnotationImageHeight inches times the DPI; content
        /// height is the rendered HTML frame height, or the measured height of "dd" plus 4, times
        /// the line count. Example: a 0.5 inch picture gives 150, 3 lines measuring 50 give 162,
        /// and the result is 163.
        /// </summary>
        private int DPIToAdd()
        {
            decimal forImage = 0;
            decimal forText = 0;
            decimal forBorder = 0;

            int curRes = DetermineResolution();

            if (this.AnnotationImage != null)
            {
                forImage = this.AnnotationImageHeight * curRes;
            }

            int ItemHeight_SizeF = Convert.ToInt32(AnnotationFontSize * fontAdjustment);

            int ItemHeight_SysDraw = 0;
            using (Graphics textGfx = Graphics.FromImage(this.ImageToReceiveAnnotation))
            {
                Font mytestfont = new Font(AnnotationFontName, ItemHeight_SizeF, FontStyle.Bold, GraphicsUnit.Point);
                // The measured height is truncated to whole pixels by the cast.
                ItemHeight_SysDraw = (Int32)textGfx.MeasureString("dd", mytestfont).Height;
            }

            if (this.IsHtml)
            {
                forText = this.HtmlImage.PixelHeight;
            }
            else
            {
                // AnnotationText must be set on this path; an empty list gives 0, so only a
                // picture then sets the thickness.
                forText = (ItemHeight_SysDraw + 4) * AnnotationText.Count;
            }

            forBorder = Math.Max(forImage, forText);

            return Convert.ToInt32(forBorder) + 1;
        }

        /// <summary>
        /// Uses vertical DPI for TOP and BOTTOM bands and horizontal DPI for side bands; after
        /// construction with an image both are 300.
        /// </summary>
        private int DetermineResolution()
        {
            int curRes = 0;

            if (this.PageSideToApplyAnnotation == PageSide.TOP || this.PageSideToApplyAnnotation == PageSide.BOTTOM)
            {
                curRes = TargetVerticalDPI;
            }
            else
            {
                curRes = TargetHorizontalDPI;
            }

            return curRes;
        }

        /// <summary>
        /// Encodes the client blank-page resource with the SaveImageAsByteArray defaults, CCITT
        /// Group 4, on every access; the value is null if encoding fails.
        /// </summary>
        public static Byte[] BlankPage
        {
            get
            {
                return SaveImageAsByteArray(Properties.Resources.blankpageforclient);
            }
        }

        /// <summary>
        /// Saves the web blank-page resource as TIFF with the GDI+ default encoder settings on
        /// every access.
        /// </summary>
        public static Byte[] BlankPageForWeb
        {
            get
            {
                byte[] buff = null;
                using (System.IO.MemoryStream MS = new System.IO.MemoryStream())
                {
                    TaxDeed.Infrastructure.CrossCutting.Utilities.Properties.Resources.blankpageforweb.Save(MS, System.Drawing.Imaging.ImageFormat.Tiff);
                    buff = MS.ToArray();
                }
                return buff;
            }
        }

        /// <summary>
        /// Releases the source, the working copy and the picture and clears the text list; the
        /// fields are set to null, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.ImageToReceiveAnnotation != null)
            {
                this.ImageToReceiveAnnotation.Dispose();
                this.ImageToReceiveAnnotation = null;
            }
            if (this.AnnotationImage != null)
            {
                this.AnnotationImage.Dispose();
                this.AnnotationImage = null;
            }
            if (this.AnnotationText != null)
            {
                this.AnnotationText.Clear();
                this.AnnotationText = null;
            }
            if (this.OriginalImage != null)
            {
                this.OriginalImage.Dispose();
                this.OriginalImage = null;
            }
        }
    }
}
