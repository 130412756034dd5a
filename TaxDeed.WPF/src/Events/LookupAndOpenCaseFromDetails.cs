/*
 * Defines a Prism event type whose subscribers receive a long value.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class LookupAndOpenCaseFromDetails : CompositePresentationEvent<long>
    {
    }
}
