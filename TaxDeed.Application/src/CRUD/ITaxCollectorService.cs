namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Tax collector access.
	/// </summary>
	public interface ITaxCollectorService
	{
        void Init(long loggedinUserId);
	}
}
