using System.Collections.Generic;

namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Result of fetching a redacted image. Result can be true while HasRedactions is false.
    /// </summary>
    public class RedactedImageResponse
    {
        public string Filename { get; set; }
        /// <summary>
        /// Whether the call to get the redacted image succeeded.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Was anything redacted?
        /// </summary>
        public bool HasRedactions { get; set; }
        /// <summary>
        /// Set to true when redaction complete and no output image is produced.
        /// </summary>
        public bool ProcessCompleteNoWorkToDo { get; set; }
        /// <summary>
        /// FinaleJSON Enable Error information returned or empty string.
        /// </summary>
        public string ErrorInfo { get; set; }

        /// <summary>
        /// Gets or sets the execution time.
        /// </summary>
        /// <value>The execution time.</value>
        public long ExecutionTime { get; set; }
        /// <summary>
        /// Gets or sets the redaction data.
        /// </summary>
        /// <value>The redaction data.</value>
        public Dictionary<int, AnnotationStamps> RedactionData { get; set; }
    }
}
