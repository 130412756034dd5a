using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Mail number access. Each write method commits through the unit of work.
	/// </summary>
	public interface IMailNumberService
	{
        List<MailNumber> GetAll();
        List<MailNumber> GetAllAndUpdateDBCopy();
        MailNumber ModifyAndUpdateDBCopy(MailNumber entity);
		void Modify(MailNumber entity);
        void Delete(MailNumber entity);
        void Add(MailNumber entity);
        MailNumber ById(long Id);
        void Init(long loggedinUserId);
	}
}
