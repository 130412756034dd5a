using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Setting access. Each write method commits through the unit of work.
	/// </summary>
	public interface ISettingService
	{
        List<Setting> GetAll();
        List<Setting> GetAllAndUpdateDBCopy();
        Setting ModifyAndUpdateDBCopy(Setting entity);
		void Modify(Setting entity);
        void Delete(Setting entity);
        void Add(Setting entity);
        void Init(long loggedinUserId);
	}
}
