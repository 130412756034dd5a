/*
 * Declares CRUD operations for ERecord entities, an Init taking the logged-in user id, and
 * variants that also update DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IERecordService
	{
        List<ERecord> GetAll();
        List<ERecord> GetAllAndUpdateDBCopy();
        ERecord ModifyAndUpdateDBCopy(ERecord entity);
		void Modify(ERecord entity);
        void Delete(ERecord entity);
        void Add(ERecord entity);
        ERecord ById(long Id);
        void Init(long loggedinUserId);
	}
}
