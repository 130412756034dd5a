/*
 * Declares CRUD operations for Audit entities, an Init taking the logged-in user id, and variants
 * that also update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IAuditService
	{
        List<Audit> GetAll();
        List<Audit> GetAllAndUpdateDBCopy();
        Audit ModifyAndUpdateDBCopy(Audit entity);
		void Modify(Audit entity);
        void Delete(Audit entity);
        void Add(Audit entity);
        Audit ById(long Id);
        void Init(long loggedinUserId);
	}
}
