using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt type fee access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptTypeFeeService
	{
        List<ReceiptTypeFee> GetAll();
        List<ReceiptTypeFee> GetAllAndUpdateDBCopy();
        ReceiptTypeFee ModifyAndUpdateDBCopy(ReceiptTypeFee entity);
		void Modify(ReceiptTypeFee entity);
        void Delete(ReceiptTypeFee entity);
        void Add(ReceiptTypeFee entity);
        ReceiptTypeFee ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
