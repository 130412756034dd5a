/*
 * Manages User persistence through an IUserRepository. Init hands the logged-in user id to the
 * repository, and reads delegate straight to it. Each write stages the change on the repository
 * and then commits it with UnitofWork.Save. In both Modify methods an Id of 0 means a new User to
 * add, and any other Id means an update.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using System.Linq;

namespace TaxDeed.Application.CRUD
{
	public class UserService : IUserService
	{
		private IUserRepository _repository;
		private long _loggedinUserId;

		public UserService(IUserRepository repository)
		{
			_repository = repository;
		}

		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
			_repository.Init(loggedinUserId);
		}

		public List<User> GetAll()
		{
			return _repository.GetAll();
		}

		public List<User> GetAllAndUpdateDBCopy()
		{
			var result = _repository.GetAll();
			result.ForEach(t => { t.UpdateDBCopy(); });
			return result;
		}

		public User ModifyAndUpdateDBCopy(User entity)
		{
			// The DBSynch snapshot is taken before staging so that a failed save can put it back.
			// The snapshot is null when the entity has no DBSynch.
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
				// When the save fails, unsaved preferences (Id 0) that already hold a UserId have
				// their User reference cleared before the error is rethrown.
				entity.UserPreferences.Where(t=>t.Id==0 && t.UserId>0).ToList().ForEach(t=>t.User=null);
				throw;
			}
			
			return entity;
		}

		public void Modify(User entity)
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

		public void Delete(User entity)
		{
			_repository.Delete(entity);
			_repository.UnitofWork.Save();
		}

		public void Add(User entity)
		{
			_repository.Add(entity);
			_repository.UnitofWork.Save();
		}

		public User ById(long Id)
		{
			return _repository.ById(Id);
		}
	}
}
