/*
 * Defines the stored operations for Note entities: list all, add, modify, delete, fetch by long
 * id, set up with the logged-in user id, expose a unit of work, and report the current time.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface INoteRepository
    {
        List<Note> GetAll();

        void Modify(Note entity);

        void Delete(Note entity);

        void Add(Note entity);

        Note ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

        DateTime GetCurrentDateTime();
    }

}
