/*
 * Exposes ApprovalLevel records through a repository and saves its unit of work straight after
 * each add, modify or delete. The user id given to Init goes to the repository, since no other
 * method passes one. The DBCopy methods call UpdateDBCopy on loaded or saved entities. On a failed
 * save, the earlier DBSynch value is restored and the exception is rethrown.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class ApprovalLevelService: IApprovalLevelService
    {
        private IApprovalLevelRepository _repository;
        private long _loggedinUserId;
        public ApprovalLevelService(IApprovalLevelRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<ApprovalLevel> GetAll()
        {
            return _repository.GetAll();
        }
        public List<ApprovalLevel> GetAllAndUpdateDBCopy()
        {
            List<ApprovalLevel> result =_repository.GetAll();
            // Each loaded entity refreshes its database copy before the list is returned; an empty
            // result returns an empty list.
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public ApprovalLevel ModifyAndUpdateDBCopy(ApprovalLevel entity)
        {
            // The snapshot is taken before any repository call, so the catch below can put DBSynch
            // back if Save throws; a null DBSynch stays null.
            ApprovalLevel approvalLevel = entity.DBSynch?.Copy();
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
                entity.DBSynch = approvalLevel;
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Picks Add or Modify by Id, just as ModifyAndUpdateDBCopy does, but leaves DBSynch alone
        /// and lets a failed save propagate untouched.
        /// </summary>
        public void Modify(ApprovalLevel entity)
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
        public void Delete(ApprovalLevel entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(ApprovalLevel entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public ApprovalLevel ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
