/*
 * Defines the repository contract for ReceiptType records: list all, add, modify, delete and fetch
 * by long id, plus Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IReceiptTypeRepository
    {
        List<ReceiptType> GetAll();

        void Modify(ReceiptType entity);

        void Delete(ReceiptType entity);

        void Add(ReceiptType entity);

        ReceiptType ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
