/*
 * Declares CRUD operations for CheckRequest entities, an Init for the logged-in user id, and fetch
 * and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICheckRequestService
	{
        List<CheckRequest> GetAll();
        List<CheckRequest> GetAllAndUpdateDBCopy();
        CheckRequest ModifyAndUpdateDBCopy(CheckRequest entity);
		void Modify(CheckRequest entity);
        void Delete(CheckRequest entity);
        void Add(CheckRequest entity);
        CheckRequest ById(long Id);
        void Init(long loggedinUserId);
	}
}
