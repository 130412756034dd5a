/*
 * Values run from 0 to 5 in declaration order, so reordering members changes their numbers.
 */
namespace TaxDeed.Domain.Entities
{
    public enum CheckRequestTypeProgramControl
    {
        //0
        ClerkFee,
        //1
        Postage,
        //2
        Advertising,
        //3
        Sheriff,
        //4
        AuctionProceeds,
        //5
        Miscellaneous,
    }
}
