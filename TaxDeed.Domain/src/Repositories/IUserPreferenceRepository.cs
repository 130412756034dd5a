/*
 * Defines the repository contract for UserPreference records: list all, add, modify, delete and
 * fetch by long id, together with Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IUserPreferenceRepository
    {
        List<UserPreference> GetAll();

        void Modify(UserPreference entity);

        void Delete(UserPreference entity);

        void Add(UserPreference entity);

        UserPreference ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
