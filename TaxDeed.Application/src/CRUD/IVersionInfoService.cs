namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Version info access.
	/// </summary>
	public interface IVersionInfoService
	{
        void Init(long loggedinUserId);
	}
}
