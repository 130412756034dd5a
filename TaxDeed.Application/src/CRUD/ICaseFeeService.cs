/*
 * Declares CRUD operations for CaseFee entities, an Init taking the logged-in user id, and
 * variants that also update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseFeeService
	{
        List<CaseFee> GetAll();
        List<CaseFee> GetAllAndUpdateDBCopy();
        CaseFee ModifyAndUpdateDBCopy(CaseFee entity);
		void Modify(CaseFee entity);
        void Delete(CaseFee entity);
        void Add(CaseFee entity);
        CaseFee ById(long Id);
        void Init(long loggedinUserId);
	}
}
