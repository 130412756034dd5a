/*
 * Wraps a LookupList repository: reads are returned as given, and each write is saved immediately
 * through the repository's unit of work. The DBSynch-aware methods refresh that copy on loaded or
 * saved entities and restore it if a save fails.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class LookupListService : ILookupListService
	{
		private ILookupListRepository _repository;
		private long _loggedinUserId;
		public LookupListService(ILookupListRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<LookupList> GetAll()
		{
			return _repository.GetAll();
		}
		public List<LookupList> GetAllAndUpdateDBCopy()
		{
			List<LookupList> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public LookupList ModifyAndUpdateDBCopy(LookupList entity)
		{
			// Snapshot of DBSynch for the catch below; a null DBSynch stays null.
			LookupList _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			try
			{
				_repository.UnitofWork.Save();
				// Skipped when Save throws, so the copy is refreshed only after a successful save.
				entity.UpdateDBCopy();
			}
			catch
			{
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(LookupList entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(LookupList entity)
		{
			// The removal is saved at once, in the same call.
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(LookupList entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public LookupList ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
