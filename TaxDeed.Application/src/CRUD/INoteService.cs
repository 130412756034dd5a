namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Note access.
	/// </summary>
	public interface INoteService
	{
        void Init(long loggedinUserId);
	}
}
