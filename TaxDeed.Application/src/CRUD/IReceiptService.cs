using System;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt access. Each write method commits through the unit of work.
	/// </summary>
	public interface IReceiptService
	{
		void Modify(Receipt entity);
        void Delete(Receipt entity);
        void Init(Int64 loggedinUserId);
	}
}
