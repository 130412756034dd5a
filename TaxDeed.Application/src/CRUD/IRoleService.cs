using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Role access. Each write method commits through the unit of work.
	/// </summary>
	public interface IRoleService
	{
        List<Role> GetAll();
        List<Role> GetAllAndUpdateDBCopy();
        Role ModifyAndUpdateDBCopy(Role entity);
        void Delete(Role entity);
        void Add(Role entity);
        void Init(long loggedinUserId);
	}
}
