using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Report parameter access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReportParameterService
	{
        List<ReportParameter> GetAll();
        List<ReportParameter> GetAllAndUpdateDBCopy();
        ReportParameter ModifyAndUpdateDBCopy(ReportParameter entity);
		void Modify(ReportParameter entity);
        void Delete(ReportParameter entity);
        void Add(ReportParameter entity);
        ReportParameter ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
