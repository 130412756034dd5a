/*
 * Defines the repository contract for Receipt records: list all, add, modify, delete and fetch by
 * long id, plus Init taking the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IReceiptRepository
    {
        List<Receipt> GetAll();

        void Modify(Receipt entity);

        void Delete(Receipt entity);

        void Add(Receipt entity);

        Receipt ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
