using System;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Receipt GL access.
	/// </summary>
	public interface IReceiptGLService
	{
        void Init(Int64 loggedinUserId);
	}
}
