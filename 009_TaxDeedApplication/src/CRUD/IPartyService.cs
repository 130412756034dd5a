using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Party access. Each write method commits through the unit of work.
	/// </summary>
	public interface IPartyService
	{
        List<Party> GetAll();
        List<Party> GetAllAndUpdateDBCopy();
        Party ModifyAndUpdateDBCopy(Party entity);
		void Modify(Party entity);
        void Delete(Party entity);
        void Add(Party entity);
        Party ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
