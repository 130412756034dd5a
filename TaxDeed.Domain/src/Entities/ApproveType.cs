namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// The values are fixed numbers, so they must not be renumbered once they are stored. All = 0
    /// is a filter choice, not a real status.
    /// </summary>
    public enum ApproveType
    {
        All = 0,
        Pending = 1,
        Approved = 2,
        Denied = 3,
        Voided = 4,
        Void = Voided,
        /// <summary>
        /// Neither approved nor denied, not voided.
        /// </summary>
        Active = Pending,
    }
}
