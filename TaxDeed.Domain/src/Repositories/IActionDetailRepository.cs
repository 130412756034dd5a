/*
 * Contract for ActionDetail storage: list all, fetch by Int64 id, add, modify or delete, and
 * expose a unit of work, an Init taking the logged-in user's id and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IActionDetailRepository
    {
        List<ActionDetail> GetAll();
        void Modify(ActionDetail entity);
        void Delete(ActionDetail entity);
        void Add(ActionDetail entity);
        ActionDetail ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
