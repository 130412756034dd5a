namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Identifies one document to fetch after redaction. RedactKey ties it to an earlier
    /// submission, and ProviderSettings supplies the connection details.
    /// </summary>
    public class RedactedImageRequest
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
        /// Gets or sets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename { get; set; }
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
        /// Gets or sets the doc ID.
        /// </summary>
        /// <value>The doc ID.</value>
        public long DocID { get; set; }
    }
}
