/*
 * Contract for AccountingLink storage: list all, fetch one by Int64 id, add, modify or delete,
 * plus a unit of work, an Init taking the logged-in user's id and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface IAccountingLinkRepository
    {
        List<AccountingLink> GetAll();
        void Modify(AccountingLink entity);
        void Delete(AccountingLink entity);
        void Add(AccountingLink entity);
        AccountingLink ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
