using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
    /// <summary>
    /// Contract for choosing the auction date that applies to a case.
    /// </summary>
    public interface IAuctionDateManagementService
    {
        void Init(long loggedinUserId);
        AuctionDate GetAuctionDate(Case caseItem);
    }
}
