/*
 * Plain pairing of a case identifier with a string of document links.
 */
namespace TaxDeed.Domain.Entities
{
    public class CaseDocLinks
    {
        public long CaseID { get; set; }
        public string DocLinks { get; set; }
    }
}
