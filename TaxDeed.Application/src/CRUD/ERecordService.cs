/*
 * Thin application service for ERecord entities: writes go through the repository and are saved at
 * once on its unit of work. The methods ending in AndUpdateDBCopy also keep each entity's DBSynch
 * copy in step with what was saved or loaded.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class ERecordService : IERecordService
	{
		private IERecordRepository _repository;
		private long _loggedinUserId;
		public ERecordService(IERecordRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<ERecord> GetAll()
		{
			return _repository.GetAll();
		}
		public List<ERecord> GetAllAndUpdateDBCopy()
		{
			List<ERecord> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public ERecord ModifyAndUpdateDBCopy(ERecord entity)
		{
			// Add and Modify run outside the try, so if they throw, DBSynch is still untouched and
			// needs no restore.
			ERecord _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			try
			{
				_repository.UnitofWork.Save();
				// Called only after Save returns, so a failed save never refreshes the copy.
				entity.UpdateDBCopy();
			}
			catch
			{
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(ERecord entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			// Unlike ModifyAndUpdateDBCopy, this method never touches DBSynch; a failed save just
			// propagates.
			_repository.UnitofWork.Save();
		}
		public void Delete(ERecord entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(ERecord entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public ERecord ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
