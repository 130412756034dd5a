/*
 * Defines the repository contract for ReceiptPayment records: list all, add, modify, delete and
 * fetch by long id, together with Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IReceiptPaymentRepository
    {
        List<ReceiptPayment> GetAll();

        void Modify(ReceiptPayment entity);

        void Delete(ReceiptPayment entity);

        void Add(ReceiptPayment entity);

        ReceiptPayment ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
