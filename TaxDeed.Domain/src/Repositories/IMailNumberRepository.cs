using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for MailNumber storage: list all, fetch by Int64 id, add, modify or delete, and
    /// expose a unit of work, a user-id Init and a current-time query.
    /// </summary>
    public interface IMailNumberRepository
    {
        List<MailNumber> GetAll();
        void Modify(MailNumber entity);
        void Delete(MailNumber entity);
        void Add(MailNumber entity);
        MailNumber ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
