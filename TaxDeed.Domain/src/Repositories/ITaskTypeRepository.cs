/*
 * Defines the repository contract for TaskType records: list all, add, modify, delete and fetch by
 * long id, plus Init taking the logged-in user id, an IUnitofWork property and GetCurrentDateTime.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Domain.Repositories
{
    public interface ITaskTypeRepository
    {
        List<TaskType> GetAll();

        void Modify(TaskType entity);

        void Delete(TaskType entity);

        void Add(TaskType entity);

        TaskType ById(long Id);

        IUnitofWork UnitofWork { get; }

        void Init(long loggedinUserId);

       DateTime GetCurrentDateTime();
    }

}
