/*
 * Gives CaseFeeDisbursement entities repository-backed create, read, update and delete, with each
 * write saved at once through the repository's unit of work. Init passes the signed-in user's id
 * to the repository. The DBCopy methods call UpdateDBCopy after loading or after a successful
 * save. If Save throws, the DBSynch value from before the call is put back and the exception
 * continues.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseFeeDisbursementService: ICaseFeeDisbursementService
    {
        private ICaseFeeDisbursementRepository _repository;
        private long _loggedinUserId;
        public CaseFeeDisbursementService(ICaseFeeDisbursementRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseFeeDisbursement> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseFeeDisbursement> GetAllAndUpdateDBCopy()
        {
            List<CaseFeeDisbursement> result =_repository.GetAll();
            // Each loaded entity calls UpdateDBCopy; an empty list comes back empty.
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseFeeDisbursement ModifyAndUpdateDBCopy(CaseFeeDisbursement entity)
        {
            // This is the state to restore if Save throws; it is null when DBSynch was null.
            CaseFeeDisbursement caseFeeDisbursement = entity.DBSynch?.Copy();
            if (entity.Id == 0)
            {
                _repository.Add(entity);
            }
            else
            {
                _repository.Modify(entity);
            }
            // Any exception from Save leads to the catch, which restores DBSynch and rethrows, so
            // the caller still sees the failure.
            try
            {
                _repository.UnitofWork.Save();
                entity.UpdateDBCopy();
                
            }
            catch
            {
                entity.DBSynch = caseFeeDisbursement;
                throw;
            }
            return entity;
        }
        public void Modify(CaseFeeDisbursement entity)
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
        /// <summary>
        /// Deletes and then saves at once; a failing save propagates to the caller.
        /// </summary>
        public void Delete(CaseFeeDisbursement entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseFeeDisbursement entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseFeeDisbursement ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
