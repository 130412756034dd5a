/*
 * Surplus is an alias of AuctionWin, so both equal 1 and compare equal.
 */
namespace TaxDeed.Domain.Entities
{
    public enum PurchaseType
    {
        NotPurchased = 0,
        AuctionWin = 1,
        StruckToApplicant = 2,
        LOLA = 3,
        Surplus = AuctionWin
    }
}
