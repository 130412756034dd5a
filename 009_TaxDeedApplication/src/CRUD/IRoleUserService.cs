using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Role user access. Each write method commits through the unit of work.
	/// </summary>
	public interface IRoleUserService
	{
        List<RoleUser> GetAll();
        List<RoleUser> GetAllAndUpdateDBCopy();
        RoleUser ModifyAndUpdateDBCopy(RoleUser entity);
		void Modify(RoleUser entity);
        void Delete(RoleUser entity);
        void Add(RoleUser entity);
        RoleUser ById(long Id);
        void Init(long loggedinUserId);
	}
}
