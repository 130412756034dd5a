/*
 * Defines the repository contract for Sheriff records: list all, add, modify, delete and fetch by
 * long id, plus Init taking the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ISheriffRepository
    {
        List<Sheriff> GetAll();

        void Modify(Sheriff entity);

        void Delete(Sheriff entity);

        void Add(Sheriff entity);

        Sheriff ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
