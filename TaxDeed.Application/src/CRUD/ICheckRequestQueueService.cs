/*
 * Declares CRUD operations for CheckRequestQueue entities: an Init that receives the logged-in
 * user id, and fetch and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICheckRequestQueueService
	{
        List<CheckRequestQueue> GetAll();
        List<CheckRequestQueue> GetAllAndUpdateDBCopy();
        CheckRequestQueue ModifyAndUpdateDBCopy(CheckRequestQueue entity);
		void Modify(CheckRequestQueue entity);
        void Delete(CheckRequestQueue entity);
        void Add(CheckRequestQueue entity);
        CheckRequestQueue ById(long Id);
        void Init(long loggedinUserId);
	}
}
