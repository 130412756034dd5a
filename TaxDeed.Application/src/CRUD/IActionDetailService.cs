/*
 * Declares CRUD operations for ActionDetail entities, an Init that takes the logged-in user id,
 * and variants that refresh the DB copy.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IActionDetailService
	{
        List<ActionDetail> GetAll();
        List<ActionDetail> GetAllAndUpdateDBCopy();
        ActionDetail ModifyAndUpdateDBCopy(ActionDetail entity);
		void Modify(ActionDetail entity);
        void Delete(ActionDetail entity);
        void Add(ActionDetail entity);
        ActionDetail ById(long Id);
        void Init(long loggedinUserId);
	}
}
