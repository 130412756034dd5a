/*
 * Declares CRUD operations for ActionHeader entities, an Init for the logged-in user id, and fetch
 * and modify variants that update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IActionHeaderService
	{
        List<ActionHeader> GetAll();
        List<ActionHeader> GetAllAndUpdateDBCopy();
        ActionHeader ModifyAndUpdateDBCopy(ActionHeader entity);
		void Modify(ActionHeader entity);
        void Delete(ActionHeader entity);
        void Add(ActionHeader entity);
        ActionHeader ById(long Id);
        void Init(long loggedinUserId);
	}
}
