using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// User preference access. Each write method commits through the unit of work.
	/// </summary>
	public interface IUserPreferenceService
	{
        List<UserPreference> GetAll();
        List<UserPreference> GetAllAndUpdateDBCopy();
        UserPreference ModifyAndUpdateDBCopy(UserPreference entity);
		void Modify(UserPreference entity);
        void Delete(UserPreference entity);
        void Add(UserPreference entity);
        UserPreference ById(long Id);
        void Init(long loggedinUserId);
	}
}
