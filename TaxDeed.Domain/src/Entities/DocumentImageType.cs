namespace TaxDeed.Domain.Entities
{
	/// <summary>
	/// Specifies which image type we are talking about to be displayed on the image Viewer for films and images
	/// </summary>
	public enum DocumentImageType{
		/// <summary>
		/// Numbered 0 to 3 by position, so new members must go at the end.
		/// </summary>
		normal,
		original,
		transferform,
		originaltransferform
	};
}
