/*
 * Wraps a Document repository and saves its unit of work after each write. ModifyAndUpdateDBCopy
 * refreshes DBSynch only after a save succeeds. On failure it restores the earlier copy and
 * detaches some unsaved images from their Document before rethrowing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Application.CRUD
{
	public class DocumentService : IDocumentService
	{
		private IDocumentRepository _repository;
		private long _loggedinUserId;
		public DocumentService(IDocumentRepository repository)
		{
			this._repository = repository;
		}
		public void Init(long loggedinUserId)
		{
			this._loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}
		public List<Document> GetAll()
		{
			return _repository.GetAll();
		}
		public List<Document> GetAllAndUpdateDBCopy()
		{
			List<Document> _entities = _repository.GetAll();
			_entities.ForEach(t => t.UpdateDBCopy());
			return _entities;
		}
		public Document ModifyAndUpdateDBCopy(Document entity)
		{
			// Copied before Add or Modify so that a failed save can restore it.
			Document _ret_DBSync = entity.DBSynch != null ? entity.DBSynch.Copy() : null;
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
				// Only images with Id 0 and a positive DocumentId lose their Document reference.
				// An image with Id 0 and DocumentId 7 is cleared; one with Id 0 and DocumentId 0,
				// or any saved image, keeps its reference.
				entity.DocumentImages.Where(t => t.Id == 0 && t.DocumentId > 0).ToList().ForEach(t => t.Document = null);
				throw;
			}
			return entity;
		}
		public void Modify(Document entity)
		{
			if (entity.Id == 0)
				_repository.Add(entity);
			else
				_repository.Modify(entity);
			_repository.UnitofWork.Save();
		}
		public void Delete(Document entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}
		public void Add(Document entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}
		public Document ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
