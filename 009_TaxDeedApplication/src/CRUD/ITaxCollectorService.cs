using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Tax collector access. Each write method commits through the unit of work.
	/// </summary>
	public interface ITaxCollectorService
	{
        List<TaxCollector> GetAll();
        List<TaxCollector> GetAllAndUpdateDBCopy();
        TaxCollector ModifyAndUpdateDBCopy(TaxCollector entity);
		void Modify(TaxCollector entity);
        void Delete(TaxCollector entity);
        void Add(TaxCollector entity);
        TaxCollector ById(long Id);
        void Init(long loggedinUserId);
	}
}
