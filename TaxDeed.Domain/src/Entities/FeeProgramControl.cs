namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Collection of Fee's for court Abstract Recording
    /// </summary>
    public enum FeeProgramControl
    {
        /// <summary>
        /// Explicit values 0 to 8. Keep them fixed, because the numbers may be stored.
        /// </summary>
        DOCSTAMPSDEED = 0,
        RECORDING = 1,
        INDEX = 2,
        CHECKREFUNDWRITINGFEE = 3,
        OVERPAYMENTFEE = 4,
        CASHREFUNDFEE = 5,
        CHECKREFUNDFEE = 6,
        ESCROWDEPOSITREFUNDFEE = 7,
        ESCROWREFUNDFEE = 8
    }
}
