/*
 * Stamps text and an optional seal image onto page images and writes the result as TIFF bytes. It
 * also reverses the added band and rewrites TIFF tags. Stamp reads its settings, sizes a text band
 * (55 pixels per line, or the rendered HTML height), and can widen the canvas with white space. It
 * then draws plain text or overlays rendered HTML, overlays the seal, and encodes with the
 * compression chosen by SaveFormat. RemoveStamp recomputes the same band height from the settings
 * and crops it off. When the output shrinks below the CutoffImageThreshold ratio of the input,
 * both methods reload the input through System.Drawing and retry once.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.ImageProcessing.Transforms;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using TiffCompression = Atalasoft.Imaging.Codec.TiffCompression;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;

namespace TaxDeed.Infrastructure.CrossCutting.Annotate
{
    public class AtalaStamp : IStampText
    {
        /// <summary>
        /// Only 0 maps to Group 4 fax; every other value maps to LZW.
        /// </summary>
        public static TiffCompression SaveFormatToImGearSaveFormat(int saveFormat)
        {
            if (saveFormat == 0)
            {
                return TiffCompression.Group4FaxEncoding;
            }

            return TiffCompression.Lzw;
        }

        public byte[] Stamp(byte[] image, SortedList<string, string> settings)
        {
            return Stamp(image, settings, false);
        }

        /// <summary>
        /// Builds a styled div around the text and renders it with HtmlRenderer into a WPF frame as
        /// wide as the page minus 10 pixels; Stamp and RemoveStamp take its height as the band
        /// height.
        /// </summary>
        private BitmapFrame GetHtmlImage(SortedList<string, string> settings, string AnnotationFontName, string AnnotationTextColor, string Text, AtalaImage img)
        {
            int FontSize = 0;
            // A missing, null or non-digit FontSize falls back to 10; a sign such as "-5" fails
            // the digit check, so it also gets 10.
            if(!settings.ContainsKey("FontSize") || settings["FontSize"] == null
                || !(settings["FontSize"].All(x => Char.IsNumber(x))))
            {
                FontSize = 10;
            }
            else
            {
                FontSize = Convert.ToInt32(settings["FontSize"]);
            }
            List<string> Styles = new List<string>();
            // A FontSize of "0" passes the digit check but is replaced by 10 here; the size is
            // scaled by horizontal DPI over 96, so 10 at 192 dpi gives 20px.
            if (FontSize > 0)
            {
                Styles.Add(string.Format("font-size: {0}px", FontSize * (img.Resolution.X / 96)));
            }
            else
            {
                Styles.Add(string.Format("font-size: {0}px", 10 * (img.Resolution.X / 96)));
            }
            if (!string.IsNullOrWhiteSpace(AnnotationFontName))
            {
                Styles.Add(string.Format("font-family: {0}", AnnotationFontName));
            }
            if (!string.IsNullOrWhiteSpace(AnnotationTextColor))
            {
                Styles.Add(string.Format("color: {0}", AnnotationTextColor));
            }
            // The text is inserted into the div unescaped, so any markup in it is rendered as
            // HTML.
            string StyledText = string.Format("<div style='width: 100%; {0}'>{1}</div>", string.Join(";", Styles), Text);

            

            // Each font file under the fonts folder of the current directory is registered with
            // the renderer on every call, before rendering, so font-family can name them.
            foreach (System.Windows.Media.FontFamily fontFamily in System.Windows.Media.Fonts.GetFontFamilies(Path.Combine(Environment.CurrentDirectory, "fonts/")))
            {
                TheArtOfDev.HtmlRenderer.WPF.HtmlRender.AddFontFamily(fontFamily);
            }

            // Width is fixed to the page width minus 10, and the height may grow up to the page
            // height, so long text wraps rather than widening the image.
            return TheArtOfDev.HtmlRenderer.WPF.HtmlRender.RenderToImage(StyledText, new System.Windows.Size(img.Width - 10, 0), new System.Windows.Size(img.Width - 10, img.Height));
        }

        public byte[] Stamp(byte[] image, SortedList<string, string> settings, bool handleBadTiff)
        {
            var img = AtalaImage.FromByteArray(image);

            
            
            // Convert.ToBoolean parses "true"/"false" case-insensitively; an absent key means
            // false.
            var isHtml = settings.ContainsKey("IsHtml") ? Convert.ToBoolean(settings["IsHtml"]) : false;
            var addWhiteSpace = settings.ContainsKey("AddWhiteSpace") ? Convert.ToBoolean(settings["AddWhiteSpace"]) : false;

            // When the key is absent, FirstOrDefault returns the default pair with a null key,
            // which the check below detects.
            var saveFormat = settings.FirstOrDefault(x => x.Key == "SaveFormat");

            TiffCompression compression = TiffCompression.Group4FaxEncoding;
            if (!saveFormat.Equals(default(KeyValuePair<string, string>)))
            {
                // An unparsable value leaves saveFormatInt at 0, which selects Group 4.
                int.TryParse(saveFormat.Value, out int saveFormatInt);
                compression = SaveFormatToImGearSaveFormat(saveFormatInt);
            }

            var text = GetStampText(settings);
            var stampLines = GetStampLines(text);
            var stampLinesCount = stampLines.Count;
            var textTop = 5;
            var sealTop = 5;

            // The band height is GetFontSize per line, so three lines need 55 * 3 = 165 pixels.
            var textHeight = GetFontSize() * stampLinesCount;
            BitmapFrame htmlImage = null;
            if (isHtml)
            {
                htmlImage = this.GetHtmlImage(settings, "Times New Roman", "Black", text, img);
                textHeight = (int)htmlImage.Height;
            }

            var pageOptionApplyAnnotation = GetPageSideToApplyAnnotation(settings);
            // Only the exact, case-sensitive value "BOTTOM" puts the band at the bottom; anything
            // else, including the default "TOP", means top.
            var posittionTopApplyAnnotation = (pageOptionApplyAnnotation != "BOTTOM");

            // The resize offset shifts the original page down by the band height, so a top band
            // opens above it; an offset of 0 appends the band below the page.
            int resizeCanvasPoint_y = textHeight;
            if (!posittionTopApplyAnnotation)
            {
                resizeCanvasPoint_y = 0;
                // Bottom stamps start writing just below the original page height plus a 5 pixel
                // margin. sealTop, the seal's y position, moves with it, so on a bottom
                // stamp the seal goes at the start of the band, and on a top stamp it goes 5
                // pixels down.
                textTop += img.Height;
                sealTop = textTop;
            }

            var horizontalTextOffset = 5;
            // The HOROFF setting adds to the fixed 5 pixel left margin.
            horizontalTextOffset += GetHorizontalTextOffset(settings);

            // A 3300 pixel high page with three text lines grows to 3465 pixels, filled white.
            var resizeCanvasCmd = new ResizeCanvasCommand(new Size(img.Width, img.Height + textHeight), new Point(0, resizeCanvasPoint_y), Color.White);

            AtalaImage atalaImage = img;
            // Without AddWhiteSpace no band is added and the text is drawn over the existing page
            // content at the same positions.
            if (addWhiteSpace)
                atalaImage = Process(img, resizeCanvasCmd);



            if (isHtml)
            {
                // The WPF frame is flattened onto white before being converted for the overlay.
                var bitmap = GetBitmap(htmlImage);
                using (var htmlImageForOverlay = AtalaImage.FromBitmap(bitmap))
                {
                    var overlayCommandHtml = new OverlayCommand(htmlImageForOverlay, new Point(horizontalTextOffset, textTop), Color.White);
                    atalaImage = Process(atalaImage, overlayCommandHtml);
                    // Advancing textTop here does not move the seal, which uses sealTop.
                    textTop += (int)htmlImage.Height;
                }
            }
            else
            {
                var canvas = new Atalasoft.Imaging.Drawing.Canvas(atalaImage);
                // The font is a fixed 32 point bold, while each line advances by GetFontSize (55
                // pixels), which sets the line spacing.
                var font = new System.Drawing.Font("Times New Roman", 32, FontStyle.Bold);
                foreach (var line in stampLines)
                {
                    // Any "{}" in a line is removed before drawing.
                    canvas.DrawText(line.Replace("{}", ""), new Point(horizontalTextOffset, textTop), font, new Atalasoft.Imaging.Drawing.SolidFill(Color.Black));
                    textTop += GetFontSize(); 
                }
            }

            bool hasImageToApplyAnnotation = false;
            AtalaImage atalaImgStamp = null;
            AtalaImage atalaImgStamped = null;
            var annotationImageFileName = GetImageToApplyAnnotation(settings);
            // The seal is applied only when the ImageFile setting is non-blank and names an
            // existing file; otherwise it is silently skipped.
            if ((annotationImageFileName ?? "").Trim() != "")
            {
                if (System.IO.File.Exists(annotationImageFileName))
                {
                    hasImageToApplyAnnotation = true;
                }
            }

            if (hasImageToApplyAnnotation)
            {
                atalaImgStamp = new AtalaImage(annotationImageFileName);

                // The seal is placed at y = sealTop, which is set before the text is
                // drawn, so the text position does not move it.
                var overlayCommand = new OverlayCommand(atalaImgStamp, new Point(5, sealTop), Color.White);
                // The seal always goes 5 pixels from the left, ignoring HOROFF.
                atalaImgStamped = Process(atalaImage, overlayCommand);
            }

            TiffEncoder tiffEncoder = new TiffEncoder();
            tiffEncoder.Compression = compression;
            

            byte[] finalStampedImage = null;
            // Whichever image carries the final result is encoded with the compression chosen
            // above.
            if (hasImageToApplyAnnotation)
                finalStampedImage = atalaImgStamped.ToByteArray(tiffEncoder);
            else
                finalStampedImage = atalaImage.ToByteArray(tiffEncoder);
            

            atalaImage.Dispose();
            if (hasImageToApplyAnnotation)
            {
                atalaImgStamped.Dispose();
                atalaImgStamp.Dispose();
            }

            // The threshold is a ratio of output size to input size; absent or unparsable values
            // leave 0, which disables the check.
            var cutoffImageThreshold = settings.FirstOrDefault(x => x.Key == "CutoffImageThreshold");

            decimal cutoffImageThresholdDec = 0;
            if (!cutoffImageThreshold.Equals(default(KeyValuePair<string, string>)))
            {
                decimal.TryParse(cutoffImageThreshold.Value, out cutoffImageThresholdDec);
            }

            // With a 100,000 byte input, a 20,000 byte output and a threshold of 0.5, the ratio
            // 0.2 is below it, so the input is reloaded and stamped again; handleBadTiff stops a
            // second retry, and the zero-length check avoids dividing by zero.
            if (!handleBadTiff && cutoffImageThresholdDec > 0 && image.Length != 0 && (decimal)finalStampedImage.Length / (decimal)image.Length < cutoffImageThresholdDec)
            {
                var tempFile = Path.GetTempFileName();
                System.IO.File.WriteAllBytes(tempFile, image);

                // The input is decoded through System.Drawing and re-encoded as TIFF, so the retry
                // stamps that re-encoded copy rather than the original bytes.
                img = AtalaImage.FromBitmap((Bitmap)Image.FromFile(tempFile), true);
                var bytes = img.ToByteArray(tiffEncoder);
                img.Dispose();
                return Stamp(bytes, settings, true);
            }
            return finalStampedImage;
        }

        /// <summary>
        /// Encodes the WPF source to PNG in memory, loads it as a GDI bitmap, and draws it onto a
        /// new white-cleared bitmap of the same size and resolution, so transparent areas come out
        /// white.
        /// </summary>
        private static Bitmap GetBitmap(BitmapSource source)
        {
            Bitmap rendered;
            using (var ms = new System.IO.MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(ms);
                rendered = new System.Drawing.Bitmap(ms);
            }
            var pic = new Bitmap(rendered.Width, rendered.Height);
            pic.SetResolution(rendered.HorizontalResolution, rendered.VerticalResolution);
            using (Graphics gr = Graphics.FromImage(pic))
            {
                gr.Clear(Color.White);
                gr.DrawImageUnscaled(rendered, 0, 0);
            }
            rendered.Dispose();
            return pic;
        }

        public byte[] RemoveStamp(byte[] image, SortedList<string, string> settings)
        {
            return RemoveStamp(image, settings, false);
        }

        /// <summary>
        /// Undoes a band added by Stamp with AddWhiteSpace; it recomputes the band height from the
        /// settings, so the same text, IsHtml and font settings must be passed to crop the same
        /// number of pixels.
        /// </summary>
        public byte[] RemoveStamp(byte[] image, SortedList<string, string> settings, bool handleBadTiff)
        {
            var addWhiteSpace = settings.ContainsKey("AddWhiteSpace") ? Convert.ToBoolean(settings["AddWhiteSpace"]) : false;
            if (!addWhiteSpace)
            {
                // Without AddWhiteSpace, Stamp added no band, so the bytes are returned unchanged.
                return image;
            }

            var img = AtalaImage.FromByteArray(image);
            var isHtml = settings.ContainsKey("IsHtml") ? Convert.ToBoolean(settings["IsHtml"]) : false;

            var saveFormat = settings.FirstOrDefault(x => x.Key == "SaveFormat");

            TiffCompression compression = TiffCompression.Group4FaxEncoding;
            if (!saveFormat.Equals(default(KeyValuePair<string, string>)))
            {
                int.TryParse(saveFormat.Value, out int saveFormatInt);
                compression = SaveFormatToImGearSaveFormat(saveFormatInt);
            }

            var text = GetStampText(settings);
            var stampLines = GetStampLines(text);
            var stampLinesCount = stampLines.Count;
            var textHeight = GetFontSize() * stampLinesCount;
            BitmapFrame htmlImage = null;
            if (isHtml)
            {
                htmlImage = this.GetHtmlImage(settings, "Times New Roman", "Black", text, img);
                textHeight = (int)htmlImage.Height;
            }

            var pageOptionApplyAnnotation = GetPageSideToApplyAnnotation(settings);
            var posittionTopApplyAnnotation = (pageOptionApplyAnnotation != "BOTTOM");

            int resizeCanvasPoint_y = textHeight;
            if (!posittionTopApplyAnnotation)
            {
                resizeCanvasPoint_y = 0;
            }

            // The height shrinks by the band height; for a top band the negative offset shifts the
            // page up so the band falls off, and for a bottom band offset 0 crops it from below,
            // e.g. 3465 back to 3300.
            var resizeCanvasCmd = new ResizeCanvasCommand(new Size(img.Width, img.Height - textHeight), new Point(0, resizeCanvasPoint_y * -1), Color.White);
            var atalaImage = Process(img, resizeCanvasCmd);

            TiffEncoder tiffEncoder = new TiffEncoder();
            tiffEncoder.Compression = compression;
            byte[] finalStampedImage = atalaImage.ToByteArray(tiffEncoder);
            atalaImage.Dispose();

            var cutoffImageThreshold = settings.FirstOrDefault(x => x.Key == "CutoffImageThreshold");

            decimal cutoffImageThresholdDec = 0;
            if (!cutoffImageThreshold.Equals(default(KeyValuePair<string, string>)))
            {
                decimal.TryParse(cutoffImageThreshold.Value, out cutoffImageThresholdDec);
            }

            // Same one-time size-ratio retry as in Stamp, rerunning RemoveStamp on the re-encoded
            // input.
            if (!handleBadTiff && cutoffImageThresholdDec > 0 && image.Length != 0 && (decimal)finalStampedImage.Length / (decimal)image.Length < cutoffImageThresholdDec)
            {
                var tempFile = Path.GetTempFileName();
                System.IO.File.WriteAllBytes(tempFile, image);
                img = AtalaImage.FromBitmap((Bitmap)Image.FromFile(tempFile), true);
                var bytes = img.ToByteArray(tiffEncoder);
                img.Dispose();
                return RemoveStamp(bytes, settings, true);
            }

            return finalStampedImage;
        }

        public byte[] ModifyTags(byte[] image, SortedList<string, string> settings, GeorgiaTiffTags tags)
        {
            return ModifyTiffTags(image, settings, tags);
        }


        /// <summary>
        /// Re-encodes the page with the SaveFormat compression and adds four tags taken from the
        /// tags argument; the pixels are left as they are.
        /// </summary>
        public static byte[] ModifyTiffTags(byte[] image, SortedList<string, string> settings, GeorgiaTiffTags tags)
        {
            var img = AtalaImage.FromByteArray(image);

            var saveFormat = settings.FirstOrDefault(x => x.Key == "SaveFormat");

            TiffCompression compression = TiffCompression.Group4FaxEncoding;
            if (!saveFormat.Equals(default(KeyValuePair<string, string>)))
            {
                int.TryParse(saveFormat.Value, out int saveFormatInt);
                compression = SaveFormatToImGearSaveFormat(saveFormatInt);
            }

            TiffEncoder tiffEncoder = new TiffEncoder();
            tiffEncoder.Compression = compression;
            // The collection is created when absent so the Add calls below have a target.
            if (tiffEncoder.TiffTags == null)
                tiffEncoder.TiffTags = new Atalasoft.Imaging.Metadata.TiffTagCollection();

            var tiffTag = new Atalasoft.Imaging.Metadata.TiffTag(tags.DocumentName.TagID, tags.DocumentName.Data, tags.DocumentName.DataType);
            tiffEncoder.TiffTags.Add(tiffTag);
            
            tiffTag = new Atalasoft.Imaging.Metadata.TiffTag(tags.Artist.TagID, tags.Artist.Data, tags.Artist.DataType);
            tiffEncoder.TiffTags.Add(tiffTag);
            
            tiffTag = new Atalasoft.Imaging.Metadata.TiffTag(tags.PreviousPage.TagID, tags.PreviousPage.Data, tags.PreviousPage.DataType);
            tiffEncoder.TiffTags.Add(tiffTag);
                        
            tiffTag = new Atalasoft.Imaging.Metadata.TiffTag(tags.NextPage.TagID, tags.NextPage.Data, tags.NextPage.DataType);
            tiffEncoder.TiffTags.Add(tiffTag);

            byte[] finalStampedImage = img.ToByteArray(tiffEncoder);
            img.Dispose();
            return finalStampedImage;
        }


        /// <summary>
        /// Apply returns either the input itself or a new image; in the second case the input is
        /// disposed, so the caller owns only the returned image and must not touch the one it
        /// passed in.
        /// </summary>
        public AtalaImage Process(AtalaImage image, ImageCommand command)
        {
            ImageResults results = command.Apply(image);
            if (!results.IsImageSourceImage) image.Dispose();
            return results.Image;
        }

        /// <summary>
        /// A fixed 55 pixel line step used both to size the band and to advance between drawn
        /// lines; Stamp and RemoveStamp must agree on it for the crop to match.
        /// </summary>
        public static int GetFontSize()
        { 
           return 55;
        }

        /// <summary>
        /// Keys are matched after dropping everything up to the first underscore, so
        /// "Deed_PageSideToApplyAnnotation" matches; a key without an underscore is compared whole
        /// because IndexOf returns -1. The first match in sorted key order wins, and "TOP" is the
        /// default.
        /// </summary>
        public string GetPageSideToApplyAnnotation(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (var annotationSetting in annotationSettings)
                {
                    var settingName = annotationSetting.Key;
                    var settingNameShort = settingName.Substring(settingName.IndexOf("_") + 1);
                    if (settingNameShort == "PageSideToApplyAnnotation")
                        return annotationSetting.Value;
                }
            }
            return "TOP";
        }

        /// <summary>
        /// Same key matching as above for ImageFile; an empty string means no seal.
        /// </summary>
        public string GetImageToApplyAnnotation(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (var annotationSetting in annotationSettings)
                {
                    var settingName = annotationSetting.Key;
                    var settingNameShort = settingName.Substring(settingName.IndexOf("_") + 1);
                    if (settingNameShort == "ImageFile")
                        return annotationSetting.Value;
                }
            }
            return "";
        }

        /// <summary>
        /// Same key matching for HOROFF; an unparsable value gives 0, as does a missing key.
        /// </summary>
        public int GetHorizontalTextOffset(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (var annotationSetting in annotationSettings)
                {
                    var settingName = annotationSetting.Key;
                    var settingNameShort = settingName.Substring(settingName.IndexOf("_") + 1);
                    if (settingNameShort == "HOROFF")
                    { 
                        int.TryParse(annotationSetting.Value, out int horizontalTextOffset);
                        return horizontalTextOffset;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same key matching for Text; returns null when no key matches.
        /// </summary>
        public string GetStampText(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (var annotationSetting in annotationSettings)
                {
                    var settingName = annotationSetting.Key;
                    var settingNameShort = settingName.Substring(settingName.IndexOf("_") + 1);
                    if (settingNameShort == "Text")
                        return annotationSetting.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits on each single '|' character, not on the pair, so "A||B" and "A|B" both give two
        /// lines. Empty pieces are dropped by the split, and whitespace-only pieces by RemoveAll,
        /// so the count drives the band height.
        /// </summary>
        private static List<string> GetStampLines(string text)
        {
            var lines = text.Split(@"||".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var linesList = lines.ToList();
            linesList.RemoveAll(t => (t ?? "").Trim() == "");
            return linesList;
        }
    }
}
