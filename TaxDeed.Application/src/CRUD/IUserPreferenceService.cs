namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// User preference access.
	/// </summary>
	public interface IUserPreferenceService
	{
        void Init(long loggedinUserId);
	}
}
