/*
 * Note service that passes reads to its repository and saves after each write.
 * ModifyAndUpdateDBCopy refreshes DBSynch only on a successful save, and restores the prior copy
 * when the save throws.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class NoteService : INoteService
	{
		private INoteRepository _repository;
		private long _loggedinUserId;
		public NoteService(INoteRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<Note> GetAll()
		{
			return _repository.GetAll();
		}
		public List<Note> GetAllAndUpdateDBCopy()
		{
			List<Note> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public Note ModifyAndUpdateDBCopy(Note entity)
		{
			// Taken before Add or Modify so that the catch can restore it.
			Note _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			// An Id of 0 means an unsaved note, which is added; other Ids are modified.
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			try
			{
				_repository.UnitofWork.Save();
				entity.UpdateDBCopy();
			}
			catch
			{
				// Restores the snapshot, then rethrows the same exception.
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(Note entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(Note entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(Note entity)
		{
			// Add inserts without checking the Id.
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public Note ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
