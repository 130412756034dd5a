/*
 * Contract for CaseReceiptFee storage with list-all, lookup by Int64 id, add, modify and delete,
 * plus a unit of work, a logged-in user Init and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICaseReceiptFeeRepository
    {
        List<CaseReceiptFee> GetAll();
        void Modify(CaseReceiptFee entity);
        void Delete(CaseReceiptFee entity);
        void Add(CaseReceiptFee entity);
        CaseReceiptFee ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
