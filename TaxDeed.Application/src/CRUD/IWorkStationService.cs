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
		void Modify(WorkStation entity);
        void Init(long loggedinUserId);
	}
}
