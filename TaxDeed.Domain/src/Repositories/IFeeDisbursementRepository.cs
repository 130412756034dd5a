using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for FeeDisbursement storage: list all, fetch one by Int64 id, add, modify or
    /// delete, and expose a unit of work, an Init with the logged-in user's id and a current-time
    /// query.
    /// </summary>
    public interface IFeeDisbursementRepository
    {
        List<FeeDisbursement> GetAll();
        void Modify(FeeDisbursement entity);
        void Delete(FeeDisbursement entity);
        void Add(FeeDisbursement entity);
        FeeDisbursement ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
