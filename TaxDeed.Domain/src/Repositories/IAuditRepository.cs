/*
 * Contract for Audit storage: list all, fetch by Int64 id, add, modify or delete, with a unit of
 * work, a user-id Init and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IAuditRepository
    {
        List<Audit> GetAll();
        void Modify(Audit entity);
        void Delete(Audit entity);
        void Add(Audit entity);
        Audit ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
