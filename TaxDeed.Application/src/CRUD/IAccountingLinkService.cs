/*
 * Declares CRUD operations for AccountingLink entities: Init takes the logged-in user id, and
 * paired methods also refresh each entity's DB copy.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	public interface IAccountingLinkService
	{
        List<AccountingLink> GetAll();
        List<AccountingLink> GetAllAndUpdateDBCopy();
        AccountingLink ModifyAndUpdateDBCopy(AccountingLink entity);
		void Modify(AccountingLink entity);
        void Delete(AccountingLink entity);
        void Add(AccountingLink entity);
        AccountingLink ById(long Id);
        void Init(long loggedinUserId);
	}
}
