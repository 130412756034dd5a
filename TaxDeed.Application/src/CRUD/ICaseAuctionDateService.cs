/*
 * Declares CRUD operations for CaseAuctionDate entities: an Init that receives the logged-in user
 * id, plus fetch and modify variants that refresh each DB copy.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface ICaseAuctionDateService
	{
        List<CaseAuctionDate> GetAll();
        List<CaseAuctionDate> GetAllAndUpdateDBCopy();
        CaseAuctionDate ModifyAndUpdateDBCopy(CaseAuctionDate entity);
		void Modify(CaseAuctionDate entity);
        void Delete(CaseAuctionDate entity);
        void Add(CaseAuctionDate entity);
        CaseAuctionDate ById(long Id);
        void Init(long loggedinUserId);
	}
}
