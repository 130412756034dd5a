using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for DocumentImage storage: list all, fetch by Int64 id, add, modify or delete, and
    /// expose a unit of work, a logged-in user Init and a current-time query.
    /// </summary>
    public interface IDocumentImageRepository
    {
        List<DocumentImage> GetAll();
        void Modify(DocumentImage entity);
        void Delete(DocumentImage entity);
        void Add(DocumentImage entity);
        DocumentImage ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
