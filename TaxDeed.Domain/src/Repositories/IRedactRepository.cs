/*
 * Defines the stored operations for Redact entities: list all, add, modify, delete, fetch by long
 * id, Init with the logged-in user id, an IUnitofWork property and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRedactRepository
    {
        List<Redact> GetAll();

        void Modify(Redact entity);

        void Delete(Redact entity);

        void Add(Redact entity);

        Redact ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
