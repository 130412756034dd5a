/*
 * Carries the criteria for a case search: free-text party and identifier fields, numeric IDs for
 * auction, status, task, note, claim and sheriff, a date range, a few flags and a settings
 * retriever. Apart from a default result cap it holds no logic.
 */
using System;

namespace TaxDeed.Domain.Entities
{
    public class SearchFilter
    {
        public SearchFilter()
        {
            // The result cap defaults to 1000; every other member starts at its type's default.
            MaxRecords = 1000;
        }
        public SearchTypeEnum SearchType { get; set; }
        public string Applicant { get; set; }
        public string Owner { get; set; }
        public string AnyParty { get; set; }
        public string CaseNumber { get; set; }
        public string CertificateNumber { get; set; }
        public string TaxCollectorNumber { get; set; }
        public string ParcelID { get; set; }
        public string PropertyAddress { get; set; }

        public long MaxRecords { get; set; }


        public long AuctionID { get; set; }

        public long StatusID { get; set; }

        public long TaskTypeID { get; set; }

        public long NoteTypeID { get; set; }

        public long ClaimStatusID { get; set; }
        public long SheriffID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool FormatCaseNumberForSearch { get; set; }

        public bool WebSearch { get; set; }
        public SearchCompletedType CompletedType { get; set; }

        public Setting.Retriever Settings { get; set; }
    }
}
