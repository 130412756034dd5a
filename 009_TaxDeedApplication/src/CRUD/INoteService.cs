using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Note access. Each write method commits through the unit of work.
	/// </summary>
	public interface INoteService
	{
        List<Note> GetAll();
        List<Note> GetAllAndUpdateDBCopy();
        Note ModifyAndUpdateDBCopy(Note entity);
		void Modify(Note entity);
        void Delete(Note entity);
        void Add(Note entity);
        Note ById(long Id);
        void Init(long loggedinUserId);
	}
}
