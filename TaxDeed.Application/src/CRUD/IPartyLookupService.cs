using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Party lookup access. Each write method commits through the unit of work.
	/// </summary>
	public interface IPartyLookupService
	{
        List<PartyLookup> GetAll();
        List<PartyLookup> GetAllAndUpdateDBCopy();
        PartyLookup ModifyAndUpdateDBCopy(PartyLookup entity);
        void Delete(PartyLookup entity);
        void Add(PartyLookup entity);
        PartyLookup ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
