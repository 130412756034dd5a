/*
 * Checks that receiving a redaction fails back to a resend state when the provider's redacted file
 * cannot be matched. The test captures the document passed to ModifyAndUpdateDBCopy and inspects
 * the statuses of both the document and the redact record.
 */
using System.Collections.Generic;
using TaxDeed.Application.CRUD;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using Xunit;

namespace TaxDeed.Application.Tests
{
    public class RedactionTests
    {
        // The fake provider points at a redacted file that is not on disk, so the pages cannot be
        // matched and the document goes back for resend.
        [Fact]
        public void Missing_redacted_file_resets_the_document_for_resend()
        {
            // The document and the redact record share Id 7, the key "k" and the waiting status.
            // The document has one normal page, image sequence 1.
            var doc = new Document { Id = 9101, RedactId = 7, RedactStatus = Document.WAITINGTOBECHECKEDIFREDACTED, RedactKey = "k" };
            doc.DocumentImages.Add(new DocumentImage { ImageType = "normal", ImageSequence = 1 });
            var redact = new Redact { Id = 7, RedactKey = "k", RedactionStatus = Document.WAITINGTOBECHECKEDIFREDACTED };
            Document savedDoc = null;
            var unitOfWork = Fake<IUnitofWork>.Of();
            // The RedactionProvider setting selects the provider named "fake".
            var service = new RedactionManagementService(
                Fake<ISettingRepository>.Of((n, a) => n == "GetAll" ? new List<Setting> { new Setting { SettingKey = "RedactionProvider", SettingValue = "fake" } } : null),
                Fake<ILogInfoRepository>.Of(),
                Fake<IRedactionManagementRepository>.Of((n, a) => n == "GetDocumentToReceiveFromRedact" ? doc : null),
                Fake<IRedactRepository>.Of((n, a) => n == "ById" ? redact : n == "get_UnitofWork" ? unitOfWork : null),
                Fake<IImageManagementService>.Of(),
                Fake<IDocumentService>.Of((n, a) => { if (n == "ModifyAndUpdateDBCopy") savedDoc = (Document)a[0]; return null; }),
                Fake<IDocumentTypeRepository>.Of());

            // DoReceiveWork receives its document from GetDocumentToReceiveFromRedact and looks up
            // the redact record through ById.
            service.DoReceiveWork();

            Assert.Same(doc, savedDoc);
            Assert.Equal(Document.NORMALWILLNEEDREDACTION, doc.RedactStatus);
            // Both records are expected to return to NORMALWILLNEEDREDACTION.
            Assert.Equal(Document.NORMALWILLNEEDREDACTION, redact.RedactionStatus);
        }
    }
}
