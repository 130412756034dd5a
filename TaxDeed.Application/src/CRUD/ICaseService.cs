/*
 * Declares CRUD operations for Case entities, an Init taking the logged-in user id, and variants
 * that update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseService
	{
        List<Case> GetAll();
        List<Case> GetAllAndUpdateDBCopy();
        Case ModifyAndUpdateDBCopy(Case entity);
		void Modify(Case entity);
        void Delete(Case entity);
        void Add(Case entity);
        Case ById(long Id);
        void Init(long loggedinUserId);
	}
}
