/*
 * Declares CRUD operations for ApprovalLevel entities: an Init that takes the logged-in user id,
 * plus fetch and modify variants that update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IApprovalLevelService
	{
        List<ApprovalLevel> GetAll();
        List<ApprovalLevel> GetAllAndUpdateDBCopy();
        ApprovalLevel ModifyAndUpdateDBCopy(ApprovalLevel entity);
		void Modify(ApprovalLevel entity);
        void Delete(ApprovalLevel entity);
        void Add(ApprovalLevel entity);
        ApprovalLevel ById(long Id);
        void Init(long loggedinUserId);
	}
}
