using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for Endorsement storage offering list-all, lookup by Int64 id, add, modify and
    /// delete, plus a unit of work, a logged-in user Init and a current-time query.
    /// </summary>
    public interface IEndorsementRepository
    {
        List<Endorsement> GetAll();
        void Modify(Endorsement entity);
        void Delete(Endorsement entity);
        void Add(Endorsement entity);
        Endorsement ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
