using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Fee access. Each write method commits through the unit of work.
	/// </summary>
	public interface IFeeService
	{
        List<Fee> GetAll();
        List<Fee> GetAllAndUpdateDBCopy();
        Fee ModifyAndUpdateDBCopy(Fee entity);
        void Delete(Fee entity);
        void Add(Fee entity);
        void Init(long loggedinUserId);
	}
}
