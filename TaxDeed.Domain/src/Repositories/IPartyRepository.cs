/*
 * Defines the stored operations for Party entities: list all, add, modify, delete, fetch by long
 * id, Init with the logged-in user id, an IUnitofWork property and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IPartyRepository
    {
        List<Party> GetAll();

        void Modify(Party entity);

        void Delete(Party entity);

        void Add(Party entity);

        Party ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
