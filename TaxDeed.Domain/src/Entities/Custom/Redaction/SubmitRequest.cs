using System;

namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Submits one document for redaction. CaseID and DocumentID are strings here, although case
    /// ids are long elsewhere in the domain.
    /// </summary>
    public class SubmitRequest
    {
        /// <summary>
        /// Gets or sets the Redaction provider setting.
        /// </summary>
        /// <value>The provider settings.</value>
        public RedactionProviderSetting ProviderSettings { get; set; }
        /// <summary>
        /// Gets or sets the document shared.
        /// </summary>
        /// <value>The document share.</value>
        public string DocumentShare { get; set; }
        /// <summary>
        /// Gets or sets the document path.
        /// </summary>
        /// <value>The document path.</value>
        public string DocumentPath { get; set; }
        /// <summary>
        /// Gets or sets the document code.
        /// </summary>
        /// <value>The document code.</value>
        public string DocumentCode { get; set; }

        /// <summary>
        /// Gets or sets the document code and description.
        /// </summary>
        /// <value>The document code and description.</value>
        public string DocumentCodeAndDescription { get; set; }
        /// <summary>
        /// Gets or sets the document description.
        /// </summary>
        /// <value>The document description.</value>
        public string DocumentDescription { get; set; }
        /// <summary>
        /// Gets or sets the case ID.
        /// </summary>
        /// <value>The case ID.</value>
        public string CaseID { get; set; }
        /// <summary>
        /// Gets or sets the case number.
        /// </summary>
        /// <value>The case number.</value>
        public string CaseNumber { get; set; }

        /// <summary>
        /// Gets or sets the document ID.
        /// </summary>
        /// <value>The document ID.</value>
        public string DocumentID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has been indexed.
        /// </summary>
        /// <value><c>true</c> if this instance has been indexed; otherwise, <c>false</c>.</value>
        public bool HasBeenIndexed { get; set; }

        /// <summary>
        /// Gets or sets the image submission path.
        /// </summary>
        /// <value>The image share path.</value>
        public string ImageSubmissionPath { get; set; }

        /// <summary>
        /// Gets or sets the document date.
        /// </summary>
        /// <value>The document date.</value>
        public DateTime DocumentDate { get; set; }
    }
}
