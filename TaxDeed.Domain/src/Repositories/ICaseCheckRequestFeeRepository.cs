/*
 * Contract for CaseCheckRequestFee storage: list all, fetch one by Int64 id, add, modify or
 * delete, and expose a unit of work, an Init with the logged-in user's id and a current-time
 * query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICaseCheckRequestFeeRepository
    {
        List<CaseCheckRequestFee> GetAll();
        void Modify(CaseCheckRequestFee entity);
        void Delete(CaseCheckRequestFee entity);
        void Add(CaseCheckRequestFee entity);
        CaseCheckRequestFee ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
