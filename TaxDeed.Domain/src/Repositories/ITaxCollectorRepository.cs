/*
 * Defines the repository contract for TaxCollector records: list all, add, modify, delete and
 * fetch by long id, alongside Init with the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ITaxCollectorRepository
    {
        List<TaxCollector> GetAll();

        void Modify(TaxCollector entity);

        void Delete(TaxCollector entity);

        void Add(TaxCollector entity);

        TaxCollector ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
