/*
 * Defines the repository contract for SequenceNumber records: list all, add, modify, delete and
 * fetch by long id, together with Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ISequenceNumberRepository
    {
        List<SequenceNumber> GetAll();

        void Modify(SequenceNumber entity);

        void Delete(SequenceNumber entity);

        void Add(SequenceNumber entity);

        SequenceNumber ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
