using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for LookupList storage offering list-all, lookup by Int64 id, add, modify and
    /// delete, plus a unit of work, a logged-in user Init and the current time.
    /// </summary>
    public interface ILookupListRepository
    {
        List<LookupList> GetAll();
        void Modify(LookupList entity);
        void Delete(LookupList entity);
        void Add(LookupList entity);
        LookupList ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
