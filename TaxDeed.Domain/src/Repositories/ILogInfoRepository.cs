using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for LogInfo storage: list all, fetch by Int64 id, add, modify or delete, with a
    /// unit of work, a user-id Init and a current-time query.
    /// </summary>
    public interface ILogInfoRepository
    {
        List<LogInfo> GetAll();
        void Modify(LogInfo entity);
        void Delete(LogInfo entity);
        void Add(LogInfo entity);
        LogInfo ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
