using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt GL access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptGLService
	{
        List<ReceiptGL> GetAll();
        List<ReceiptGL> GetAllAndUpdateDBCopy();
        ReceiptGL ModifyAndUpdateDBCopy(ReceiptGL entity);
		void Modify(ReceiptGL entity);
        void Delete(ReceiptGL entity);
        void Add(ReceiptGL entity);
        ReceiptGL ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
