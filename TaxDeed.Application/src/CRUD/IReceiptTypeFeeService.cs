using System;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt type fee access.
	/// </summary>
	public interface IReceiptTypeFeeService
	{
        void Init(Int64 loggedinUserId);
	}
}
