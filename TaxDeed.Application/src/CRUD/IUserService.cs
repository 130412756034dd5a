using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// User access. Each write method commits through the unit of work.
	/// </summary>
	public interface IUserService
	{
        List<User> GetAll();
        List<User> GetAllAndUpdateDBCopy();
        User ModifyAndUpdateDBCopy(User entity);
		void Modify(User entity);
        void Delete(User entity);
        void Add(User entity);
        User ById(long Id);
        void Init(long loggedinUserId);
	}
}
