namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Result of a submission. RedactKey is what later status and image requests pass back to the
    /// service.
    /// </summary>
    public class SubmitResponse
    {
        /// <summary>
        /// Check HasError before using RedactKey.
        /// </summary>
        public bool HasError { get; set; }
        public string ErrorDescription { get; set; }
        public string RedactKey { get; set; }

        /// <summary>
        /// Gets or sets the execution time.
        /// </summary>
        /// <value>The execution time.</value>
        public long ExecutionTime { get; set; }

    }
}
