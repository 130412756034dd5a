/*
 * Defines a Prism event type whose subscribers receive one boolean value.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class Closing : CompositePresentationEvent<bool>
    {
    }
}
