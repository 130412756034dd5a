/*
 * Commits check request changes through a repository and its unit of work, with one save per call.
 * The ModifyAndUpdateDBCopy path keeps a DBSynch snapshot across the save. On success it replaces
 * the snapshot with a fresh copy; on failure it restores the snapshot, clears the CheckRequest
 * link on unsaved queue entries and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CheckRequestService : ICheckRequestService
    {
        private ICheckRequestRepository _repository;
        private Int64 _loggedinUserId;
        public CheckRequestService(ICheckRequestRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CheckRequest> GetAll() => _repository.GetAll();
        public List<CheckRequest> GetAllAndUpdateDBCopy()
        {
            List<CheckRequest> checkRequests = _repository.GetAll();
            checkRequests.ForEach(t => t.UpdateDBCopy());
            return checkRequests;
        }
        public CheckRequest ModifyAndUpdateDBCopy(CheckRequest entity)
        {
            CheckRequest oldDBCopy = entity.DBSynch?.Copy();
            // New entities (Id 0) are added. Add or Modify runs before the try because DBSynch has
            // not changed yet, so a throw at this point needs no rollback.
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            try
            {
                _repository.UnitofWork.Save();
                entity.UpdateDBCopy();
            }
            catch
            {
                entity.DBSynch = oldDBCopy;
				// Only queue entries with Id 0 and a CheckRequestId above 0 are touched; saved
				// entries and those with CheckRequestId 0 keep their link.
				entity.CheckRequestQueues.Where(t => t.Id == 0 && t.CheckRequestId > 0).ToList().ForEach(t => t.CheckRequest = null);
				throw;
            }
            return entity;
        }

        public void Modify(CheckRequest entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(CheckRequest entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CheckRequest entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CheckRequest ById(Int64 Id) => _repository.ById(Id);
    }
}
