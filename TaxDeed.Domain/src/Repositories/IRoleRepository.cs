/*
 * Defines the stored operations for Role entities: list all, add, modify, delete, fetch by long
 * id, Init with the logged-in user id, an IUnitofWork property and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRoleRepository
    {
        List<Role> GetAll();

        void Modify(Role entity);

        void Delete(Role entity);

        void Add(Role entity);

        Role ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
