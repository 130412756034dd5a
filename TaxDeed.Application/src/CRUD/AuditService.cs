/*
 * Reads and writes Audit entities through a repository, saving the unit of work immediately after
 * each Add, Modify or Delete. Init forwards the signed-in user's id to the repository.
 * GetAllAndUpdateDBCopy and ModifyAndUpdateDBCopy also call UpdateDBCopy on each entity they
 * return. A failed save restores the prior DBSynch value and then rethrows.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class AuditService: IAuditService
    {
        private IAuditRepository _repository;
        private long _loggedinUserId;
        public AuditService(IAuditRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<Audit> GetAll()
        {
            return _repository.GetAll();
        }
        public List<Audit> GetAllAndUpdateDBCopy()
        {
            List<Audit> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public Audit ModifyAndUpdateDBCopy(Audit entity)
        {
            // This holds the pre-save DBSynch value, which may be null, so the catch can restore
            // it.
            Audit audit = entity.DBSynch?.Copy();
            // Id 0 means the entity has not been stored yet and is added; any nonzero Id is
            // modified.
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
                entity.DBSynch = audit;
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Plain save without database-copy bookkeeping: DBSynch is not updated on success or
        /// restored on failure.
        /// </summary>
        public void Modify(Audit entity)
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
        public void Delete(Audit entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(Audit entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public Audit ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
