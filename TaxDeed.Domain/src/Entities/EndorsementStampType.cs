using System;

namespace TaxDeed.Domain.Entities
{
    public enum EndorsementStampType
    {
        FirstPage = 0,
        MiddlePage = 1,
        LastPage = 2,
        Label = 3,
        Check = 4,
        Confidential = 5,
        Expunged = 6,
        Sealed = 7,
        Void = 8,
        /// <summary>
        /// NotRedacted and Null below both equal 11, so they compare equal and a parsed or printed
        /// 11 may show as either name.
        /// </summary>
        Deleted= 9,
        HideFromWeb = 10,
        NotRedacted = 11,
        /// <summary>
        /// Used for tasks when we don't want a stamp
        /// </summary>
        Null = 11,
        // Used when Lable is used for the Transfer Form
        TransferFormLabel = 12,
        First = FirstPage, Middle = MiddlePage, Last = LastPage, TransferForm = TransferFormLabel,
        // Matched by name against Endorsement.Code.
        Info = 13, StampOnly = 14, QCStamp = 15, Page1 = 16, Page2 = 17, Page3 = 18, Page4 = 19,
        PaymentType = 20, ReceiptPayment = PaymentType,
    }
}
