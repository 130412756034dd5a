/*
 * Defines the stored operations for Right entities: list all, add, modify, delete, fetch by long
 * id, Init with the logged-in user id, an IUnitofWork property and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRightRepository
    {
        List<Right> GetAll();

        void Modify(Right entity);

        void Delete(Right entity);

        void Add(Right entity);

        Right ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
