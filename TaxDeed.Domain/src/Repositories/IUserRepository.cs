/*
 * Defines the stored operations for User entities: list all, add, modify, delete, fetch by long
 * id, Init with the logged-in user id, an IUnitofWork property and a current-time query.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;


namespace TaxDeed.Domain.Repositories
{
    public interface IUserRepository
    {
        List<User> GetAll();

        void Modify(User entity);

        void Delete(User entity);

        void Add(User entity);

        User ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
