using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Party type access. Each write method commits through the unit of work.
	/// </summary>
	public interface IPartyTypeService
	{
        List<PartyType> GetAll();
        List<PartyType> GetAllAndUpdateDBCopy();
        PartyType ModifyAndUpdateDBCopy(PartyType entity);
        void Delete(PartyType entity);
        void Add(PartyType entity);
        PartyType ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
