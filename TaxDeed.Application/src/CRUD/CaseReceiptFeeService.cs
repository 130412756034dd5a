/*
 * Wraps a CaseReceiptFee repository so that each add, modify or delete is followed at once by a
 * Save on its unit of work. Init hands the signed-in user's id to the repository. The DBCopy
 * methods refresh each entity's database copy after a read or a successful save. A failed save
 * restores the DBSynch value held before the call and rethrows.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseReceiptFeeService: ICaseReceiptFeeService
    {
        private ICaseReceiptFeeRepository _repository;
        private long _loggedinUserId;
        public CaseReceiptFeeService(ICaseReceiptFeeRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseReceiptFee> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseReceiptFee> GetAllAndUpdateDBCopy()
        {
            List<CaseReceiptFee> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseReceiptFee ModifyAndUpdateDBCopy(CaseReceiptFee entity)
        {
            // This snapshot exists so the catch can undo DBSynch changes; a null DBSynch gives
            // null here.
            CaseReceiptFee caseReceiptFee = entity.DBSynch?.Copy();
            // For example, Id 0 is added as new, and Id 7 is modified.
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
                // Skipped when Save throws, so the database copy only changes after a successful
                // save.
                entity.UpdateDBCopy();
                
            }
            catch
            {
                entity.DBSynch = caseReceiptFee;
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Chooses between Add and Modify by Id but never touches DBSynch.
        /// </summary>
        public void Modify(CaseReceiptFee entity)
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
        public void Delete(CaseReceiptFee entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseReceiptFee entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseReceiptFee ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
