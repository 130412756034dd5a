using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// GL number access. Each write method commits through the unit of work.
	/// </summary>
	public interface IGLNumberService
	{
        List<GLNumber> GetAll();
        List<GLNumber> GetAllAndUpdateDBCopy();
        GLNumber ModifyAndUpdateDBCopy(GLNumber entity);
        void Delete(GLNumber entity);
        void Add(GLNumber entity);
        GLNumber ById(long Id);
        void Init(long loggedinUserId);
	}
}
