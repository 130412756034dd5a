/*
 * Names where an online auction comes from: Unknown (0, the default), UNC (1) or FTP (2).
 */
namespace TaxDeed.Domain.Entities.Custom.OnlineAuction
{
    public enum OnlineAuctionSource
    {
        Unknown,
        UNC,
        FTP
    }
}
