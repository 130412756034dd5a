using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Version info access. Each write method commits through the unit of work.
	/// </summary>
	public interface IVersionInfoService
	{
        List<VersionInfo> GetAll();
        List<VersionInfo> GetAllAndUpdateDBCopy();
        VersionInfo ModifyAndUpdateDBCopy(VersionInfo entity);
		void Modify(VersionInfo entity);
        void Delete(VersionInfo entity);
        void Add(VersionInfo entity);
        VersionInfo ById(long Id);
        void Init(long loggedinUserId);
	}
}
