/*
 * Declares CRUD operations for CaseReceiptFee entities: an Init for the logged-in user id, plus
 * fetch and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseReceiptFeeService
	{
        List<CaseReceiptFee> GetAll();
        List<CaseReceiptFee> GetAllAndUpdateDBCopy();
        CaseReceiptFee ModifyAndUpdateDBCopy(CaseReceiptFee entity);
		void Modify(CaseReceiptFee entity);
        void Delete(CaseReceiptFee entity);
        void Add(CaseReceiptFee entity);
        CaseReceiptFee ById(long Id);
        void Init(long loggedinUserId);
	}
}
