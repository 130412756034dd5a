using System;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt payment access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptPaymentService
	{
        ReceiptPayment ModifyAndUpdateDBCopy(ReceiptPayment entity);
        void Init(Int64 loggedinUserId);
	}
}
