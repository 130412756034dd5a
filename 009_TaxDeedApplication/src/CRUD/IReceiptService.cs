using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptService
	{
        List<Receipt> GetAll();
        List<Receipt> GetAllAndUpdateDBCopy();
        Receipt ModifyAndUpdateDBCopy(Receipt entity);
		void Modify(Receipt entity);
        void Delete(Receipt entity);
        void Add(Receipt entity);
        Receipt ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
