using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Note type access. Each write method commits through the unit of work.
	/// </summary>
	public interface INoteTypeService
	{
        List<NoteType> GetAll();
        List<NoteType> GetAllAndUpdateDBCopy();
        NoteType ModifyAndUpdateDBCopy(NoteType entity);
        void Delete(NoteType entity);
        void Add(NoteType entity);
        void Init(long loggedinUserId);
	}
}
