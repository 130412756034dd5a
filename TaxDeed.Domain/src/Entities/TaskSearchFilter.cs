using System;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Criteria of the task search. A TaskTypeID of -8675309 means every task type, a StatusID of 0
    /// every status, and a MinValue date no bound.
    /// </summary>
    public class TaskSearchFilter
    {
        public long TaskTypeID { get; set; }
        public long StatusID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public SearchCompletedType CompletedType { get; set; }
        public Setting.Retriever Settings { get; set; }
    }
}
