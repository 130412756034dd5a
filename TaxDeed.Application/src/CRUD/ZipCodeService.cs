/*
 * Manages ZipCode persistence through an IZipCodeRepository. Init forwards the logged-in user id
 * to the repository, and the reads pass its results through. Each write stages a change and then
 * commits it via UnitofWork.Save. For both Modify methods, Id 0 is inserted and any other Id is
 * updated.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public class ZipCodeService : IZipCodeService
	{
		private IZipCodeRepository _repository;
		private long _loggedinUserId;

		public ZipCodeService(IZipCodeRepository repository)
		{
			_repository = repository;
		}

		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<ZipCode> GetAll()
		{
			return _repository.GetAll();
		}

		public List<ZipCode> GetAllAndUpdateDBCopy()
		{
			var result = _repository.GetAll();
			result.ForEach(t => { t.UpdateDBCopy(); });
			return result;
		}

		public ZipCode ModifyAndUpdateDBCopy(ZipCode entity)
		{
			// The DBSynch copy is taken before the save so that a failing commit can restore it
			// before rethrowing. After a successful save, UpdateDBCopy refreshes the snapshot
			// instead.
			var backup = entity.DBSynch?.Copy();
			if (entity.Id == 0)
			{
				_repository.Add(entity);
			}
			else
			{
				_repository.Modify(entity);
			}
			try
			{
				_repository.UnitofWork.Save();
				entity.UpdateDBCopy();
			}
			catch
			{
				entity.DBSynch = backup;
				throw;
			}
			
			return entity;
		}

		public void Modify(ZipCode entity)
		{
			if (entity.Id == 0)
			{
				_repository.Add(entity);
			}
			else
			{
				_repository.Modify(entity);
			}
			_repository.UnitofWork.Save();
		}

		public void Delete(ZipCode entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(ZipCode entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}

		public ZipCode ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
