/*
 * Declares CRUD operations for AuctionDate entities, an Init for the logged-in user id, and fetch
 * and modify variants that refresh DB copies.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IAuctionDateService
	{
        List<AuctionDate> GetAll();
        List<AuctionDate> GetAllAndUpdateDBCopy();
        AuctionDate ModifyAndUpdateDBCopy(AuctionDate entity);
		void Modify(AuctionDate entity);
        void Delete(AuctionDate entity);
        void Add(AuctionDate entity);
        AuctionDate ById(long Id);
        void Init(long loggedinUserId);
	}
}
