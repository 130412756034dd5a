/*
 * Builds PDFs from TIFF page images and renders PDFs back to TIFF or other image bytes with
 * ABCpdf. Each public method installs the redistribution licence and works on its own Doc,
 * disposed before returning, so no PDF state is shared between calls. When building, each image's
 * pixel size and resolution become points through DimInDpi, a media box is chosen from them, Rect
 * is set to that box and the image is added to a new page. A page that fails becomes an error
 * placeholder image. Rendering sets DPI and halftone, and for saveFormat 0 bitonal CCITT4, before
 * saving pages to memory.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Content;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using WebSupergoo.ABCpdf11;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation
{
    public class ConvertTifToPDF
    {
        /// <summary>
        /// PDF units per inch; every pixel-to-point and inch-to-point conversion here uses it.
        /// </summary>
        private const int CPointsPerInch = 72;

        /// <summary>
        /// Converts a pixel count to points as pixels * 72 / dpi. For example 2550 pixels at 300
        /// dpi gives 612 points, which is 8.5 inches. Because the arithmetic is in double, a zero
        /// resolution yields infinity rather than an exception.
        /// </summary>
        public static double DimInDpi(double measurement, double resolution)
        {
            return (measurement * ConvertTifToPDF.CPointsPerInch) / resolution;
        }

        //http://www.abcpdf.com/blog/get-a-image-embedded-in-a-pdf-as-a-system-drawing-bitmap
        public static byte[] ConvertPageUsingABCPDF(byte[] tiffImage, string watermarkText = "", decimal allowPrintingWithRecordHeight = 0.0m, decimal AllowPrintingPlotScaling = 0.0m)
        {
            // Wraps the single image as a one-element array so it goes through the same multi-page
            // path.
            byte[][] imageSource = { tiffImage };

            return ConvertUsingABCPDF(imageSource, watermarkText, allowPrintingWithRecordHeight, AllowPrintingPlotScaling);
        }
        /// <summary>
        /// Reads the PDF from a file path; the byte-array overload further down does the same from
        /// memory.
        /// </summary>
        public static int GetPdfPageCount(string path)
        {
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);
            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {
                doc.Read(path);
                return doc.PageCount;
            }
        }
        /// <summary>
        /// Returns the Rendering.DotsPerInch setting of the document just read from the path.
        /// </summary>
        public static double GetPdfDPI(string path)
        {
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);
            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {
                doc.Read(path);
                return doc.Rendering.DotsPerInch;
            }
        }

        public static byte[] ConvertUsingABCPDF(byte[][] pages, string watermarkText = "", decimal allowPrintingWithRecordHeight = 0.0m, decimal AllowPrintingPlotScaling = 0.0m)
        {

            // A null array gives null rather than an empty PDF.
            if(pages == null)
            {
                return null;
            }
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);

            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {
                foreach (byte[] page in pages)
                {
                    // Zero-length entries produce no page at all, not even an error page.
                    if(page.Length == 0)
                    {
                        continue;
                    }
                    // A failure on one page is caught below, so the remaining pages still convert.
                    try
                    {
                       
                        double modBiaHeight = 0.0;                        
                        double tiffRecordHeight;
                        double tiffRecordWidth;
                        int imageDpi = 0;
                        using (WebSupergoo.ABCpdf11.XImage img = new WebSupergoo.ABCpdf11.XImage())
                        {
                            img.SetData(page);
                            imageDpi = Convert.ToInt32(Math.Round(img.VRes)); //Not sure why the dpi is fractional, but we round it                            
                            // The extra allowance is in inches converted to points and is then
                            // added to point limits.
                            modBiaHeight = Convert.ToDouble(allowPrintingWithRecordHeight) * ConvertTifToPDF.CPointsPerInch;
                            // Rect is sized to the image in points. Height uses the vertical
                            // resolution and width the horizontal one, so images with different X
                            // and Y resolutions still get their true size.
                            doc.Rect.Height = ConvertTifToPDF.DimInDpi((int)img.Height, img.VRes);
                            doc.Rect.Width = ConvertTifToPDF.DimInDpi((int)img.Width, img.HRes);
                            tiffRecordHeight = (double)img.Height / img.VRes;
                            tiffRecordWidth = (double)img.Width / img.HRes;
                            // The longer side decides the paper size and the Landscape flag
                            // decides orientation; a square image counts as portrait.
                            double MaxHeightWidthOfImageSize = Math.Max(doc.Rect.Height, doc.Rect.Width);

                            bool Landscape = false;

                            if (doc.Rect.Width > doc.Rect.Height)
                            {
                                Landscape = true;
                            }

                            // The limits are 11 in (792 pt) and 14 in (1008 pt), each raised by
                            // the allowance. Example: 2550x3300 px at 300 dpi is 612x792 pt, so
                            // the longer side of 792 fits Letter. With an allowance of 0.5 in the
                            // Letter limit becomes 828 pt, so a 2550x3400 px image (816 pt tall)
                            // is still placed on Letter.
                            if (MaxHeightWidthOfImageSize <= (792.0 + modBiaHeight))
                            {
                                //8.5x11
                                if (!Landscape)
                                {
                                    doc.MediaBox.String = "Letter";        //8.5x11inch(72 pt=1 inch. 8.5 inch= 612 pt. 11 inch = 792 pt. )
                                }
                                else
                                {
                                    // The landscape box swaps the letter dimensions to 792 wide by
                                    // 612 high.
                                    doc.MediaBox.String = "0 0 792 612";        //8.5x11inch(72 pt=1 inch. 8.5 inch= 612 pt. 11 inch = 792 pt. )
                                }
                               
                            }
                            else if (MaxHeightWidthOfImageSize <= (1008.0 + modBiaHeight))
                            {
                                //8.5x14
                                if (!Landscape)
                                {
                                    doc.MediaBox.String = "Legal";        //8.5x14inch(72 pt=1 inch. 8.5 inch= 612 pt. 14 inch = 1008 pt. )
                                }
                                else
                                {
                                    doc.MediaBox.String = "0 0 1008 612";        //8.5x14inch(72 pt=1 inch. 8.5 inch= 612 pt. 14 inch = 1008 pt. )
                                }
                               
                              }
                            else
                            {
                                //24x36
                                bool PlotScaling = false;
                                AllowPrintingPlotScaling = 0.0m;

                                if (PlotScaling)
                                {
                                    if (Landscape)
                                    {
                                        double heightCalc = ((double)doc.Rect.Height * ((double)36 * CPointsPerInch)) / ((double)doc.Rect.Width);
                                        doc.MediaBox.String = string.Format("0 0 {0} {1}", doc.Rect.Width, heightCalc);
                                    }
                                    else
                                    {
                                        double widthCalc = ((double)doc.Rect.Width * ((double)24 * CPointsPerInch)) / ((double)doc.Rect.Height);
                                        doc.MediaBox.String = string.Format("0 0 {0} {1}", widthCalc, doc.Rect.Height);
                                    }

                                }
                                else
                                {
                                    Landscape = true;

                                    if (Landscape)
                                    {

                                        // Images longer than 14 in plus the allowance get a media
                                        // box equal to their own size in points.
                                        doc.MediaBox.String = string.Format("0 0 {0} {1}", doc.Rect.Width, doc.Rect.Height);
                                   }
                                    else
                                    {
                                        doc.MediaBox.String = string.Format("0 0 {0} {1}", doc.Rect.Height, doc.Rect.Width);
                                    }

                                }
                            }                            
                            // Rect is reset to the whole media box, so AddImage draws the image
                            // into the full page area rather than at its measured size.
                            doc.Rect.Height = doc.MediaBox.Height;
                            doc.Rect.Width = doc.MediaBox.Width;
                            doc.Page = doc.AddPage();
                            doc.AddImage(img);                           
                        }
                    }
                    catch (Exception ex)
                    {

                        // The placeholder page keeps page positions aligned with the input order;
                        // the exception is logged at info level.
                        doc.Page = doc.AddPage();
                        doc.AddImageData(Tiff.CreateCustomMsgTiff("Error Creating Page", false));
                        TraceLogging.LogInfo("ConvertUsingABCPDF - Converting Page: " + ex.ToString());
                    }
                }

                // Watermarking runs once over every page after all images are added; blank or
                // whitespace text skips it.
                AddWatermark(watermarkText, doc);

                // The whole document is returned as PDF bytes before the using block disposes the
                // Doc.
                return doc.GetData();
            }
        }
        /// <summary>
        /// For each page, draws the text in bold 32 pt Helvetica, rotated 45 degrees, in red at
        /// alpha 64 (about a quarter opacity) on a page-sized transparent bitmap, and adds that
        /// bitmap to the page.
        /// </summary>
        private static void AddWatermark(string watermarkText, WebSupergoo.ABCpdf11.Doc doc)
        {
          
            //Add WaterMark if text is provided
            if (!string.IsNullOrWhiteSpace(watermarkText))
            {
                int fontSize = 32;
                string fontType = "Helvetica";

                //http://www.abcpdf.com/blog/adding-watermarks-to-a-pdf
                for (int pageNum = 1; pageNum <= doc.PageCount; pageNum++)
                {
                    // The position is half the page width minus 10 points per character, and half
                    // the height plus the font size. For a 612x792 page and 5-character text this
                    // gives 256 and 428.
                    double dx = (doc.MediaBox.Width / 2.0) - (watermarkText.Length * 10);
                    double dy = (doc.MediaBox.Height / 2.0) + fontSize;

                    doc.PageNumber = pageNum;
                    doc.Pos.String = dx.ToString() + " " + dy.ToString();
                    // The bitmap has one pixel per point of the media box, and the fresh bitmap's
                    // background colour is made transparent so only the text shows.
                    using (Bitmap bmp = new Bitmap((int)doc.MediaBox.Width, (int)doc.MediaBox.Height))
                    {
                        //Make sure transparent color is set to the background color
                        bmp.MakeTransparent(bmp.GetPixel(1, 1));

                        using (Graphics gr = Graphics.FromImage(bmp))
                        {
                            gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                            gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                            gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                            gr.TranslateTransform(bmp.Width / 2, bmp.Height / 2);
                            gr.RotateTransform(45);

                            // Measuring after the transforms and then drawing at minus half the
                            // size centres the text on the rotated origin in the middle of the
                            // bitmap.
                            SizeF textSize = gr.MeasureString(watermarkText, new Font(fontType, fontSize, FontStyle.Bold));

                            gr.DrawString(watermarkText, new Font(fontType, fontSize, FontStyle.Bold), new SolidBrush(Color.FromArgb(64, 255, 0, 0)), -(textSize.Width / 2), -(textSize.Height / 2));

                        }

                        doc.AddImageBitmap(bmp, true);
                    }
                }
            }

        }

        /// <summary>
        /// Only the horizontal resolution is compared: 300 dpi against 200 gives true, and 200
        /// against 200 gives false. Null or empty input returns false without touching ABCpdf.
        /// </summary>
        public static bool CanDpiBeReduced(byte[] page, int reduceToDpi)
        {
            bool isGreater = false;

            if (page == null || page.Length == 0)
            {
                return isGreater;
            }
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);
            // need to determine if scaling the dpi is allowed.  Scaling images with less than 150 dpi may cause issues
            using (WebSupergoo.ABCpdf11.XImage imgTiff = new WebSupergoo.ABCpdf11.XImage())
            {
                imgTiff.SetData(page);

                if (imgTiff.HRes > reduceToDpi)
                {
                    isGreater = true;
                }
            }
            return isGreater;
        }

        /// <summary>
        /// Unlike ConvertUsingABCPDF, the media box starts as the image's exact size in points and
        /// can only shrink, through ChangeTiffHeightWidth. An empty page leaves the result null.
        /// </summary>
        public static byte[] ConvertOnePageTiffToOnePdf(byte[] page, string forceMaxPageSize, string forceScaling)
        {
            string mediaBox = string.Empty;
            byte[] pdfData = null;
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);

            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {                
                if (page.Length != 0)
                {
                    try
                    {
                        //This using is required to save .Page per .getData() even though Doc gets disposed at the end
                        using (WebSupergoo.ABCpdf11.XImage img = new WebSupergoo.ABCpdf11.XImage())
                        {
                            img.SetData(page);

                            doc.Rect.Height = ConvertTifToPDF.DimInDpi(img.Height, img.VRes);
                            doc.Rect.Width = ConvertTifToPDF.DimInDpi(img.Width, img.HRes);
                            bool landscape = false;
                            mediaBox = string.Format("0 0 {0} {1}", doc.Rect.Width, doc.Rect.Height);

                            double width = doc.Rect.Width;
                            double height = doc.Rect.Height;

                            // May replace mediaBox with a smaller box from forceMaxPageSize or
                            // forceScaling; otherwise the string stays at the image size.
                            ChangeTiffHeightWidth(forceMaxPageSize, forceScaling, ref mediaBox, img, landscape, doc.Rect.Height, doc.Rect.Width);

                            doc.MediaBox.String = mediaBox;

                            // The image is then drawn into the whole box, so a reduced box holds
                            // the full image at the smaller size.
                            doc.Rect.Height = doc.MediaBox.Height;
                            doc.Rect.Width = doc.MediaBox.Width;
                            doc.Page = doc.AddPage();
                            doc.AddImage(img);
                        }

                    }
                    catch (Exception ex)
                    {
                        // On failure the PDF still gets one page, the error image, and that PDF is
                        // returned rather than null.
                        doc.Page = doc.AddPage();
                        doc.AddImageData(Tiff.CreateCustomMsgTiff("Error Creating Page", false));
                        TraceLogging.LogInfo("ConvertOnePageTiffToOnePdf - Converting Page: " + ex.ToString());
                    }

                    pdfData = doc.GetData();
                }
            }
            return pdfData;
        }

        /// <summary>
        /// Picks a smaller page size from two optional limits and writes it into mediaBox only if
        /// it shrinks the page. Pages under 600 pt high or 400 pt wide are left unchanged.
        /// </summary>
        private static void ChangeTiffHeightWidth(string forceMaxPageSize, string forceScaling, ref string mediaBox, WebSupergoo.ABCpdf11.XImage img, bool isLandscape, double height, double width)
        {
            if (height < 600 || width < 400)
            {
                return;
            }            
            double sanityHeight = 0;
            double sanityWidth = 0;
            string logScaling = string.Empty;
            
            double scaleHeight = 0;
            double scaleWidth = 0;

            forceScaling = forceScaling.Trim();
            if (forceScaling != string.Empty)
            {
                // forceScaling is the fraction to remove: 0.25 turns 792x612 into 594x459. A value
                // that does not parse throws, and the caller's catch turns that into an error
                // page.
                double scale = Convert.ToDouble(forceScaling);
                if (scale > 0)
                {
                    double scaledValue = height * scale;
                    scaleHeight = height - scaledValue;

                    scaledValue = width * scale;
                    scaleWidth = width - scaledValue;
                    logScaling = string.Format("Scaling by {0}.  From {1}x{2} to {3}x{4}", scale, height, width, scaleHeight, scaleWidth);
                }
            }
            //If the scaling wasn't correctly created, use a value that will never be chosen
            if (scaleHeight == 0)
            {
                // decimal.MaxValue as a double, about 7.9e28, marks "no limit". Squared it still
                // fits in a double, so the area comparison below stays valid.
                scaleHeight = Convert.ToDouble(decimal.MaxValue);
            }
            if (scaleWidth == 0)
            {
                scaleWidth = Convert.ToDouble(decimal.MaxValue);
            }
            string logSize = string.Empty;
            double sizeHeight = 0;
            double sizeWidth = 0;

            // Spaces are removed and case lowered, so "11 X 8.5" becomes "11x8.5". The number
            // before the x is the height and the one after it is the width, in inches, so 11x8.5
            // gives 792 pt high by 612 pt wide. A part that does not parse stays 0 and falls back
            // to the no-limit marker.
            forceMaxPageSize = forceMaxPageSize.Trim().Replace(" ", string.Empty).ToLower();
            int xIndex = forceMaxPageSize.IndexOf("x");

            // Both resolutions must be positive, otherwise the size limit is ignored.
            if (xIndex != -1 && img.VRes > 0 && img.HRes > 0)
            {
                double inches;
                double.TryParse(forceMaxPageSize.Substring(0, xIndex), out inches);

                if (inches > 0)
                {
                    sizeHeight = inches * CPointsPerInch;
                }
                double.TryParse(forceMaxPageSize.Substring(xIndex + 1), out inches);

                if (inches > 0)
                {
                    sizeWidth = inches * CPointsPerInch;
                }
                logSize = string.Format("Max TIFF Size {0}.  From {1}x{2} to {3}x{4}", forceMaxPageSize, height, width, sizeHeight, sizeWidth);
            }
            //If the Max TIFF Size wasn't correctly created, use a value that will never be chosen
            if (sizeHeight == 0)
            {
                sizeHeight = Convert.ToDouble(decimal.MaxValue);
            }
            if (sizeWidth == 0)
            {
                sizeWidth = Convert.ToDouble(decimal.MaxValue);
            }
            string log = string.Empty;
            // The option giving the smaller area wins. With scale 0.25 (594x459) and a limit of
            // 11x8.5 (792x612), the scaled size is chosen. If neither was set both hold the
            // marker, the size branch is taken, and the check below discards it.
            if ((scaleHeight * scaleWidth) < (sizeHeight * sizeWidth))
            {
                sanityHeight = scaleHeight;
                sanityWidth = scaleWidth;
                log = logScaling;
            }
            else
            {
                sanityHeight = sizeHeight;
                sanityWidth = sizeWidth;
                log = logSize;
            }
            //Never enlarge the original size
            if ((sanityWidth * sanityHeight) > (width * height))
            {
                // Reached when the chosen box is larger than the image, including the no-limit
                // case; mediaBox then keeps the image size.
                sanityHeight = 0;
                sanityWidth = 0;
                log = string.Empty;
            }
            if ((sanityHeight * sanityWidth) > 0)
            {
                TraceLogging.LogInfo(log);
                // Width is written before height because the box string is x1 y1 x2 y2.
                mediaBox = string.Format("0 0 {0} {1}", sanityWidth, sanityHeight);
            }
        }

        /// <summary>
        /// Renders only page 1 of the PDF and replaces the caller's array, through ref, with the
        /// image bytes. Output is 1-bit CCITT Group 4 when saveFormat is 0 and the format is not
        /// png.
        /// </summary>
        public static void PdfToImageOfFormat(ref byte[] tifAsPdf, string imageFormat, int saveFormat, int dpi = 96)
        {
            //https://help.websupergoo.com/files/ABCpdf11/APIDOC/Content/Saving.htm

            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);
            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {
                doc.Read(tifAsPdf);
                doc.Rendering.UseEmbeddedHalftone = false;//Invalid parameter, does nothing
                doc.Rendering.DotsPerInchX = dpi;
                doc.Rendering.DotsPerInchY = dpi;
                doc.Rendering.SaveQuality = 100;//Valid form JPEG - https://help.websupergoo.com/files/ABCpdf11/APIDOC/Content/Xres.htm
                doc.Rendering.DefaultHalftone = "errordiffusion";

                //Get 1bpp, otherwise 24bpp
                if (imageFormat != "png" && imageFormat != "PNG" && saveFormat == 0)
                {
                    doc.Rendering.SaveCompression = WebSupergoo.ABCpdf11.XRendering.Compression.CCITT4;
                    doc.Rendering.ColorSpace = WebSupergoo.ABCpdf11.XRendering.ColorSpaceType.Bitonal;
                    doc.Rendering.BitsPerChannel = 1;//Valid for png only                    
                }

                doc.Rendering.DrawAnnotations = true;
                // Rendering the crop box area limits the output to the visible page region.
                doc.Rect.String = doc.CropBox.String;

                doc.Rendering.SaveAppend = false;
                doc.PageNumber = 1;

                using (MemoryStream outputStream = new MemoryStream())
                {
                    // Only the extension of the name matters: it selects the output format, and
                    // the bytes go to the stream rather than to disk.
                    doc.Rendering.Save("DUMMY." + imageFormat.ToUpper(), outputStream);                    
                    doc.Clear();

                    tifAsPdf = outputStream.ToArray();
                }
            }
        }
        /// <summary>
        /// Renders every page at 300 dpi into its own TIFF in page order. Slot i-1 holds page i
        /// because ABCpdf numbers pages from 1.
        /// </summary>
        public static byte[][] PDFToSeperateTiffPages(byte[] pdf, int saveFormat)
        {
            byte[][] images = null;
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);
            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {
                doc.Read(pdf);
                doc.Rendering.UseEmbeddedHalftone = false;//Invalid parameter, does nothing
                doc.Rendering.SaveQuality = 100;
                doc.Rendering.DefaultHalftone = "errordiffusion";
                doc.Rendering.DotsPerInch = 300.0;

                if ((saveFormat == 0))
                {
                    doc.Rendering.SaveCompression = WebSupergoo.ABCpdf11.XRendering.Compression.CCITT4;
                    doc.Rendering.ColorSpace = WebSupergoo.ABCpdf11.XRendering.ColorSpaceType.Bitonal;
                    doc.Rendering.BitsPerChannel = 1;//Valid for png only
                }

                doc.Rendering.DrawAnnotations = true;

                doc.Rendering.SaveAppend = false;

                images = new byte[doc.PageCount][];

                for (int i = 1; i <= doc.PageCount; i++)
                {
                    doc.PageNumber = i;
                    // The Rect is taken from the crop box of each page as it is rendered.
                    doc.Rect.String = doc.CropBox.String;

                    using (System.IO.MemoryStream outputStream = new System.IO.MemoryStream())
                    {

                        doc.Rendering.Save("dummy.tif", outputStream);
                        images[i - 1] = outputStream.ToArray();
                    }
                }
                doc.Clear();
            }

            return images;
        }

        /// <summary>
        /// Gives the same output as PDFToSeperateTiffPages but renders pages in parallel. Every
        /// iteration reads the PDF into its own Doc, so no Doc is shared between threads, and each
        /// iteration writes only its own array slot.
        /// </summary>
        public static byte[][] PDFToSeperateTiffPagesParallel(byte[] pdf, int saveFormat)
        {
            byte[][] result = null;
            int count = 0;
            // The count comes from a separate read so the result array can be sized before the
            // parallel loop starts.
            count = ConvertTifToPDF.GetPdfPageCount(pdf);
            result = new byte[count][];
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);

            System.Threading.Tasks.Parallel.For(1, count + 1, i =>
            {
                using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
                {
                    doc.Read(pdf);
                    doc.Rendering.UseEmbeddedHalftone = false;//Invalid parameter, does nothing
                    doc.Rendering.SaveQuality = 100;
                    doc.Rendering.DefaultHalftone = "errordiffusion";
                    doc.Rendering.DotsPerInch = 300.0;

                    if ((saveFormat == 0))
                    {
                        doc.Rendering.SaveCompression = WebSupergoo.ABCpdf11.XRendering.Compression.CCITT4;
                        doc.Rendering.ColorSpace = WebSupergoo.ABCpdf11.XRendering.ColorSpaceType.Bitonal;
                        doc.Rendering.BitsPerChannel = 1;//Valid for png only
                    }

                    doc.Rendering.DrawAnnotations = true;
                    doc.Rendering.SaveAppend = false;
                    doc.PageNumber = i;
                    doc.Rect.String = doc.CropBox.String;

                    using (System.IO.MemoryStream outputStream = new System.IO.MemoryStream())
                    {

                        doc.Rendering.Save(i.ToString() + "_dummy.tif", outputStream);
                        result[i - 1] = outputStream.ToArray();
                    }

                    doc.Clear();
                }
            });
            return result;
        }
        /// <summary>
        /// Reads the PDF from memory and returns its page count; PDFToSeperateTiffPagesParallel
        /// uses it to size its result.
        /// </summary>
        public static int GetPdfPageCount(byte[] pdf)
        {
            int count = 0;
            WebSupergoo.ABCpdf11.XSettings.InstallRedistributionLicense(ApplicationConstants.abcLicense11);
            using (WebSupergoo.ABCpdf11.Doc doc = new WebSupergoo.ABCpdf11.Doc())
            {
                doc.Read(pdf);
                count = doc.PageCount;
                doc.Clear();
            }
            return count;

        }
    }
}
