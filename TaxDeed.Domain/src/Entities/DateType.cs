/*
 * Explicit values from 0 to 7 order the buckets from no date to later.
 */
namespace TaxDeed.Domain.Entities
{
    public enum DateType
    {
        NoDate = 0,
        Today = 1,
        Tomorrow = 2,
        ThisWeek = 3,
        NextWeek = 4,
        ThisMonth = 5,
        NextMonth = 6,
        Later = 7,
    }
}
