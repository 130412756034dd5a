using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for Fee storage: list all, fetch by Int64 id, add, modify or delete, with a unit of
    /// work, a user-id Init and the current time.
    /// </summary>
    public interface IFeeRepository
    {
        List<Fee> GetAll();
        void Modify(Fee entity);
        void Delete(Fee entity);
        void Add(Fee entity);
        Fee ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
