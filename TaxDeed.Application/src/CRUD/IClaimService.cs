/*
 * Declares CRUD operations for Claim entities, an Init taking the logged-in user id, and variants
 * that also update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IClaimService
	{
        List<Claim> GetAll();
        List<Claim> GetAllAndUpdateDBCopy();
        Claim ModifyAndUpdateDBCopy(Claim entity);
		void Modify(Claim entity);
        void Delete(Claim entity);
        void Add(Claim entity);
        Claim ById(long Id);
        void Init(long loggedinUserId);
	}
}
