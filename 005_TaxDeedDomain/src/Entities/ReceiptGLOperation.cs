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
        Remove = 5
    }
}
