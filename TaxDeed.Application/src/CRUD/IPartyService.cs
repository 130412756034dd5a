using System;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Party access.
	/// </summary>
	public interface IPartyService
	{
        void Init(Int64 loggedinUserId);
	}
}
