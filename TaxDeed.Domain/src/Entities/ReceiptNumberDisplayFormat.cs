namespace TaxDeed.Domain.Entities
{
	/// <summary>
	/// Specifies what to display in the Receipt Number Column based on the Program Control "ReceiptNumberDisplayFormat"
	/// </summary>
	public enum ReceiptNumberDisplayFormat
	{
		/// <summary>
		/// The numbers must match the program control value stored for ReceiptNumberDisplayFormat.
		/// </summary>
		JustReceiptNumber = 0,
		ReceiptNumberDotPostedCount = 1,
		ReceiptNumberAlpha = 2
	};
}
