/*
 * Contract for CheckRequestTypeFee storage: list all, fetch one by Int64 id, add, modify or
 * delete, and expose a unit of work, an Init taking the logged-in user's id and a current-time
 * query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICheckRequestTypeFeeRepository
    {
        List<CheckRequestTypeFee> GetAll();
        void Modify(CheckRequestTypeFee entity);
        void Delete(CheckRequestTypeFee entity);
        void Add(CheckRequestTypeFee entity);
        CheckRequestTypeFee ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
