/*
 * Routes UserPreference operations to an IUserPreferenceRepository, and each Add, Modify or Delete
 * is followed at once by UnitofWork.Save, so every call commits on its own. Init passes the user
 * id to the repository. ModifyAndUpdateDBCopy snapshots DBSynch, saves, calls UpdateDBCopy after
 * success, and restores the snapshot before rethrowing on failure.
 */
using System.Collections.Generic;

using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
    public class UserPreferenceService
        : IUserPreferenceService
    {
        IUserPreferenceRepository _repository;
        long _loggedinUserId;

        public UserPreferenceService(IUserPreferenceRepository repository)
        {
            _repository = repository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }

        /// <summary>
        /// Gets all the UserPreference entity details
        /// </summary>
        public List<UserPreference> GetAll()
        {
            return _repository.GetAll();
        }

        /// <summary>
        /// Each UserPreference loaded by GetAll gets UpdateDBCopy before the list is returned.
        /// </summary>
        public List<UserPreference> GetAllAndUpdateDBCopy()
        {
            var entities = _repository.GetAll();
            entities.ForEach(t => t.UpdateDBCopy());
            return entities;
        }


        public UserPreference ModifyAndUpdateDBCopy(UserPreference entity)
        {
            // The snapshot is taken before Add or Modify; a null DBSynch gives a null snapshot.
            var old = entity.DBSynch?.Copy();

            // An Id of 0 is treated as new and added; any nonzero Id is modified.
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
                // Only DBSynch is restored, and the original exception is rethrown unchanged.
                entity.DBSynch = old;

                throw;
            }

            return entity;
        }

        public void Modify(UserPreference entity)
        {
            if (entity.Id == 0)
                _repository.Add(entity);
            else
                _repository.Modify(entity);

            _repository.UnitofWork.Save();
        }

        public void Delete(UserPreference entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }

        /// <summary>
        /// Add does not check Id and always inserts.
        /// </summary>
        public void Add(UserPreference entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }

        public UserPreference ById(long Id)
        {
            return _repository.ById(Id);
        }
    }
}
