/*
 * CRUD service for GLNumber entities: every add, modify or delete is followed by a save, and reads
 * are passed through from the repository. ModifyAndUpdateDBCopy keeps a copy of DBSynch so it can
 * be restored if the save throws.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class GLNumberService : IGLNumberService
	{
		private IGLNumberRepository _repository;
		private long _loggedinUserId;
		public GLNumberService(IGLNumberRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<GLNumber> GetAll()
		{
			return _repository.GetAll();
		}
		public List<GLNumber> GetAllAndUpdateDBCopy()
		{
			List<GLNumber> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public GLNumber ModifyAndUpdateDBCopy(GLNumber entity)
		{
			// Captured before any repository call; a null DBSynch is kept as null.
			GLNumber _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			try
			{
				_repository.UnitofWork.Save();
				// Runs only once Save has returned without an exception.
				entity.UpdateDBCopy();
			}
			catch
			{
				// Restores the captured copy; the bare throw keeps the original exception and its
				// stack.
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(GLNumber entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(GLNumber entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(GLNumber entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public GLNumber ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
