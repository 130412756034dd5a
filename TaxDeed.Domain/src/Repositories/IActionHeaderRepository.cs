/*
 * Contract for ActionHeader storage offering list-all, lookup by Int64 id, add, modify and delete,
 * plus a unit of work, an Init with the logged-in user's id and the current time.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IActionHeaderRepository
    {
        List<ActionHeader> GetAll();
        void Modify(ActionHeader entity);
        void Delete(ActionHeader entity);
        void Add(ActionHeader entity);
        ActionHeader ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
