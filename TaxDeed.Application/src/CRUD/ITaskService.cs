namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Task access.
	/// </summary>
	public interface ITaskService
	{
        void Init(long loggedinUserId);
	}
}
