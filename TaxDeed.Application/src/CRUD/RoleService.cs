/*
 * Hands Role operations to an IRoleRepository and commits each write immediately through
 * UnitofWork.Save. Init forwards the user id to the repository. ModifyAndUpdateDBCopy keeps a copy
 * of DBSynch, saves, calls UpdateDBCopy on success, and on failure restores the copy and detaches
 * unsaved children before rethrowing.
 */
using System.Collections.Generic;
using System.Linq;

using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;


namespace TaxDeed.Application.CRUD
{
    public class RoleService
        : IRoleService
    {
        IRoleRepository _repository;
        long _loggedinUserId;

        public RoleService(IRoleRepository repository)
        {
            _repository = repository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }

        /// <summary>
        /// Gets all the Role entity details
        /// </summary>
        public List<Role> GetAll()
        {
            return _repository.GetAll();
        }

        /// <summary>
        /// Every loaded Role has UpdateDBCopy called on it before the list is returned.
        /// </summary>
        public List<Role> GetAllAndUpdateDBCopy()
        {
            var entities = _repository.GetAll();
            entities.ForEach(t => t.UpdateDBCopy());
            return entities;
        }


        public Role ModifyAndUpdateDBCopy(Role entity)
        {
            // A copy is made before Add or Modify; a null DBSynch stays null.
            var old = entity.DBSynch?.Copy();

            // Id 0 is treated as new and added; other Ids are modified.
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
                entity.DBSynch = old;

                // Only new children (Id 0) with RoleId above 0 have their Role reference set to
                // null: Id 0 with RoleId 5 is cleared, while RoleId 0 is skipped. RoleUsers below
                // follow the same rule before the rethrow.
                entity.RoleRights.Where(t => t.Id == 0 && t.RoleId > 0).ToList().ForEach(t => t.Role = null);
                entity.RoleUsers.Where(t => t.Id == 0 && t.RoleId > 0).ToList().ForEach(t => t.Role = null);
                throw;
            }

            return entity;
        }

        public void Modify(Role entity)
        {
            if (entity.Id == 0)
                _repository.Add(entity);
            else
                _repository.Modify(entity);

            _repository.UnitofWork.Save();
        }

        public void Delete(Role entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }

        public void Add(Role entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }

        public Role ById(long Id)
        {
            return _repository.ById(Id);
        }
    }
}
