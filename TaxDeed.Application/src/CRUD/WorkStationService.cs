/*
 * Manages WorkStation persistence through an IWorkStationRepository. Init forwards the logged-in
 * user id to the repository, and the read methods delegate straight to it. Every write stages its
 * change and then commits it through UnitofWork.Save. For both Modify methods, an entity with Id 0
 * is added and any other entity is updated.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public class WorkStationService : IWorkStationService
	{
		private IWorkStationRepository _repository;
		private long _loggedinUserId;

		public WorkStationService(IWorkStationRepository repository)
		{
			_repository = repository;
		}

		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<WorkStation> GetAll()
		{
			return _repository.GetAll();
		}

		public List<WorkStation> GetAllAndUpdateDBCopy()
		{
			var result = _repository.GetAll();
			result.ForEach(t => { t.UpdateDBCopy(); });
			return result;
		}

		public WorkStation ModifyAndUpdateDBCopy(WorkStation entity)
		{
			// The DBSynch copy is taken before staging. UpdateDBCopy runs only after Save
			// succeeds, and the catch restores this copy, so the snapshot only advances on a
			// successful commit.
			var backup = entity.DBSynch?.Copy();
			if (entity.Id == 0)
			{
				_repository.Add(entity);
			}
			else
			{
				_repository.Modify(entity);
			}
			try
			{
				_repository.UnitofWork.Save();
				entity.UpdateDBCopy();
			}
			catch
			{
				entity.DBSynch = backup;
				throw;
			}
			
			return entity;
		}

		public void Modify(WorkStation entity)
		{
			if (entity.Id == 0)
			{
				_repository.Add(entity);
			}
			else
			{
				_repository.Modify(entity);
			}
			_repository.UnitofWork.Save();
		}

		public void Delete(WorkStation entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(WorkStation entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}

		public WorkStation ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
