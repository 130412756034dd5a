/*
 * NoteType service over a repository: Init passes the user id through, reads are returned as
 * loaded, and each add, modify or delete ends with one save on the unit of work.
 * ModifyAndUpdateDBCopy also guards the DBSynch copy around the save.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class NoteTypeService : INoteTypeService
	{
		private INoteTypeRepository _repository;
		private long _loggedinUserId;
		public NoteTypeService(INoteTypeRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<NoteType> GetAll()
		{
			return _repository.GetAll();
		}
		public List<NoteType> GetAllAndUpdateDBCopy()
		{
			List<NoteType> _entities = _repository.GetAll();
			// Each loaded NoteType has its DBSynch refreshed before the list is returned.
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public NoteType ModifyAndUpdateDBCopy(NoteType entity)
		{
			// Copied before any write; if Add or Modify throws first, DBSynch is still untouched.
			NoteType _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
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
				// Restores the pre-save copy and rethrows with the original stack.
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(NoteType entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(NoteType entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(NoteType entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public NoteType ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
