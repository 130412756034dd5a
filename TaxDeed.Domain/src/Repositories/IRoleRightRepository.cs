/*
 * Defines the repository contract for RoleRight records: list all, add, modify, delete and fetch
 * by long id, plus Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IRoleRightRepository
    {
        List<RoleRight> GetAll();

        void Modify(RoleRight entity);

        void Delete(RoleRight entity);

        void Add(RoleRight entity);

        RoleRight ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
