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
        void Delete(RoleRight entity);
        void Add(RoleRight entity);
        void Init(long loggedinUserId);
	}
}
