using System;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Redact access.
	/// </summary>
	public interface IRedactService
	{
        void Init(Int64 loggedinUserId);
	}
}
