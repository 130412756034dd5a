/*
 * Declares CRUD operations for CaseCheckRequest entities: an Init that receives the logged-in user
 * id, and fetch and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseCheckRequestService
	{
        List<CaseCheckRequest> GetAll();
        List<CaseCheckRequest> GetAllAndUpdateDBCopy();
        CaseCheckRequest ModifyAndUpdateDBCopy(CaseCheckRequest entity);
		void Modify(CaseCheckRequest entity);
        void Delete(CaseCheckRequest entity);
        void Add(CaseCheckRequest entity);
        CaseCheckRequest ById(long Id);
        void Init(long loggedinUserId);
	}
}
