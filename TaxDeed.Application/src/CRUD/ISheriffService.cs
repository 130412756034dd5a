using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Sheriff access. Each write method commits through the unit of work.
	/// </summary>
	public interface ISheriffService
	{
        List<Sheriff> GetAll();
        List<Sheriff> GetAllAndUpdateDBCopy();
        Sheriff ModifyAndUpdateDBCopy(Sheriff entity);
        void Delete(Sheriff entity);
        void Add(Sheriff entity);
        Sheriff ById(long Id);
        void Init(long loggedinUserId);
	}
}
