namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Summary description for CreditCardType.
    /// </summary>
    public enum CreditCardType
    {
        /// <summary>
        /// The values are explicit and out of order. Keep each number as it is when adding or
        /// moving members.
        /// </summary>
        VISA = 4,
        MASTERCARD = 5,
        DISCOVER = 6,
        AMEX = 3
    }
}
