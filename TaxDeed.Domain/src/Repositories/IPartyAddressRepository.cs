/*
 * Defines the repository contract for PartyAddress records: list, add, modify, delete and fetch by
 * long id, plus Init with the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IPartyAddressRepository
    {
        List<PartyAddress> GetAll();

        void Modify(PartyAddress entity);

        void Delete(PartyAddress entity);

        void Add(PartyAddress entity);

        PartyAddress ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
