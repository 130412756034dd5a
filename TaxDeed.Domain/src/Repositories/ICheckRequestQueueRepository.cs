/*
 * Contract for CheckRequestQueue storage: list all, fetch one by Int64 id, add, modify or delete,
 * and expose a unit of work, an Init with the logged-in user's id and the current time.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICheckRequestQueueRepository
    {
        List<CheckRequestQueue> GetAll();
        void Modify(CheckRequestQueue entity);
        void Delete(CheckRequestQueue entity);
        void Add(CheckRequestQueue entity);
        CheckRequestQueue ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
