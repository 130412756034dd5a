using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Zip code access. Each write method commits through the unit of work.
	/// </summary>
	public interface IZipCodeService
	{
        List<ZipCode> GetAll();
        List<ZipCode> GetAllAndUpdateDBCopy();
        ZipCode ModifyAndUpdateDBCopy(ZipCode entity);
        void Delete(ZipCode entity);
        void Add(ZipCode entity);
        void Init(long loggedinUserId);
	}
}
