/*
 * Contract for CaseFeeDisbursement storage: list all, fetch one by Int64 id, add, modify or
 * delete, and expose a unit of work, an Init with the logged-in user's id and a current-time
 * query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICaseFeeDisbursementRepository
    {
        List<CaseFeeDisbursement> GetAll();
        void Modify(CaseFeeDisbursement entity);
        void Delete(CaseFeeDisbursement entity);
        void Add(CaseFeeDisbursement entity);
        CaseFeeDisbursement ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
