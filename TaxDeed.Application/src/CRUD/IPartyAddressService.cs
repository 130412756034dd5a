using System;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Party address access.
	/// </summary>
	public interface IPartyAddressService
	{
        void Init(Int64 loggedinUserId);
	}
}
