using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Work station access. Each write method commits through the unit of work.
	/// </summary>
	public interface IWorkStationService
	{
        List<WorkStation> GetAll();
        List<WorkStation> GetAllAndUpdateDBCopy();
        WorkStation ModifyAndUpdateDBCopy(WorkStation entity);
		void Modify(WorkStation entity);
        void Delete(WorkStation entity);
        void Add(WorkStation entity);
        WorkStation ById(long Id);
        void Init(long loggedinUserId);
	}
}
