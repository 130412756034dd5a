using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Status access. Each write method commits through the unit of work.
	/// </summary>
	public interface IStatusService
	{
        List<Status> GetAll();
        List<Status> GetAllAndUpdateDBCopy();
        Status ModifyAndUpdateDBCopy(Status entity);
        void Delete(Status entity);
        void Add(Status entity);
        void Init(long loggedinUserId);
	}
}
