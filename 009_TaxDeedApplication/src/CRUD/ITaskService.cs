using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Task access. Each write method commits through the unit of work.
	/// </summary>
	public interface ITaskService
	{
        List<Task> GetAll();
        List<Task> GetAllAndUpdateDBCopy();
        Task ModifyAndUpdateDBCopy(Task entity);
		void Modify(Task entity);
        void Delete(Task entity);
        void Add(Task entity);
        Task ById(long Id);
        void Init(long loggedinUserId);
	}
}
