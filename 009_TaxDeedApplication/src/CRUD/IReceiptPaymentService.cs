using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt payment access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptPaymentService
	{
        List<ReceiptPayment> GetAll();
        List<ReceiptPayment> GetAllAndUpdateDBCopy();
        ReceiptPayment ModifyAndUpdateDBCopy(ReceiptPayment entity);
		void Modify(ReceiptPayment entity);
        void Delete(ReceiptPayment entity);
        void Add(ReceiptPayment entity);
        ReceiptPayment ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
