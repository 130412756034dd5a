/*
 * Wraps an ActionHeader repository so that each write is followed at once by a save on the
 * repository's unit of work. Init hands the signed-in user's id to the repository, and no other
 * method passes a user. The DBCopy variants call UpdateDBCopy on entities after a read or a
 * successful save. If that save throws, the earlier DBSynch value is put back and unsaved action
 * details lose their header link before the exception moves on.
 */
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class ActionHeaderService: IActionHeaderService
    {
        private IActionHeaderRepository _repository;
        private long _loggedinUserId;
        public ActionHeaderService(IActionHeaderRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<ActionHeader> GetAll()
        {
            return _repository.GetAll();
        }
        public List<ActionHeader> GetAllAndUpdateDBCopy()
        {
            List<ActionHeader> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public ActionHeader ModifyAndUpdateDBCopy(ActionHeader entity)
        {
            // The copy is taken before Add or Modify so that a failed save can restore it; a null
            // DBSynch gives null here, and null is what gets restored.
            ActionHeader actionHeader = entity.DBSynch?.Copy();
            // An Id of 0 marks a new entity and goes to Add; any other value, such as 42, goes to
            // Modify.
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
                entity.DBSynch = actionHeader;
                // Only details with Id 0 that already carry an ActionId above 0 have their
                // ActionHeader reference cleared. ToList is needed because ForEach is a List
                // method.
                entity.ActionDetails.Where(t => t.Id == 0 && t.ActionId > 0).ToList().ForEach(t=> { t.ActionHeader = null; });
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Makes the same Add-or-Modify choice, but never touches DBSynch and lets a failed save
        /// propagate as it is.
        /// </summary>
        public void Modify(ActionHeader entity)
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
        public void Delete(ActionHeader entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(ActionHeader entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public ActionHeader ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
