using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Log info access. Each write method commits through the unit of work.
	/// </summary>
	public interface ILogInfoService
	{
        void Add(LogInfo entity);
        void Init(long loggedinUserId);
	}
}
