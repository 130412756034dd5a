/*
 * Stores CaseFee entities through a repository and saves the unit of work right after each write.
 * Init forwards the signed-in user's id to the repository. ModifyAndUpdateDBCopy adds new fees (Id
 * 0) and modifies existing ones, then refreshes the database copy after a successful save. On
 * failure, it restores the earlier DBSynch, detaches unsaved disbursements from the fee and
 * rethrows.
 */
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseFeeService: ICaseFeeService
    {
        private ICaseFeeRepository _repository;
        private long _loggedinUserId;
        public CaseFeeService(ICaseFeeRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseFee> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseFee> GetAllAndUpdateDBCopy()
        {
            List<CaseFee> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseFee ModifyAndUpdateDBCopy(CaseFee entity)
        {
            // The copy is taken before any repository call; a null DBSynch yields null, which is
            // restored as null.
            CaseFee caseFee = entity.DBSynch?.Copy();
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
                entity.DBSynch = caseFee;
                // Only disbursements with Id 0 that already hold a CaseFeeId above 0 lose their
                // CaseFee reference; ToList gives ForEach a List to run on.
                entity.CaseFeeDisbursements.Where(t => t.Id == 0 && t.CaseFeeId > 0).ToList().ForEach(t=> { t.CaseFee = null; });
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Uses the same Add-or-Modify choice without DBSynch handling or disbursement detaching.
        /// </summary>
        public void Modify(CaseFee entity)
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
        public void Delete(CaseFee entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseFee entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseFee ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
