/*
 * Checks the multi-page TIFF helpers by joining and splitting pages and by reading back a
 * generated message page.
 */
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using Xunit;

namespace TaxDeed.Infrastructure.CrossCutting.Tests
{
    public class TiffTests
    {
        [Fact]
        public void ThreePagesJoinedThenSplitComeBackInOrder()
        {
            // Mixes TIFF and PNG inputs with widths 400, 410 and 420, so the widths after the
            // split show the page order.
            var pages = new List<byte[]> { Pages.Tiff("ONE", 400, 500), Pages.Png("TWO", 410, 500), Pages.Tiff("THREE", 420, 500) };

            byte[] joined = Tiff.FromSinglePagesToMultiPage(pages, 0);
            List<byte[]> split = joined.ToSinglePages();

            Assert.Equal(new[] { 400, 410, 420 }, split.Select(p => Pages.SizeOf(p).Width));
        }

        [Fact]
        public void AMessagePageIsOneReadableTiffPage()
        {
            byte[] page = Tiff.CreateCustomMsgTiff("Error Creating Page", false);

            Assert.Single(page.ToSinglePages());
            Assert.Equal(1700, Pages.SizeOf(page).Width);
        }
    }
}
