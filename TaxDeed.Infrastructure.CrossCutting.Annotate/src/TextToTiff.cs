/*
 * Adds a text stamp to the top of a scanned page using the ImageGear imaging library. Stamp loads
 * the image bytes, splits the stamp text into lines, and builds a taller blank page with one
 * 55-pixel band per line. It copies the original image below those bands, draws each line as a
 * text mark, burns the marks into the pixels and saves the result as TIFF or PDF bytes.
 * GetBiggerTif records the source bit depth in the static originalBitDepth field, and BurnInPage
 * reads it, so GetBiggerTif must run first on the same page. The constructor sets up the ImageGear
 * license and formats before any of this runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace TaxDeed.Infrastructure.CrossCutting.Annotate
{
    public class TextToTiff : TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation.IStampText
    {
        public delegate void InitializeDelegate();

        public TextToTiff()
        {
            // The boolean result of InitImageGear is discarded here, so a failed initialization
            // only shows up as console output.
            InitImageGear();
        }
        

        public delegate ImageGear.Formats.IImGearFormat InsertDelegate();

        

        public static void AddFormat(InsertDelegate dlgt, string formatName)
        {
            
            // The delegate builds the format, and only a non-null result is registered.
            // Registering adds it to ImageGear's global filter list, which affects every later
            // load and save in the process.
            ImageGear.Formats.IImGearFormat newFormat = dlgt();
            if (newFormat != null)
            {
                ImageGear.Formats.ImGearFileFormats.Filters.Add(newFormat);
            }
            
        }

        public static void UseDevelopmentLicense()
        {
            ImageGear.Evaluation.ImGearEvaluationManager.Initialize();
            // An 8-byte IntPtr means a 64-bit process, and each bitness gets its own solution
            // name.
            if (IntPtr.Size == 8)
            {
                ImageGear.Core.ImGearLicense.SetSolutionName("AccuSoft 5-41-19"); 
            }
            else
            {
                ImageGear.Core.ImGearLicense.SetSolutionName("AccuSoft 5-40-19");   
            }
        }

        public static void UseDeploymentLicense()
        {
            ImageGear.Core.ImGearLicense.SetSolutionName("YOUR_SOLUTION_NAME");
            ImageGear.Core.ImGearLicense.SetSolutionKey(0x00000000, 0x00000000, 0x00000000, 0x00000000);
        }

        public static void InitImGear()
        {
            // Unlike InitImageGear, this always uses the deployment license and also initializes
            // the advanced formats.
            UseDeploymentLicense();
            ImageGear.Formats.ImGearCommonFormats.Initialize();
            ImageGear.Formats.ImGearAdvancedFormats.Initialize();
        }

        public static bool InitImageGear()
        {
            //Initialize ImageGear
            try
            {
                // With a debugger attached, it picks the same per-bitness solution names as
                // UseDevelopmentLicense but skips the evaluation manager setup. Otherwise it uses
                // the deployment license. Only the common formats are initialized on this path.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    if (IntPtr.Size == 8)
                        ImageGear.Core.ImGearLicense.SetSolutionName("AccuSoft 5-41-19");
                    else
                        ImageGear.Core.ImGearLicense.SetSolutionName("AccuSoft 5-40-19");
                }
                else
                    UseDeploymentLicense();
                ImageGear.Formats.ImGearCommonFormats.Initialize();
            }
            catch (ImageGear.Core.ImGearException e)
            {
                Console.WriteLine("Error Initializing ImageGear:");
                Console.WriteLine(e.Message);
                // Only ImGearException is caught and reported as false. Any other exception
                // propagates to the caller.
                return false;
            }
            return true;
        }

        public static ImageGear.Core.ImGearPage Process(ImageGear.Core.ImGearPage inTiff, string stamp = "")
        {
            ImageGear.Core.ImGearPage outTiff = null;
            outTiff = inTiff;
            ImageGear.ART.ImGearARTPage artPage = GetNewArtPage();
            
            
            // An empty stamp falls back to DefaultStampText, which splits into two lines and adds
            // 110 pixels of height.
            List<string> lines = GetStampLines(stamp);
            int lineCount = lines.Count;
            ImageGear.Core.ImGearPage newPage = GetBiggerTif(outTiff, lineCount);
            MergeImage(outTiff, newPage, lineCount);
            AddAnnotation(artPage, outTiff, stamp);
            BurnInPage(ref newPage, artPage);
            // The result is written to disk only when no input page was supplied. Otherwise the
            // stamped page is just returned.
            if(inTiff == null)
                SaveImage(newPage);
            return newPage;
        }

        public static ImageGear.Core.ImGearPage GetImage(byte[] image)
        {
            ImageGear.Core.ImGearDocument doc = null;
            using (var s = new MemoryStream(image))
            {
                // Only the first page of the loaded document is returned, so any other pages in a
                // multi-page input are dropped.
                doc = ImageGear.Formats.ImGearFileFormats.LoadDocument(s, 0, -1);
                return doc.Pages[0];
            }
            
        }

        public static ImageGear.ART.ImGearARTPage GetNewArtPage()
        {
            return new ImageGear.ART.ImGearARTPage();
        }

        /// <summary>
        /// Returns the font size used for each stamp line.
        /// </summary>
        /// <returns>The font size</returns>
        public static int GetFontSize()
        {
            return 55;
        }

        public static ImageGear.Core.ImGearRasterPage GetBiggerTif(ImageGear.Core.ImGearPage tif, int lineCount)
        {
            int fontSize = GetFontSize();
            // With the default two-line stamp, the band height is 55 × 2 = 110, so a
            // 2000-pixel-high page becomes 2110 pixels high at the same width.
            int height = fontSize * lineCount;
            ImageGear.Core.ImGearRasterPage newpage = new ImageGear.Core.ImGearRasterPage(tif.DIB.Width, tif.DIB.Height + height,
                new ImageGear.Core.ImGearColorSpace(tif.DIB.ColorSpace.Value),
                (int[])tif.DIB.ChannelDepths.Clone(),   // Pass array by value
                true);                          // Allocate memory for image data


            // Copy the palette and image resolution
            newpage.DIB.Palette = tif.DIB.Palette;
            newpage.DIB.ImageResolution = tif.DIB.ImageResolution;
            // Recorded here so that BurnInPage can detect a bit-depth change caused by burning in
            // the marks.
            originalBitDepth = tif.DIB.BitDepth;
            return newpage;
        }
        public static int originalBitDepth;
        public static void MergeImage(ImageGear.Core.ImGearPage tif, ImageGear.Core.ImGearPage newpage, int lineCount)
        {
            // The source is pasted at x 0 and y lineCount × 55, leaving the top bands free for the
            // stamp text drawn by AddAnnotation.
            ImageGear.Processing.ImGearRasterProcessing.Merge((ImageGear.Core.ImGearRasterPage)newpage, (ImageGear.Core.ImGearRasterPage)tif, 0, lineCount * GetFontSize(), ImageGear.Processing.ImGearMergeModes.Copy);            
        }

        private const string DefaultStampText = "CFN: 421 RECORDED IN THE RECORDS OF Jane Sample, Clerk of the Circuit Court Example County||BK: 2563  PG: 2731, 2/22/2013 10:51 AM";

        public static void AddAnnotation(ImageGear.ART.ImGearARTPage art, ImageGear.Core.ImGearPage tif, string text)
        {
            // A null, empty or blank text falls back to this built-in stamp; GetStampLines applies
            // the same fallback, so callers size the page for it.
            if ((text ?? "").Trim() == "")
            {
                text = DefaultStampText;
            }
            List<string> lines = GetStampLines(text);
            // Mark is placed, set up mark color to mark object
            ImageGear.ART.ImGearARTText imartxt;
            ImageGear.Core.ImGearRectangle rect;
            ImageGear.Core.ImGearRGBQuad color = new ImageGear.Core.ImGearRGBQuad(0, 0, 0);
            int x0 = 5;
            int y0 = 5;
            int lineNumber = 0;
            int fontSize = GetFontSize();
            foreach (string line in lines)
            {
                rect = new ImageGear.Core.ImGearRectangle(x0, fontSize * lineNumber + y0, tif.DIB.Width + x0, fontSize * (lineNumber + 1) + y0);
                imartxt = new ImageGear.ART.ImGearARTText(rect, line, color);
                imartxt.FontName = "Times New Roman";
                // The font size is 10 even though each row is 55 pixels high. GetFontSize controls
                // only the row spacing, not the glyph size.
                imartxt.FontSize = 10;
                imartxt.FontStyleART = ImageGear.ART.ImGearARTFontStyles.Bold;
                art.AddMark(imartxt, ImageGear.ART.ImGearARTCoordinatesType.Page);
                lineNumber++;
            }
            
        }

        private static List<string> GetStampLines(string text)
        {
            if ((text ?? "").Trim() == "")
            {
                text = DefaultStampText;
            }
            // Splitting on the characters of "||" makes each '|' a separator, and
            // RemoveEmptyEntries drops the empty piece between the two bars. So "A||B" and "A|B"
            // both give ["A", "B"].
            var lines = (text ?? "").Split("||".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            List<string> linesList = lines.ToList();
            // Drops pieces that contain only whitespace, so "A|| ||B" still gives two lines and no
            // blank band.
            linesList.RemoveAll(line => (line ?? "").Trim() == "");
            return linesList;
        }

        public static void BurnInPage(ref ImageGear.Core.ImGearPage newPage, ImageGear.ART.ImGearARTPage art)
        {
            // BurnIn returns a new page, which is why newPage is passed by ref and reassigned for
            // the caller.
            newPage = ImageGear.ART.ImGearART.BurnIn(newPage, art, ImageGear.ART.ImGearARTBurnInOptions.Apply, null);
            // If burning in changed the bit depth, the page is reduced to 1-bit bitonal with
            // halftoning. The target is bitonal whatever the original depth was.
            if (!originalBitDepth.Equals(newPage.DIB.BitDepth))
            {
                ImageGear.Processing.ImGearReductionOptions reductionOptions = new ImageGear.Processing.ImGearReductionOptions();
                reductionOptions.Bitonal.Mode = ImageGear.Processing.ImGearBitonalReductionModes.Halftoning;
 
                ImageGear.Processing.ImGearRasterProcessing.Reduce((ImageGear.Core.ImGearRasterPage)newPage, new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.Bitonal),
                                              new int[] { 1 },
                                              ImageGear.Processing.ImGearReductionMethods.Bitonal,
                                              reductionOptions);            
            }
        }

        public static void SaveImage(ImageGear.Core.ImGearPage newPage)
        {
            string filename = @"C:\Users\user.example\Documents\Data Items\TIFF\test_new.tif";
             
            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
            {
                // The page is saved as a multi-page TIFF with Group 4 compression, inserted after
                // page 0.
                ImageGear.Formats.ImGearFileFormats.SavePage(newPage, fs, 0,
                  ImageGear.Formats.ImGearSavingModes.InsertPageAfter,
                  ImageGear.Formats.ImGearSavingFormats.TiffMMG4);                       
            }
        }
        #region IStampText Members

        public string GetStampText(SortedList<string, string> annotationSettings)
        {
            if (annotationSettings != null)
            {
                foreach (var setting in annotationSettings)
                {
                    // The key is taken after its first underscore, so "Stamp_Text" gives "Text". A
                    // key with no underscore gives IndexOf of -1 and a Substring from 0, so plain
                    // "Text" also matches. The first match in the list's sorted key order wins.
                    string key = setting.Key.Substring((setting.Key.IndexOf("_") + 1));
                    if (key == "Text")
                    {
                        return setting.Value;
                    }
                }
            }
            // Null makes GetStampLines and AddAnnotation use the default text.
            return null;
        }

        public static ImageGear.Formats.ImGearSavingFormats SaveFormatToImGearSaveFormat(int saveFormat)
        {
            // 0 maps to Group 4 TIFF and every other value maps to Group 4 PDF.
            if (saveFormat == 0)
            {
                return ImageGear.Formats.ImGearSavingFormats.TiffMMG4;
            }
            return ImageGear.Formats.ImGearSavingFormats.PdfMMG4;
        }

        public byte[] Stamp(byte[] image, SortedList<string, string> settings)
        {
            byte[] stampedImage = null;
            
            var saveFormatValue = settings.FirstOrDefault(x => { return x.Key == "SaveFormat"; });
            ImageGear.Formats.ImGearSavingFormats saveFormat = ImageGear.Formats.ImGearSavingFormats.TiffMMG4;
            // A missing key yields the default pair with a null key, so TIFF stays the default. A
            // value that fails to parse leaves saveFormatInt at 0, which also gives TIFF.
            if (!saveFormatValue.Equals(default(KeyValuePair<string, string>)))
            {
                int saveFormatInt = 0;
                int.TryParse(saveFormatValue.Value, out saveFormatInt);
                saveFormat = SaveFormatToImGearSaveFormat(saveFormatInt);
            }
            
            string stamp = GetStampText(settings);
            
            List<string> lines = GetStampLines(stamp);
            int lineCount = lines.Count;
            ImageGear.Core.ImGearPage outTiff = GetImage(image);
            ImageGear.ART.ImGearARTPage artPage = GetNewArtPage();
            ImageGear.Core.ImGearPage newPage = GetBiggerTif(outTiff, lineCount);
            MergeImage(outTiff, newPage, lineCount);
            // The original page is passed here and supplies the width of the text rectangles. The
            // merged page has the same width.
            AddAnnotation(artPage, outTiff, stamp);
            BurnInPage(ref newPage, artPage);
            using(MemoryStream ms = new MemoryStream())
            {
                ImageGear.Formats.ImGearFileFormats.SavePage(newPage, ms, 0,
                  ImageGear.Formats.ImGearSavingModes.InsertPageAfter,
                  saveFormat);
                stampedImage = ms.ToArray();
            }
            return stampedImage;
        }

        public byte[] RemoveStamp(byte[] image, SortedList<string, string> settings)
        {
            // Returns the input bytes unchanged.
            return image;
        }

        public byte[] ModifyTags(byte[] image, SortedList<string, string> settings, TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation.GeorgiaTiffTags tags)
        {
            // Returns the input bytes unchanged, and the tags are not applied.
            return image;
        }
        #endregion
    }
}
