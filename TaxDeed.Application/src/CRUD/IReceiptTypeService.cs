using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt type access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptTypeService
	{
        List<ReceiptType> GetAll();
        List<ReceiptType> GetAllAndUpdateDBCopy();
        ReceiptType ModifyAndUpdateDBCopy(ReceiptType entity);
        void Delete(ReceiptType entity);
        void Add(ReceiptType entity);
        ReceiptType ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
