/*
 * Contract for CaseCheckRequest storage offering list-all, lookup by Int64 id, add, modify and
 * delete, plus a unit of work, an Init taking the logged-in user's id and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICaseCheckRequestRepository
    {
        List<CaseCheckRequest> GetAll();
        void Modify(CaseCheckRequest entity);
        void Delete(CaseCheckRequest entity);
        void Add(CaseCheckRequest entity);
        CaseCheckRequest ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
