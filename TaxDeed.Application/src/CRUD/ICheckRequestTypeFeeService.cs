/*
 * Declares CRUD operations for CheckRequestTypeFee entities: an Init that receives the logged-in
 * user id, and fetch and modify variants that also refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICheckRequestTypeFeeService
	{
        List<CheckRequestTypeFee> GetAll();
        List<CheckRequestTypeFee> GetAllAndUpdateDBCopy();
        CheckRequestTypeFee ModifyAndUpdateDBCopy(CheckRequestTypeFee entity);
		void Modify(CheckRequestTypeFee entity);
        void Delete(CheckRequestTypeFee entity);
        void Add(CheckRequestTypeFee entity);
        CheckRequestTypeFee ById(long Id);
        void Init(long loggedinUserId);
	}
}
