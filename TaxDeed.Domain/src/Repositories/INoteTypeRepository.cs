/*
 * Defines the repository contract for NoteType records: list all, add, modify, delete and fetch by
 * long id, plus an Init taking the logged-in user id, an IUnitofWork property and a current-time
 * query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface INoteTypeRepository
    {
        List<NoteType> GetAll();

        void Modify(NoteType entity);

        void Delete(NoteType entity);

        void Add(NoteType entity);

        NoteType ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
