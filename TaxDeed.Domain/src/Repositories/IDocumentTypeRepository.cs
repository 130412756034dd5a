using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Domain.Repositories
{
    /// <summary>
    /// Contract for DocumentType storage: list all, fetch by Int64 id, add, modify or delete, and
    /// expose a unit of work, an Init with the user's id and the current time.
    /// </summary>
    public interface IDocumentTypeRepository
    {
        List<DocumentType> GetAll();
        void Modify(DocumentType entity);
        void Delete(DocumentType entity);
        void Add(DocumentType entity);
        DocumentType ById(Int64 Id);
        IUnitofWork UnitofWork { get; }
        void Init(Int64 loggedinUserId);
        DateTime GetCurrentDateTime();
    }
}
