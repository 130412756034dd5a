using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Repository for Report records; changes are persisted through the shared unit of work.
    /// </summary>
    public interface IReportRepository
    {
        List<Report> GetAll();

        void Modify(Report entity);

        void Delete(Report entity);

        void Add(Report entity);

        Report ById(long Id);

        /// <summary>
        /// Unit of work whose Save commits Add, Modify and Delete calls made here.
        /// </summary>
        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
