/*
 * Handles CaseReceipt persistence through a repository, saving its unit of work after every add,
 * modify or delete. Init passes the signed-in user's id to the repository. ModifyAndUpdateDBCopy
 * adds receipts with Id 0 and modifies the rest, then refreshes the database copy once Save
 * succeeds. If Save throws, it restores the earlier DBSynch, detaches unsaved receipt fees from
 * the receipt and rethrows.
 */
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseReceiptService: ICaseReceiptService
    {
        private ICaseReceiptRepository _repository;
        private long _loggedinUserId;
        public CaseReceiptService(ICaseReceiptRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseReceipt> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseReceipt> GetAllAndUpdateDBCopy()
        {
            List<CaseReceipt> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseReceipt ModifyAndUpdateDBCopy(CaseReceipt entity)
        {
            // The copy is taken before Add or Modify so that the catch can put it back; null stays
            // null.
            CaseReceipt caseReceipt = entity.DBSynch?.Copy();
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
                entity.DBSynch = caseReceipt;
                // Receipt fees with Id 0 that already carry a CaseReceiptId above 0 have their
                // CaseReceipt reference cleared; others are left alone. ToList is needed for
                // ForEach.
                entity.CaseReceiptFees.Where(t => t.Id == 0 && t.CaseReceiptId > 0).ToList().ForEach(t=> { t.CaseReceipt = null; });
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Plain save: the same Id check, with no DBSynch refresh or rollback and no detaching of
        /// fees.
        /// </summary>
        public void Modify(CaseReceipt entity)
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
        public void Delete(CaseReceipt entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseReceipt entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseReceipt ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
