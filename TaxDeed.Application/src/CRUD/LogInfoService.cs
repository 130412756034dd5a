/*
 * Service for LogInfo entities that delegates to its repository and saves the unit of work after
 * each write method. Init passes the user id to the repository. ModifyAndUpdateDBCopy refreshes
 * DBSynch after a save and restores the previous DBSynch if the save fails.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class LogInfoService : ILogInfoService
	{
		private ILogInfoRepository _repository;
		private long _loggedinUserId;
		public LogInfoService(ILogInfoRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<LogInfo> GetAll()
		{
			return _repository.GetAll();
		}
		public List<LogInfo> GetAllAndUpdateDBCopy()
		{
			List<LogInfo> _entities = _repository.GetAll();
			// An empty result yields an empty list with nothing refreshed.
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public LogInfo ModifyAndUpdateDBCopy(LogInfo entity)
		{
			LogInfo _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			// A zero Id means the entity is new, so it is added; a non-zero Id is modified.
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
		public void Modify(LogInfo entity)
		{
			// There is no DBSynch handling here, so a failing save simply propagates.
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(LogInfo entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(LogInfo entity)
		{
			// Inserts regardless of Id and saves straight away.
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public LogInfo ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
