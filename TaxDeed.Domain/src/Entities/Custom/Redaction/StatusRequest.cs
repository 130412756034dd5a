namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Asks for the status of a redaction submitted earlier, found by RedactKey. DocId is a string
    /// here, while RedactedImageRequest uses a long DocID.
    /// </summary>
    public class StatusRequest
    {
        /// <summary>
        /// Gets or sets the Redaction provider settings.
        /// </summary>
        /// <value>The provider settings.</value>
        public RedactionProviderSetting ProviderSettings { get; set; }
        /// <summary>
        /// Gets or sets the redact key.
        /// </summary>
        /// <value>The redact key.</value>
        public string RedactKey { get; set; }
        /// <summary>
        /// Gets or sets the fileshare.
        /// </summary>
        /// <value>The fileshare.</value>
        public string Fileshare { get; set; }
        /// <summary>
        /// Gets or sets the fileprocess.
        /// </summary>
        /// <value>The fileprocess.</value>
        public string Fileprocess { get; set; }
        /// <summary>
        /// Gets or sets the doc id.
        /// </summary>
        /// <value>The doc id.</value>
        public string DocId { get; set; }

    }
}
