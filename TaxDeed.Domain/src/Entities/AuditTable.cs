/*
 * Plain data holders for audit output: an AuditTable names a table and carries a sequence of
 * AuditItem rows, each recording a field with its from and to values.
 */
using System.Collections.Generic;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// These classes are not model, just POCO
    /// </summary>
    public class AuditTable
    {
        public string TableName { get; set; }
        public IEnumerable<AuditItem> Items { get; set; }
    }
    public class AuditItem
    {
        public long Id { get; set; }
        public string AuditDisplay { get; set; }
        public string Field { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}
