/*
 * Prism aggregator event whose payload is a single string.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class OpenSearchForTaxCertificate : CompositePresentationEvent<string>
    {
    }
}
