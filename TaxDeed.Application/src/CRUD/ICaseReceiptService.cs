/*
 * Declares CRUD operations for CaseReceipt entities, an Init for the logged-in user id, and fetch
 * and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseReceiptService
	{
        List<CaseReceipt> GetAll();
        List<CaseReceipt> GetAllAndUpdateDBCopy();
        CaseReceipt ModifyAndUpdateDBCopy(CaseReceipt entity);
		void Modify(CaseReceipt entity);
        void Delete(CaseReceipt entity);
        void Add(CaseReceipt entity);
        CaseReceipt ById(long Id);
        void Init(long loggedinUserId);
	}
}
