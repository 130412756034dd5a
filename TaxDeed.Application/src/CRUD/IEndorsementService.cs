/*
 * Declares CRUD operations for Endorsement entities, an Init for the logged-in user id, and fetch
 * and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IEndorsementService
	{
        List<Endorsement> GetAll();
        List<Endorsement> GetAllAndUpdateDBCopy();
        Endorsement ModifyAndUpdateDBCopy(Endorsement entity);
		void Modify(Endorsement entity);
        void Delete(Endorsement entity);
        void Add(Endorsement entity);
        Endorsement ById(long Id);
        void Init(long loggedinUserId);
	}
}
