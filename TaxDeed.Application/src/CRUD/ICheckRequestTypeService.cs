/*
 * Declares CRUD operations for CheckRequestType entities: an Init that receives the logged-in user
 * id, and fetch and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICheckRequestTypeService
	{
        List<CheckRequestType> GetAll();
        List<CheckRequestType> GetAllAndUpdateDBCopy();
        CheckRequestType ModifyAndUpdateDBCopy(CheckRequestType entity);
		void Modify(CheckRequestType entity);
        void Delete(CheckRequestType entity);
        void Add(CheckRequestType entity);
        CheckRequestType ById(long Id);
        void Init(long loggedinUserId);
	}
}
