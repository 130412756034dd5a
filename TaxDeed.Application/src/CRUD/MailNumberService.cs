/*
 * MailNumber service that forwards to its repository and calls the unit of work's Save after every
 * add, modify or delete. ModifyAndUpdateDBCopy returns the entity it was given, with DBSynch
 * refreshed on success or reset to its pre-save copy on failure.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class MailNumberService : IMailNumberService
	{
		private IMailNumberRepository _repository;
		private long _loggedinUserId;
		public MailNumberService(IMailNumberRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<MailNumber> GetAll()
		{
			return _repository.GetAll();
		}
		public List<MailNumber> GetAllAndUpdateDBCopy()
		{
			List<MailNumber> _entities = _repository.GetAll();
			// Refreshes DBSynch on every returned entity.
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public MailNumber ModifyAndUpdateDBCopy(MailNumber entity)
		{
			MailNumber _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			// The choice goes by Id: 0 adds a new MailNumber, and any other value, such as 3,
			// modifies an existing one.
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
				// The reset happens before the rethrow, so the caller's entity keeps its earlier
				// copy.
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(MailNumber entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(MailNumber entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(MailNumber entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public MailNumber ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
