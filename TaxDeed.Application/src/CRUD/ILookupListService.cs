using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Lookup list access. Each write method commits through the unit of work.
	/// </summary>
	public interface ILookupListService
	{
        List<LookupList> GetAllAndUpdateDBCopy();
        LookupList ModifyAndUpdateDBCopy(LookupList entity);
        void Delete(LookupList entity);
        void Add(LookupList entity);
        void Init(long loggedinUserId);
	}
}
