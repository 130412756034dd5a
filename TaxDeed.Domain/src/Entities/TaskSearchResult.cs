/*
 * Carries flat task-search rows and groups them for display. GetSummaryTasks buckets rows by the
 * calendar day of TaskDate and the trimmed Description, then links each row back to its bucket
 * through Parent. Count and CompletedCount are computed on each read from the bucket's Tasks list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// One task row of the task search, with its case's figures.
    /// </summary>
    public class TaskSearchResult
    {
        public long TaskId { get; set; }
        public long? TaskTypeID { get; set; }
        public string Description { get; set; }
        public int? Sequence { get; set; }
        public DateTime? TaskDate { get; set; }
        public bool? Completed { get; set; }
        public DateTime? CompletedByDate { get; set; }
        public long? CompletedByUserId { get; set; }

        public long CaseId { get; set; }
        public string CaseNumber { get; set; }
        public string CertificateNumber { get; set; }
        public DateTime? SaleDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public string Status { get; set; }
        public decimal BaseBid { get; set; }
        public decimal OpeningBid { get; set; }
        public decimal BidCredit { get; set; }
        public decimal HighBid { get; set; }
        public decimal LedgerSurplus { get; set; }
        public decimal SurplusFundsToDisburse { get; set; }
        public decimal SurplusFees { get; set; }
        public decimal SurplusRemaining { get; set; }
        public decimal SurplusDisbursed { get; set; }
        public string Applicant { get; set; }
        public string PropertyOwners { get; set; }

        /// <summary>
        /// The summary row this task is listed under; set by TaskSearchResultSummary.GetSummaryTasks.
        /// </summary>
        public TaskSearchResultSummary Parent { get; internal set; }
    }

    /// <summary>
    /// One row of the task grid: the tasks of one description due on one date, in search order.
    /// </summary>
    public class TaskSearchResultSummary
    {
        public DateTime? TaskDate { get; set; }
        public string Description { get; set; }
        public List<TaskSearchResult> Tasks { get; set; }

        /// <summary>
        /// Reads Tasks directly, so Tasks must be set first; GetSummaryTasks always sets it.
        /// </summary>
        public int Count
        {
            get { return Tasks.Count; }
        }

        public int CompletedCount
        {
            // A null Completed counts as not completed.
            get { return Tasks.Count(t => t.Completed.GetValueOrDefault()); }
        }

        public static List<TaskSearchResultSummary> GetSummaryTasks(List<TaskSearchResult> results)
        {
            // An empty input gives an empty list.
            List<TaskSearchResultSummary> retVal = new List<TaskSearchResultSummary>();
            // The key is the date part of TaskDate and the trimmed Description, compared
            // case-sensitively. For example, rows for "Notice" at 9:00 and 15:00 on one day plus a
            // " Notice " with no date give two summaries, of 2 and 1 tasks. Null and blank
            // descriptions share a group. Groups, and the rows within them, keep the order of the
            // input.
            foreach (var group in results.GroupBy(t => new { Date = t.TaskDate.HasValue ? t.TaskDate.Value.Date : (DateTime?)null, Description = t.Description.NullSafeTrim() }))
            {
                var summary = new TaskSearchResultSummary { TaskDate = group.Key.Date, Description = group.Key.Description, Tasks = group.ToList() };
                // This reassigns Parent, so grouping the same rows again points each row at the
                // newest summary.
                summary.Tasks.ForEach(t => t.Parent = summary);
                retVal.Add(summary);
            }
            return retVal;
        }
    }
}
