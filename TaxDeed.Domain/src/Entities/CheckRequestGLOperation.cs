namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Check Utilities transaction types.
    /// </summary>
    public enum CheckRequestGLOperation
    {
        /// <summary>
        /// None = 0 is the default for an unset field. The stored numbers must stay stable.
        /// </summary>
        None = 0,
        Disburse = 1,
        Revise = 2,
        Void = 3,
        UnVoid = 4,
        Create = Disburse, Post = Disburse,
        VoidGL = Void,
        NO_GL_ENTRIES = None,
        // The client's names for the same operations.
        NewCheckRequest = Disburse, Generic = Disburse, CheckRequest = Disburse, Approve = Disburse,
        PartialReturn = Revise, Refund = Revise,
        Unvoid = UnVoid,
        Undefined = None,
        StopPayment = 5
    }
}
