using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Redact access. Each write method commits through the unit of work.
	/// </summary>
	public interface IRedactService
	{
        List<Redact> GetAll();
        List<Redact> GetAllAndUpdateDBCopy();
        Redact ModifyAndUpdateDBCopy(Redact entity);
		void Modify(Redact entity);
        void Delete(Redact entity);
        void Add(Redact entity);
        Redact ById(Int64 Id);
        void Init(Int64 loggedinUserId);
	}
}
