using System;

namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Connection and credential settings for the redaction service. One instance is shared by the
    /// submit, status and image requests.
    /// </summary>
    public class RedactionProviderSetting
    {

        /// <summary>
        /// Gets or sets the service endpoint.
        /// </summary>
        /// <value>The endpoint.</value>
        public string Endpoint { get; set; }
        public string SubscriberId { get; set; }

        public string UserId { get; set; }
        public string Password { get; set; }  //Password for redaction service
        public string MetadataUserId { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// UseValidation and StartDate are carried here for callers to apply.
        /// </summary>
        public bool UseValidation { get; set; }
        public DateTime StartDate { get; set; }

        /// <summary>
        /// SendDelay is a raw int and its unit is set by the code that uses it.
        /// </summary>
        public int SendDelay { get; set; }
    }
}
