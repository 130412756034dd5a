using System;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Summary description for ReceiptGLOperation.
    /// </summary>
    public enum ReceiptGLOperation
    {
        /// <summary>
        /// Same numbers as CheckRequestGLOperation. Keep the two enums in step if either one
        /// changes.
        /// </summary>
        None = 0,
        Disburse = 1,
        Revise = 2,
        Void = 3,
        UnVoid = 4,
        New = Disburse, Insert = Disburse,
        NO_GL_ENTRIES = None,
        /// <summary>
        /// The receipt is taken off; no closeout is looked up for it.
        /// </summary>
        Remove = 5,
        // The client's names for the same operations.
        Post = Disburse, PostReceipt = Disburse, Posting = Disburse, Deposit = Disburse, Receipt = Disburse,
        JustUpdateGL = Revise, RevisePayment = Revise, PartialReturn = Revise,
        VoidPayment = Void, VoidReceipt = Void, UnVoidPayment = UnVoid, UnVoidReceipt = UnVoid,
        NoGL = None,
        PostFuture = 6
    }
}
