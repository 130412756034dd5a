namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Summary description for OverageShortage.
    /// </summary>
    public enum OverageShortage
    {
        //0
        CheckRefundFee,
        //1
        CheckRefundWritingFee,
        //2
		OverPaymentFee,
        //3
		CashRefundFee,
        //4
        ShortagePayment,
        //5
		CashRefundPayment,
        //6
        DayOverShortFee,
        //7
        DayOverShortPayment,
        //8
        CopyFee,
        //9
        ESCROWDEPOSITREFUNDFEE,
        //10
        Escrow,
        //11
        CheckRequest,
    }
}
