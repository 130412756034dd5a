/*
 * Contract for ClaimStatus storage: list all, fetch by Int64 id, add, modify or delete, and expose
 * a unit of work, a logged-in user Init and the current time.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IClaimStatusRepository
    {
        List<ClaimStatus> GetAll();
        void Modify(ClaimStatus entity);
        void Delete(ClaimStatus entity);
        void Add(ClaimStatus entity);
        ClaimStatus ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
