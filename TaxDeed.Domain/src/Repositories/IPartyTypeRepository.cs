/*
 * Defines the repository contract for PartyType records: list all, add, modify, delete and fetch
 * by long id, plus Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IPartyTypeRepository
    {
        List<PartyType> GetAll();

        void Modify(PartyType entity);

        void Delete(PartyType entity);

        void Add(PartyType entity);

        PartyType ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
