using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Right access. Each write method commits through the unit of work.
	/// </summary>
	public interface IRightService
	{
        List<Right> GetAll();
        List<Right> GetAllAndUpdateDBCopy();
        Right ModifyAndUpdateDBCopy(Right entity);
        void Delete(Right entity);
        void Add(Right entity);
        void Init(long loggedinUserId);
	}
}
