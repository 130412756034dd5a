/*
 * Declares CRUD operations for ClaimStatus entities, an Init for the logged-in user id, and fetch
 * and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IClaimStatusService
	{
        List<ClaimStatus> GetAll();
        List<ClaimStatus> GetAllAndUpdateDBCopy();
        ClaimStatus ModifyAndUpdateDBCopy(ClaimStatus entity);
		void Modify(ClaimStatus entity);
        void Delete(ClaimStatus entity);
        void Add(ClaimStatus entity);
        ClaimStatus ById(long Id);
        void Init(long loggedinUserId);
	}
}
