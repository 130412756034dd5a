using System.Collections.Generic;
using TaxDeed.Domain.Entities;
namespace TaxDeed.Application.CRUD
{
	/// <summary>
	/// Task type access. Each write method commits through the unit of work.
	/// </summary>
	public interface ITaskTypeService
	{
        List<TaskType> GetAll();
        List<TaskType> GetAllAndUpdateDBCopy();
        TaskType ModifyAndUpdateDBCopy(TaskType entity);
        void Delete(TaskType entity);
        void Add(TaskType entity);
        void Init(long loggedinUserId);
	}
}
