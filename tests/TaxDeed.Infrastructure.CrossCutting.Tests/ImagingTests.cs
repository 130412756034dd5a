/*
 * Tests the imaging utilities on generated pages, checking sizes and pixels rather than comparing
 * whole files. Stamping is checked as a round trip: a stamp adds a band or keeps the page size,
 * and removing it restores the expected size. Other tests cover which side the band goes on and
 * how vertical label pictures are turned. They also check that stamp text counts as a picture only
 * when it is base64, that colour becomes 1-bit black and white, and that OCR reads printed text.
 * Paths behind the imaging and PDF licences are expected to throw.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using TaxDeed.Infrastructure.CrossCutting.Annotate;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OCR;
using TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Printing;
using Xunit;

namespace TaxDeed.Infrastructure.CrossCutting.Tests
{
    public class ImagingTests
    {
        /// <summary>
        /// Reads the arguments two at a time as key and value. An odd count throws at pairs[i + 1],
        /// and a repeated key throws from SortedList.Add.
        /// </summary>
        private static SortedList<string, string> Settings(params string[] pairs)
        {
            var settings = new SortedList<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) settings.Add(pairs[i], pairs[i + 1]);
            return settings;
        }

        [Fact]
        public void AStampAddsABandAboveThePageAndRemovingItGivesThePageBack()
        {
            byte[] page = Pages.WithResolution(Pages.Tiff("RECORDED"), 300);
            var settings = Settings("Stamp_Text", "FILED 2026-12-13||BOOK 12 PAGE 34", "Stamp_PreserveOriginalImageDimensions", "false");
            var stamper = new AnnotateStamp();

            byte[] stamped = stamper.Stamp(page, settings);
            // The stamped page is tagged with 300 dpi again before removal, matching the
            // resolution the original page was given.
            byte[] removed = stamper.RemoveStamp(Pages.WithResolution(stamped, 300), settings);

            // The band is added above the 850 x 1100 page, so only the height can show it; removal
            // must then give back exactly the original size.
            Assert.True(Pages.SizeOf(stamped).Height > 1100);
            Assert.Equal(new Size(850, 1100), Pages.SizeOf(removed));
        }

        [Fact]
        public void AStampKeepsThePageSizeWhenTheSettingSaysSo()
        {
            byte[] stamped = new AnnotateStamp().Stamp(Pages.WithResolution(Pages.Tiff("RECORDED"), 300), Settings("Text", "FILED", "PreserveOriginalImageDimensions", "true"));

            Assert.Equal(new Size(850, 1100), Pages.SizeOf(stamped));
        }

        [Fact]
        public void RemovingAStampKeepsTheWholePageWhenTheSettingSaysSo()
        {
            // A letter page at 200 dpi is redrawn at 300 dpi: 8.5 x 11 inches is 2550 x 3300 pixels.
            byte[] page = Pages.WithResolution(Pages.Tiff("RECORDED", 1700, 2200), 200);
            var settings = Settings("Text", "FILED", "AddWhiteSpace", "true", "PreserveOriginalImageDimensions", "true");

            byte[] removed = new AnnotateStamp().RemoveStamp(page, settings);

            Assert.Equal(new Size(2550, 3300), Pages.SizeOf(removed));
        }

        [Theory]
        [InlineData("TOP", true)]
        [InlineData("BOTTOM", false)]
        public void TheStampGoesOnTheSideTheSettingNames(string side, bool inkOnTop)
        {
            // A blank 850 x 1100 page, so any dark pixel found can only come from the stamp.
            byte[] stamped = new AtalaStamp().Stamp(Pages.Tiff("", 850, 1100), Settings("Text", "FILED", "AddWhiteSpace", "true", "PageSideToApplyAnnotation", side));

            using (var bmp = new Bitmap(new MemoryStream(stamped)))
            {
                // With AddWhiteSpace the page grows by exactly one band of GetFontSize() pixels.
                Assert.Equal(1100 + AtalaStamp.GetFontSize(), bmp.Height);
                // Looks for a dark pixel (red below 128) in rows top to bottom - 1 of the leftmost
                // 300 columns.
                bool InkIn(int top, int bottom) => Enumerable.Range(top, bottom - top).Any(y => Enumerable.Range(0, 300).Any(x => bmp.GetPixel(x, y).R < 128));
                Assert.Equal(inkOnTop, InkIn(0, 60));
                // Row 1154 must exist, so this holds only while GetFontSize() is at least 55. With
                // TOP those rows are blank page; with BOTTOM they are the band.
                Assert.Equal(!inkOnTop, InkIn(1100, 1155));
            }
        }

        [Fact]
        public void AtalaStampRemovesTheBandItAdded()
        {
            var settings = Settings("Text", "FILED||BOOK 1", "AddWhiteSpace", "true");
            var stamper = new AtalaStamp();

            byte[] removed = stamper.RemoveStamp(stamper.Stamp(Pages.Tiff("DEED"), settings), settings);

            Assert.Equal(new Size(850, 1100), Pages.SizeOf(removed));
        }

        [Theory]
        [InlineData(TextDirection.TOP_TO_BOTTOM, 0)]
        [InlineData(TextDirection.BOTTOM_TO_TOP, 2)]
        public void AVerticalLabelPictureTurnsTheWayItsTextReads(TextDirection direction, int startY)
        {
            // A one-row picture whose first (leftmost) pixel is black.
            using (var picture = new Bitmap(3, 1))
            using (var item = new PrintItem(new byte[0], "printer"))
            {
                picture.SetPixel(0, 0, Color.Black);

                // A 3 x 1 picture turned upright becomes 1 x 3. Its black leftmost pixel should
                // end at row 0 when the text reads top to bottom and at row 2 when it reads bottom
                // to top.
                picture.RotateFlip(item.GetRotateFlip(direction));

                Assert.Equal(Color.Black.ToArgb(), picture.GetPixel(0, startY).ToArgb());
            }
        }

        [Theory]
        [InlineData("RklMRUQ=", true)]
        [InlineData("FILED 12", false)]
        [InlineData("abc", false)]
        public void StampTextIsAPictureOnlyWhenItIsBase64(string text, bool isPicture)
        {
            // Per these cases, a value with a space or with a length not a multiple of four is
            // expected to count as text.
            Assert.Equal(isPicture, AnnotateStamp.IsBase64(text));
        }

        [Fact]
        public void TextToTiffStampingStaysBehindTheImagingLicence()
        {
            // The constructor sets the code's deployment licence; the imaging library refuses it here.
            var stamper = new TextToTiff();

            // The refusal comes from the imaging licence, so the exception is the library's own
            // type and no stamped page is produced.
            Assert.Throws<ImageGear.Core.ImGearException>(() => stamper.Stamp(Pages.Tiff("DEED"), Settings("Text", "FILED||BOOK 1")));
        }

        [Fact]
        public void BitonalConversionGivesOneBitBlackAndWhite()
        {
            using (var color = new Bitmap(20, 10))
            {
                color.SetResolution(200, 200);
                // The left 10 x 10 square is dark blue and the right half stays light yellow.
                using (var g = Graphics.FromImage(color)) { g.Clear(Color.LightYellow); g.FillRectangle(Brushes.DarkBlue, 0, 0, 10, 10); }

                using (var bitonal = BitonalConverter.ConvertToBitonal(color))
                {
                    Assert.Equal(PixelFormat.Format1bppIndexed, bitonal.PixelFormat);
                    // The dark blue pixel at (5, 5) must come out black and the light yellow pixel
                    // at (15, 5) white.
                    Assert.Equal(Color.Black.ToArgb(), bitonal.GetPixel(5, 5).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bitonal.GetPixel(15, 5).ToArgb());
                }
            }
        }

        [Fact]
        public void PdfConversionsStayBehindThePdfLibrariesLicences()
        {
            byte[][] pages = { Pages.Tiff("ONE"), Pages.Tiff("TWO") };

            // Both conversions are expected to fail on the licence before any page is converted.
            Assert.Throws<System.InvalidOperationException>(() => ConvertTifToPDF.ConvertUsingABCPDF(pages, "COPY"));
            Assert.Throws<System.InvalidOperationException>(() => PDFConverter.GetTifFromPDF(new byte[] { 37, 80, 68, 70 }));
        }

        [Fact]
        public void OcrReadsPrintedText()
        {
            IOCRText ocr = new TessAdaptorOCR();

            string text = ocr.GetOCRText(Pages.Tiff("PARCEL 12-345"));

            // Contains, not Equal, so that line breaks or spaces the engine adds around the words
            // do not fail the test.
            Assert.Contains("PARCEL 12-345", text);
        }
    }
}
