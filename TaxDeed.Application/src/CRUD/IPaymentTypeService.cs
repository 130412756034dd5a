using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Payment type access. Each write method commits through the unit of work.
	/// </summary>
	public interface IPaymentTypeService
	{
        List<PaymentType> GetAll();
        List<PaymentType> GetAllAndUpdateDBCopy();
        PaymentType ModifyAndUpdateDBCopy(PaymentType entity);
        void Delete(PaymentType entity);
        void Add(PaymentType entity);
        PaymentType ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
