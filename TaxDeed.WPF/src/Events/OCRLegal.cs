/*
 * Defines a Prism event type whose subscribers receive a string payload.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class OCRLegal : CompositePresentationEvent<string>
    {
    }
}
