/*
 * Passes reads of action details straight to the repository and commits every add, update or
 * delete at once with the repository's unit of work. Init gives the repository the user id. The
 * AndUpdateDBCopy variants refresh the DB copy on each entity. On a failed save, the entity gets
 * back its earlier DBSynch.
 */
using System.Collections.Generic;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;


namespace TaxDeed.Application.CRUD
{
	public class ActionDetailService: IActionDetailService
	{
		private IActionDetailRepository _repository;
		private long _loggedinUserId;

		public ActionDetailService(IActionDetailRepository repository)
		{
			this._repository = repository;
		}

		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		#region Query Methods

		public List<ActionDetail> GetAll()
		{
			return _repository.GetAll();
		}

		public List<ActionDetail> GetAllAndUpdateDBCopy()
		{
			var results = _repository.GetAll();

			// Each loaded row has its DB copy refreshed before the list is returned.
			results.ForEach(t => t.UpdateDBCopy());

			return results;
		}

		public ActionDetail ModifyAndUpdateDBCopy(ActionDetail entity)
		{
			var origValue = entity.DBSynch != null ? entity.DBSynch.Copy() : null;

			if (entity.Id == 0)
			{
				_repository.Add(entity);
			}
			else
			{
				_repository.Modify(entity);
			}

			// Only Save and the copy refresh are guarded. If Add or Modify throws, DBSynch has not
			// been touched yet, so there is nothing to restore.
			try
			{
				_repository.UnitofWork.Save();

				entity.UpdateDBCopy();
			}
			catch
			{
				//revert
				entity.DBSynch = origValue;
				throw;
			}

			return entity;
		}

		
		public void Modify(ActionDetail entity)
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

		public void Delete(ActionDetail entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(ActionDetail entity)
		{
			_repository.Add(entity);

			_repository.UnitofWork.Save();
		}
		
		
		public ActionDetail ById(long Id)
		{
			return _repository.ById(Id);
		}

	
		#endregion
	}
}
