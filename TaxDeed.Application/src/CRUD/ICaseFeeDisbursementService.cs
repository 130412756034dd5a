/*
 * Declares CRUD operations for CaseFeeDisbursement entities: an Init that receives the logged-in
 * user id, and fetch and modify variants that also refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseFeeDisbursementService
	{
        List<CaseFeeDisbursement> GetAll();
        List<CaseFeeDisbursement> GetAllAndUpdateDBCopy();
        CaseFeeDisbursement ModifyAndUpdateDBCopy(CaseFeeDisbursement entity);
		void Modify(CaseFeeDisbursement entity);
        void Delete(CaseFeeDisbursement entity);
        void Add(CaseFeeDisbursement entity);
        CaseFeeDisbursement ById(long Id);
        void Init(long loggedinUserId);
	}
}
