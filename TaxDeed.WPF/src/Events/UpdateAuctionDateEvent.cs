/*
 * Defines a Prism event type whose subscribers receive SelectAuctionDateParams.
 */
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ViewModels;

namespace TaxDeed.WPF.Events
{
    public class UpdateAuctionDateEvent : CompositePresentationEvent<SelectAuctionDateParams>
    {
    }
}
