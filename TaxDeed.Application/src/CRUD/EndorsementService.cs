/*
 * Endorsement CRUD service that delegates to a repository, and each write method ends with one
 * unit-of-work save. ModifyAndUpdateDBCopy returns the same entity it received, with DBSynch
 * refreshed on success or reset to its prior copy on failure.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class EndorsementService : IEndorsementService
	{
		private IEndorsementRepository _repository;
		private long _loggedinUserId;
		public EndorsementService(IEndorsementRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<Endorsement> GetAll()
		{
			return _repository.GetAll();
		}
		public List<Endorsement> GetAllAndUpdateDBCopy()
		{
			List<Endorsement> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public Endorsement ModifyAndUpdateDBCopy(Endorsement entity)
		{
			// A null entity throws here; a null DBSynch is kept as null for the restore.
			Endorsement _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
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
				// Restores the pre-save snapshot before rethrowing, so DBSynch again holds the
				// copy taken before the save.
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(Endorsement entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(Endorsement entity)
		{
			// The delete is saved immediately, with no batching across calls.
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(Endorsement entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public Endorsement ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
