/*
 * Declares CRUD operations for FeeDisbursement entities: an Init that receives the logged-in user
 * id, and fetch and modify variants that also refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IFeeDisbursementService
	{
        List<FeeDisbursement> GetAll();
        List<FeeDisbursement> GetAllAndUpdateDBCopy();
        FeeDisbursement ModifyAndUpdateDBCopy(FeeDisbursement entity);
		void Modify(FeeDisbursement entity);
        void Delete(FeeDisbursement entity);
        void Add(FeeDisbursement entity);
        FeeDisbursement ById(long Id);
        void Init(long loggedinUserId);
	}
}
