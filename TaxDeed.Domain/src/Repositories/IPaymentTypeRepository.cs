/*
 * Defines the repository contract for PaymentType records: list all, add, modify, delete and fetch
 * by long id, alongside Init with the logged-in user id, an IUnitofWork property and
 * GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface IPaymentTypeRepository
    {
        List<PaymentType> GetAll();

        void Modify(PaymentType entity);

        void Delete(PaymentType entity);

        void Add(PaymentType entity);

        PaymentType ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
