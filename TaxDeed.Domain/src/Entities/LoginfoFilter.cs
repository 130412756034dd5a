/*
 * Carries case, document, receipt and check request keys as non-nullable longs that default to
 * zero.
 */
namespace TaxDeed.Domain.Entities
{
    public class LoginfoFilter
    {
        public long CaseId { get; set; }
        public long DocumentId { get; set; }
        public long ReceiptId { get; set; }
        public long CheckRequestId { get; set; }
    }
}
