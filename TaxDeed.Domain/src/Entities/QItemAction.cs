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
        /// <summary>
        /// The actions below leave the queue item as it is (see CheckRequest.PerformActiveQueueAction).
        /// </summary>
        NextLevel = 3,
        Add = 4,
        Update = 5,
        Validate = 6,
        Mark = 7,
        MoveOut = 8,
        MoveInAndOut = 9,
    }
}
