using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Report access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReportService
	{
        List<Report> GetAll();
        List<Report> GetAllAndUpdateDBCopy();
        Report ModifyAndUpdateDBCopy(Report entity);
		void Modify(Report entity);
        void Delete(Report entity);
        void Add(Report entity);
        void Init(long loggedinUserId);
	}
}
