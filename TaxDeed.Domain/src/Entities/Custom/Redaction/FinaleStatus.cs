namespace TaxDeed.Domain.Entities.Custom.Redaction
{
    /// <summary>
    /// Outcome of a final redaction decision.
    /// </summary>
    public enum FinaleStatus
    {
        Accept,
        Reject,
        // Sent to the redaction vendor by name.
        Success,
        RedactionFailedIntegrity
    }
}
