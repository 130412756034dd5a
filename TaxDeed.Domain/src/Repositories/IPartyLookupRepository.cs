/*
 * Defines the repository contract for PartyLookup records: list, add, modify, delete and fetch by
 * long id, plus Init with the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IPartyLookupRepository
    {
        List<PartyLookup> GetAll();

        void Modify(PartyLookup entity);

        void Delete(PartyLookup entity);

        void Add(PartyLookup entity);

        PartyLookup ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
