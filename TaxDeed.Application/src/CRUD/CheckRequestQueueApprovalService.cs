/*
 * Gives check request queue approvals the same save-on-every-call CRUD layer: each Add, Modify or
 * Delete goes to the repository and is committed by its unit of work before returning.
 * GetAllAndUpdateDBCopy and ModifyAndUpdateDBCopy also keep each entity's DBSynch copy in step
 * with what was last saved, and a failed save restores the previous copy. Init passes the
 * logged-in user id to the repository.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CheckRequestQueueApprovalService : ICheckRequestQueueApprovalService
    {
        private ICheckRequestQueueApprovalRepository _repository;
        private Int64 _loggedinUserId;
        public CheckRequestQueueApprovalService(ICheckRequestQueueApprovalRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CheckRequestQueueApproval> GetAll() => _repository.GetAll();
        public List<CheckRequestQueueApproval> GetAllAndUpdateDBCopy()
        {
            List<CheckRequestQueueApproval> checkRequestQueueApprovals = _repository.GetAll();
            checkRequestQueueApprovals.ForEach(t => t.UpdateDBCopy());
            return checkRequestQueueApprovals;
        }
        public CheckRequestQueueApproval ModifyAndUpdateDBCopy(CheckRequestQueueApproval entity)
        {
            // A null DBSynch yields a null snapshot, and that null is what the catch block puts
            // back.
            CheckRequestQueueApproval oldDBCopy = entity.DBSynch?.Copy();
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            try
            {
                _repository.UnitofWork.Save();
                entity.UpdateDBCopy();
            }
            catch
            {
                // Only DBSynch is rolled back here, since this method touches no other field; the
                // exception then propagates unchanged.
                entity.DBSynch = oldDBCopy;
				throw;
            }
            return entity;
        }

        public void Modify(CheckRequestQueueApproval entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(CheckRequestQueueApproval entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CheckRequestQueueApproval entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CheckRequestQueueApproval ById(Int64 Id) => _repository.ById(Id);
    }
}
