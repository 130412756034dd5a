/*
 * Defines the stored operations for Status entities: list all, add, modify, delete, fetch by long
 * id, Init with the logged-in user id, an IUnitofWork property and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IStatusRepository
    {
        List<Status> GetAll();

        void Modify(Status entity);

        void Delete(Status entity);

        void Add(Status entity);

        Status ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
