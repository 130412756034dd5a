using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Repository for ReportParameter records; changes are persisted through the shared unit of
    /// work.
    /// </summary>
    public interface IReportParameterRepository
    {
        List<ReportParameter> GetAll();

        void Modify(ReportParameter entity);

        void Delete(ReportParameter entity);

        void Add(ReportParameter entity);

        ReportParameter ById(long Id);

        /// <summary>
        /// Unit of work whose Save commits Add, Modify and Delete calls made here.
        /// </summary>
        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
