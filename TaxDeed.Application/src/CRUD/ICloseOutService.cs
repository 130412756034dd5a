/*
 * Declares CRUD operations for CloseOut entities, an Init taking the logged-in user id, and fetch
 * and modify variants that update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICloseOutService
	{
        List<CloseOut> GetAll();
        List<CloseOut> GetAllAndUpdateDBCopy();
        CloseOut ModifyAndUpdateDBCopy(CloseOut entity);
		void Modify(CloseOut entity);
        void Delete(CloseOut entity);
        void Add(CloseOut entity);
        CloseOut ById(long Id);
        void Init(long loggedinUserId);
	}
}
