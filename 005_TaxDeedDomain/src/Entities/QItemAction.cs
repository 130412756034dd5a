using System;

namespace TaxDeed.Domain.Entities
{
    public enum QItemAction
    {
        /// <summary>
        /// None = 0 is the default, meaning no action.
        /// </summary>
        None = 0,
        Void = 1,
        UnVoid = 2,
    }
}
