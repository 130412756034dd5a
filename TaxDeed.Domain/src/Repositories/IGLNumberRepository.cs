using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for GLNumber storage with list-all, lookup by Int64 id, add, modify and delete,
    /// plus a unit of work, a logged-in user Init and a current-time query.
    /// </summary>
    public interface IGLNumberRepository
    {
        List<GLNumber> GetAll();
        void Modify(GLNumber entity);
        void Delete(GLNumber entity);
        void Add(GLNumber entity);
        GLNumber ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
