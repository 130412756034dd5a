namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Options for NSF from the Program Control, See option for how NSF charges are handled.
    /// </summary>
    public enum NSFOption
    {
        /// <summary>
        /// None = 0 means NSF is not allowed. The other two differ only in which date is used.
        /// </summary>
        None = 0,
        AllowAndUseOrigDate = 1,
        AllowAndUseTodaysDate = 2,
        NoNSF = None,
        Credit = AllowAndUseOrigDate
    }
}
