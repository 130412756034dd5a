/*
 * Defines the repository contract for Setting records: list all, add, modify, delete and fetch by
 * long id, plus Init taking the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ISettingRepository
    {
        List<Setting> GetAll();

        void Modify(Setting entity);

        void Delete(Setting entity);

        void Add(Setting entity);

        Setting ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
