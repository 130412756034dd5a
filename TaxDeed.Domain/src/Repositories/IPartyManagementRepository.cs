/*
 * After Init with a user id, one PartyLookup can be fetched by a string reference.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IPartyManagementRepository
    {
        void Init(long loggedinUserId);
        PartyLookup GetByAuctionId(string refnum);
    }
}
