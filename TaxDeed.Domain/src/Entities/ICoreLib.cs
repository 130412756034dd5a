namespace TaxDeed.Domain.Entities
{
    /// <summary>
	/// Summary description for ICoreLib.
	/// </summary>
	public interface ICoreLib
	{
		/// <summary>
		/// The property name strings passed to the methods below must match exactly, including
		/// case.
		/// </summary>
		long Id { get; set; }

		/// <summary>
		/// Returns an object's property based on its name.
		/// </summary>
		/// <param name="name">Case sensitive string of property.  Must be named exactly the same as property name.</param>
		/// <returns></returns>
		string GetPropByName(string name);
		/// <summary>
		/// Sets an object's property based on its name.
		/// </summary>
		/// <param name="name">Case sensitive string of property.  Must be named exactly the same as property name.</param>
		/// <param name="value">Value to update to.</param>
		void SetPropByName(string name, object value);
	}
}
