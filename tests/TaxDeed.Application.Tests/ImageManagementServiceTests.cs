/*
 * Checks that ImageManagementService.GetDocumentPages returns a document's page images sorted by
 * ImageSequence. The test also checks that a gap left by a removed page does not change that
 * order.
 */
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using Xunit;

namespace TaxDeed.Application.Tests
{
    public class ImageManagementServiceTests
    {
        // Page 2 was removed, so the sequences run 1, 3; the pages still come out in that order.
        [Fact]
        public void Document_pages_follow_the_sequence_order_when_a_sequence_is_missing()
        {
            var doc = new Document();
            doc.DocumentImages.Add(new DocumentImage { ImageType = "normal", ImageSequence = 3, ImageBytes = new byte[] { 3 } });
            doc.DocumentImages.Add(new DocumentImage { ImageType = "normal", ImageSequence = 1, ImageBytes = new byte[] { 1 } });
            // All nine dependencies are null, so the test passes only while GetDocumentPages works
            // from the document alone and touches none of them.
            var service = new ImageManagementService(null, null, null, null, null, null, null, null, null);

            var pages = service.GetDocumentPages(doc, ImageType.Normal);

            Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 3 } }, pages);
        }
    }
}
