/*
 * Contract for CloseOut storage offering list-all, lookup by Int64 id, add, modify and delete,
 * with a unit of work, a user-id Init and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICloseOutRepository
    {
        List<CloseOut> GetAll();
        void Modify(CloseOut entity);
        void Delete(CloseOut entity);
        void Add(CloseOut entity);
        CloseOut ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
