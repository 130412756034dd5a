/*
 * Contract for Claim storage: list all, fetch by Int64 id, add, modify or delete, with a unit of
 * work, a user-id Init and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IClaimRepository
    {
        List<Claim> GetAll();
        void Modify(Claim entity);
        void Delete(Claim entity);
        void Add(Claim entity);
        Claim ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
