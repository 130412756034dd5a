/*
 * A display row summarizing a recent case, including a formatted surplus.
 */
using System;

using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Entities.Custom
{
    public class RecentCaseDetail
    {
        public Int64 CaseId { get; set; }
        public string Applicant { get; set; }
        public string CaseNumber { get; set; }
        public string CertificateNumber { get; set; }
        public string ParcelID { get; set; }
        public DateTime? SaleDate { get; set; }
        public string Status { get; set; }
        public decimal BaseBid { get; set; }
        public decimal HighBid { get; set; }
        public decimal Surplus { get; set; }
        public string PropertyOwners { get; set; }
        /// <summary>
        /// The value is derived from Surplus on each read using the current culture's currency
        /// format. For example, 1234.5 shows as $1,234.50 under en-US. Assigned values are
        /// discarded.
        /// </summary>
        public string LedgerBalanceFormatted
        {
            get
            {
                return Surplus.ToString("c");
            }
            set { }
        }
    }
}
