/*
 * Wraps a DocumentImage repository so that every write is followed at once by a save on its unit
 * of work. Reads pass straight through. ModifyAndUpdateDBCopy also refreshes the entity's DBSynch
 * copy after a successful save, and restores the earlier copy if saving throws.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class DocumentImageService : IDocumentImageService
	{
		private IDocumentImageRepository _repository;
		private long _loggedinUserId;
		public DocumentImageService(IDocumentImageRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<DocumentImage> GetAll()
		{
			return _repository.GetAll();
		}
		public List<DocumentImage> GetAllAndUpdateDBCopy()
		{
			List<DocumentImage> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public DocumentImage ModifyAndUpdateDBCopy(DocumentImage entity)
		{
			// The snapshot is taken before any change so the catch below can put it back; a null
			// DBSynch stays null.
			DocumentImage _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			// An Id of 0 marks an unsaved row, so Id 0 goes to Add and Id 42 goes to Modify.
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
		/// <summary>
		/// Makes the same add-or-modify choice as above, but takes no DBSynch snapshot and does no
		/// refresh.
		/// </summary>
		public void Modify(DocumentImage entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(DocumentImage entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(DocumentImage entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public DocumentImage ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
