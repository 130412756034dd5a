/*
 * Defines the repository contract for WorkStation records: list all, add, modify, delete and fetch
 * by long id, alongside Init with the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IWorkStationRepository
    {
        List<WorkStation> GetAll();

        void Modify(WorkStation entity);

        void Delete(WorkStation entity);

        void Add(WorkStation entity);

        WorkStation ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
