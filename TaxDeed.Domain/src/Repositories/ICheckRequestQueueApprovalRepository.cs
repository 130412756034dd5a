/*
 * Contract for CheckRequestQueueApproval storage covering list-all, lookup by Int64 id, add,
 * modify and delete, and exposing a unit of work, an Init with the logged-in user's id and a
 * current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICheckRequestQueueApprovalRepository
    {
        List<CheckRequestQueueApproval> GetAll();
        void Modify(CheckRequestQueueApproval entity);
        void Delete(CheckRequestQueueApproval entity);
        void Add(CheckRequestQueueApproval entity);
        CheckRequestQueueApproval ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
