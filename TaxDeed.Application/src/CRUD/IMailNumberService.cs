using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Mail number access. Each write method commits through the unit of work.
	/// </summary>
	public interface IMailNumberService
	{
        MailNumber ModifyAndUpdateDBCopy(MailNumber entity);
        void Init(long loggedinUserId);
	}
}
