/*
 * Manages VersionInfo persistence through an IVersionInfoRepository. Init passes the logged-in
 * user id on to the repository. Reads return what the repository yields. Every write stages the
 * change and then commits it with UnitofWork.Save. In both Modify methods, Id 0 chooses Add and
 * any other Id chooses Modify.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
	public class VersionInfoService : IVersionInfoService
	{
		private IVersionInfoRepository _repository;
		private long _loggedinUserId;

		public VersionInfoService(IVersionInfoRepository repository)
		{
			_repository = repository;
		}

		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<VersionInfo> GetAll()
		{
			return _repository.GetAll();
		}

		public List<VersionInfo> GetAllAndUpdateDBCopy()
		{
			var result = _repository.GetAll();
			result.ForEach(t => { t.UpdateDBCopy(); });
			return result;
		}

		public VersionInfo ModifyAndUpdateDBCopy(VersionInfo entity)
		{
			// The DBSynch state is copied before the save. If the commit throws, the entity gets
			// its prior DB copy back rather than a refreshed one, and the exception still reaches
			// the caller.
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

		public void Modify(VersionInfo entity)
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

		public void Delete(VersionInfo entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(VersionInfo entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}

		public VersionInfo ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
