/*
 * Defines the repository contract for ZipCode records: list all, add, modify, delete and fetch by
 * long id, plus Init taking the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IZipCodeRepository
    {
        List<ZipCode> GetAll();

        void Modify(ZipCode entity);

        void Delete(ZipCode entity);

        void Add(ZipCode entity);

        ZipCode ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
