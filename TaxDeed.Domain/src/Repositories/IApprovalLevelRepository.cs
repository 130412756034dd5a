/*
 * Contract for ApprovalLevel storage: list all, fetch by Int64 id, add, modify or delete, and
 * expose a unit of work, a user-id Init and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IApprovalLevelRepository
    {
        List<ApprovalLevel> GetAll();
        void Modify(ApprovalLevel entity);
        void Delete(ApprovalLevel entity);
        void Add(ApprovalLevel entity);
        ApprovalLevel ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
