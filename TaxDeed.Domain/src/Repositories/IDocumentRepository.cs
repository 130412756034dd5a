using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for Document storage with list-all, lookup by Int64 id, add, modify and delete,
    /// plus a unit of work, a user-id Init and a current-time query.
    /// </summary>
    public interface IDocumentRepository
    {
        List<Document> GetAll();
        void Modify(Document entity);
        void Delete(Document entity);
        void Add(Document entity);
        Document ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
