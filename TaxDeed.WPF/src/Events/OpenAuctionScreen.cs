/*
 * Defines a Prism event type whose subscribers receive an AuctionDate entity.
 */
using Microsoft.Practices.Prism.Events;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.Events
{
    public class OpenAuctionScreen : CompositePresentationEvent<AuctionDate>
    {
    }
}
