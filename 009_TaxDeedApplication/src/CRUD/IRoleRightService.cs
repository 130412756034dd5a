using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Role right access. Each write method commits through the unit of work.
	/// </summary>
	public interface IRoleRightService
	{
        List<RoleRight> GetAll();
        List<RoleRight> GetAllAndUpdateDBCopy();
        RoleRight ModifyAndUpdateDBCopy(RoleRight entity);
		void Modify(RoleRight entity);
        void Delete(RoleRight entity);
        void Add(RoleRight entity);
        RoleRight ById(long Id);
        void Init(long loggedinUserId);
	}
}
