/*
 * Manages CaseCheckRequest entities through a repository, saving the unit of work immediately
 * after every write. Init passes the signed-in user's id to the repository. ModifyAndUpdateDBCopy
 * adds or modifies by Id and refreshes the database copy after a successful save. On failure, it
 * restores the earlier DBSynch and detaches newly added fees from the request before rethrowing.
 */
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseCheckRequestService: ICaseCheckRequestService
    {
        private ICaseCheckRequestRepository _repository;
        private long _loggedinUserId;
        public CaseCheckRequestService(ICaseCheckRequestRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseCheckRequest> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseCheckRequest> GetAllAndUpdateDBCopy()
        {
            List<CaseCheckRequest> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseCheckRequest ModifyAndUpdateDBCopy(CaseCheckRequest entity)
        {
            // The copy is taken before Add or Modify so that the catch can restore it; a null
            // DBSynch is restored as null.
            CaseCheckRequest caseCheckRequest = entity.DBSynch?.Copy();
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
                // Runs only when Save returned without throwing.
                entity.UpdateDBCopy();
                
            }
            catch
            {
                entity.DBSynch = caseCheckRequest;
                // Fees with Id 0 whose CaseCheckRequestId is already above 0 have their
                // CaseCheckRequest reference set to null; saved fees and fees with no parent key
                // are left alone. ToList supplies the List that ForEach needs.
                entity.CaseCheckRequestFees.Where(t => t.Id == 0 && t.CaseCheckRequestId > 0).ToList().ForEach(t=> { t.CaseCheckRequest = null; });
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Saves with the same Add-or-Modify choice but without touching DBSynch or detaching fees
        /// on failure.
        /// </summary>
        public void Modify(CaseCheckRequest entity)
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
        public void Delete(CaseCheckRequest entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseCheckRequest entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseCheckRequest ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
