using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Log info access. Each write method commits through the unit of work.
	/// </summary>
	public interface ILogInfoService
	{
        List<LogInfo> GetAll();
        List<LogInfo> GetAllAndUpdateDBCopy();
        LogInfo ModifyAndUpdateDBCopy(LogInfo entity);
		void Modify(LogInfo entity);
        void Delete(LogInfo entity);
        void Add(LogInfo entity);
        LogInfo ById(long Id);
        void Init(long loggedinUserId);
	}
}
