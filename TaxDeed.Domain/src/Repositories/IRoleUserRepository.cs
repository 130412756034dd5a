/*
 * Defines the repository contract for RoleUser records: list all, add, modify, delete and fetch by
 * long id, plus Init taking the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRoleUserRepository
    {
        List<RoleUser> GetAll();

        void Modify(RoleUser entity);

        void Delete(RoleUser entity);

        void Add(RoleUser entity);

        RoleUser ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
