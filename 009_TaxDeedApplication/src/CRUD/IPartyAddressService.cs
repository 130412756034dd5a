using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Party address access. Each write method commits through the unit of work.
	/// </summary>
	public interface IPartyAddressService
	{
        List<PartyAddress> GetAll();
        List<PartyAddress> GetAllAndUpdateDBCopy();
        PartyAddress ModifyAndUpdateDBCopy(PartyAddress entity);
		void Modify(PartyAddress entity);
        void Delete(PartyAddress entity);
        void Add(PartyAddress entity);
        PartyAddress ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
