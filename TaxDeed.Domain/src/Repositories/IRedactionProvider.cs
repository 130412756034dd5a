/*
 * Redaction service calls. Submit, GetStatus and GetRedactedImage each pair a request type with
 * its own response type, and FinaleImage returns a long.
 */
using TaxDeed.Domain.Entities.Custom.Redaction;

namespace TaxDeed.Domain.Repositories
{
    public interface IRedactionProvider
    {
        SubmitResponse Submit(SubmitRequest request);
        StatusResponse GetStatus(StatusRequest request);
        RedactedImageResponse GetRedactedImage(RedactedImageRequest request);
        long FinaleImage(FinaleImageRequest request);
    }
}
