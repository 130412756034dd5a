/*
 * Contract for CaseAuctionDate storage covering list-all, lookup by Int64 id, add, modify and
 * delete, and exposing a unit of work, an Init taking the logged-in user's id and the current
 * time.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    public interface ICaseAuctionDateRepository
    {
        List<CaseAuctionDate> GetAll();
        void Modify(CaseAuctionDate entity);
        void Delete(CaseAuctionDate entity);
        void Add(CaseAuctionDate entity);
        CaseAuctionDate ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
