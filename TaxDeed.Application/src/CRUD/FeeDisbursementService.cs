/*
 * Application service for FeeDisbursement entities that forwards reads to its repository and saves
 * after every add, modify or delete. One variant of modify also maintains the entity's DBSynch
 * copy, rolling it back to the prior copy if the save fails.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class FeeDisbursementService : IFeeDisbursementService
	{
		private IFeeDisbursementRepository _repository;
		private long _loggedinUserId;
		public FeeDisbursementService(IFeeDisbursementRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<FeeDisbursement> GetAll()
		{
			return _repository.GetAll();
		}
		public List<FeeDisbursement> GetAllAndUpdateDBCopy()
		{
			// Every loaded entity gets its DBSynch copy refreshed before the list is returned.
			List<FeeDisbursement> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public FeeDisbursement ModifyAndUpdateDBCopy(FeeDisbursement entity)
		{
			FeeDisbursement _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			// For example, a new disbursement with Id 0 is added and one loaded with Id 15 is
			// modified; both are saved below.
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
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(FeeDisbursement entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(FeeDisbursement entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(FeeDisbursement entity)
		{
			// Add always inserts, whatever the Id, and saves at once.
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public FeeDisbursement ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
