/*
 * Passes an AuctionDate into the change dialog; ChangeMade reports back whether the new dates were
 * saved.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class ChangeAuctionDateViewModelParams
    {
        public AuctionDate AuctionDate { get; set; }
        public bool ChangeMade { get; set; }
    }
}
