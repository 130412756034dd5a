/*
 * Defines the repository contract for ReceiptTypeFee records: list all, add, modify, delete and
 * fetch by long id, together with Init taking the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IReceiptTypeFeeRepository
    {
        List<ReceiptTypeFee> GetAll();

        void Modify(ReceiptTypeFee entity);

        void Delete(ReceiptTypeFee entity);

        void Add(ReceiptTypeFee entity);

        ReceiptTypeFee ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
