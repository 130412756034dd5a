using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Lookup list access. Each write method commits through the unit of work.
	/// </summary>
	public interface ILookupListService
	{
        List<LookupList> GetAll();
        List<LookupList> GetAllAndUpdateDBCopy();
        LookupList ModifyAndUpdateDBCopy(LookupList entity);
		void Modify(LookupList entity);
        void Delete(LookupList entity);
        void Add(LookupList entity);
        LookupList ById(long Id);
        void Init(long loggedinUserId);
	}
}
