/*
 * Declares CRUD operations for CheckRequestQueueApproval entities: an Init that receives the
 * logged-in user id, lookup by Id, and fetch and modify variants that also refresh each entity's
 * DB copy.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICheckRequestQueueApprovalService
	{
        List<CheckRequestQueueApproval> GetAll();
        List<CheckRequestQueueApproval> GetAllAndUpdateDBCopy();
        CheckRequestQueueApproval ModifyAndUpdateDBCopy(CheckRequestQueueApproval entity);
		void Modify(CheckRequestQueueApproval entity);
        void Delete(CheckRequestQueueApproval entity);
        void Add(CheckRequestQueueApproval entity);
        CheckRequestQueueApproval ById(long Id);
        void Init(long loggedinUserId);
	}
}
