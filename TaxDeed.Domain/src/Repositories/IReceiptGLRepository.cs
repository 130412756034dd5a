/*
 * Defines the repository contract for ReceiptGL records: list all, add, modify, delete and fetch
 * by long id, plus Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IReceiptGLRepository
    {
        List<ReceiptGL> GetAll();

        void Modify(ReceiptGL entity);

        void Delete(ReceiptGL entity);

        void Add(ReceiptGL entity);

        ReceiptGL ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
