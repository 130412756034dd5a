/*
 * Fee service over a repository that saves its unit of work after every write.
 * ModifyAndUpdateDBCopy refreshes DBSynch after a successful save. On failure it restores the
 * previous copy and clears the Fee reference on unsaved disbursements before rethrowing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class FeeService : IFeeService
	{
		private IFeeRepository _repository;
		private long _loggedinUserId;
		public FeeService(IFeeRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<Fee> GetAll()
		{
			return _repository.GetAll();
		}
		public List<Fee> GetAllAndUpdateDBCopy()
		{
			List<Fee> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public Fee ModifyAndUpdateDBCopy(Fee entity)
		{
			// Copied before the write so that the catch can restore it.
			Fee _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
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
				// GetValueOrDefault turns a null FeeId into 0, so only disbursements with Id 0 and
				// a FeeId above 0 are cleared. A disbursement with FeeId 9 is cleared; one with a
				// null FeeId is not.
				entity.FeeDisbursements.Where(t => t.Id == 0 && t.FeeId.GetValueOrDefault() > 0).ToList().ForEach(t => t.Fee = null);
				throw;
			}
			return entity;
		}
		public void Modify(Fee entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(Fee entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(Fee entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public Fee ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
