/*
 * Declares CRUD operations for CaseCheckRequestFee entities: an Init that receives the logged-in
 * user id, and fetch and modify variants that also refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseCheckRequestFeeService
	{
        List<CaseCheckRequestFee> GetAll();
        List<CaseCheckRequestFee> GetAllAndUpdateDBCopy();
        CaseCheckRequestFee ModifyAndUpdateDBCopy(CaseCheckRequestFee entity);
		void Modify(CaseCheckRequestFee entity);
        void Delete(CaseCheckRequestFee entity);
        void Add(CaseCheckRequestFee entity);
        CaseCheckRequestFee ById(long Id);
        void Init(long loggedinUserId);
	}
}
