/*
 * Service over a DocumentType repository in which each add, modify or delete is saved straight
 * away. Reads return the repository's results unchanged, and Init passes the user id on to the
 * repository.
 */
using System.Collections.Generic;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class DocumentTypeService : IDocumentTypeService
	{
		private IDocumentTypeRepository _repository;
		private long _loggedinUserId;
		public DocumentTypeService(IDocumentTypeRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<DocumentType> GetAll()
		{
			return _repository.GetAll();
		}
		public List<DocumentType> GetAllAndUpdateDBCopy()
		{
			// Refreshes DBSynch on each loaded entity; an empty list comes back empty.
			List<DocumentType> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public DocumentType ModifyAndUpdateDBCopy(DocumentType entity)
		{
			DocumentType _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
			// An Id of 0 means the entity is not yet stored, so it is added; any other Id is
			// modified.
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
				// Puts back the copy taken before the save, then rethrows the original exception
				// unchanged.
				entity.DBSynch = _ret_DBSync;
				throw;
			}
			return entity;
		}
		public void Modify(DocumentType entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(DocumentType entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(DocumentType entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public DocumentType ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
