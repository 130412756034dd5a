using System;
using System.Linq;

namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Outcome of a status check. The boolean flags tell the caller which follow-up steps to run.
    /// They are independent, so more than one can be true at once.
    /// </summary>
    public class StatusResponse
    {
        // What the status is.
        public bool DoesHaveRedactions { get; set; }
        public bool UpdateRedactionStatusToInProcess { get; set; }
        public bool UpdateIndexData { get; set; }
        public bool NeedToSaveRedactedImage { get; set; }
        public bool NeedToProcessIndex { get; set; }

        /// <summary>
        /// FinaleJSON Concatenated Status information returned from FinaleJSON loads.
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// FinaleJSON Error information returned or empty string.
        /// </summary>
        public string ErrorInfo { get; set; }
        /// <summary>
        /// If Redaction process confirmed complete with no work to do.  (No redactions to the file.)
        /// </summary>
        public bool ProcessCompleteNoWorkToDo { get; set; }
        /// <summary>
        /// InProcess and HasRedactionWorkToDo are set separately from ProcessCompleteNoWorkToDo.
        /// Callers should not assume they are mutually exclusive.
        /// </summary>
        public bool InProcess { get; set; }

        /// <summary>
        /// Gets or sets the execution time.
        /// </summary>
        /// <value>The execution time.</value>
        public long ExecutionTime { get; set; }

        public bool HasRedactionWorkToDo { get; set; }
        /// <summary>
        /// FinaleJSON Returned Index Data XML to update the index record.
        /// </summary>
        public string IndexXml { get; set; }
        /// <summary>
        /// Index Object
        /// </summary>
        public object IndexObject { get; set; }
    }
}
