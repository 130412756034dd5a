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
        void Delete(RoleUser entity);
        void Add(RoleUser entity);
        void Init(long loggedinUserId);
	}
}
