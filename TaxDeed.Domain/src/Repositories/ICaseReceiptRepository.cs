/*
 * Contract for CaseReceipt storage: list all, fetch by Int64 id, add, modify or delete, and expose
 * a unit of work, an Init taking the user's id and the current time.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICaseReceiptRepository
    {
        List<CaseReceipt> GetAll();
        void Modify(CaseReceipt entity);
        void Delete(CaseReceipt entity);
        void Add(CaseReceipt entity);
        CaseReceipt ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
