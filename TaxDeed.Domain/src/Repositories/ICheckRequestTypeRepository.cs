/*
 * Contract for CheckRequestType storage with list-all, lookup by Int64 id, add, modify and delete,
 * plus a unit of work, an Init with the logged-in user's id and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICheckRequestTypeRepository
    {
        List<CheckRequestType> GetAll();
        void Modify(CheckRequestType entity);
        void Delete(CheckRequestType entity);
        void Add(CheckRequestType entity);
        CheckRequestType ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
