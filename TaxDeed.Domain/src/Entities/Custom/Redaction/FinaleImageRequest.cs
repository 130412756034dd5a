/*
 * Holds the provider settings, status, redact key and message for one image request.
 */
namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    public class FinaleImageRequest
    {
        public RedactionProviderSetting ProviderSettings { get; set; }
        public FinaleStatus Status { get; set; }
        public string RedactKey { get; set; }
        public string Message { get; set; }
    }
}
