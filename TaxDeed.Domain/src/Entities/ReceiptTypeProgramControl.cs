using System;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Program Controls of the Receipt Type options
    /// </summary>
    public enum ReceiptTypeProgramControl
    {
        //0
        OwnerRedeemed,
        //1
        ApplicantBill,
        //2
        ApplicantReAdvertisingBill,
        //3
        BuyerAuctionDeposit,
        //4
        BuyerAuctionPayment,
        //5
        Miscellaneous,
    }
}
