/*
 * Saves, deletes and loads check request queues through their repository, committing each change
 * with the repository's unit of work. ModifyAndUpdateDBCopy chooses Add or Modify by Id, saves,
 * then refreshes DBSynch. If Save throws, it restores the earlier DBSynch snapshot and detaches
 * new approval records from the queue before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CheckRequestQueueService : ICheckRequestQueueService
    {
        private ICheckRequestQueueRepository _repository;
        private Int64 _loggedinUserId;
        public CheckRequestQueueService(ICheckRequestQueueRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CheckRequestQueue> GetAll() => _repository.GetAll();
        public List<CheckRequestQueue> GetAllAndUpdateDBCopy()
        {
            List<CheckRequestQueue> checkRequestQueues = _repository.GetAll();
            checkRequestQueues.ForEach(t => t.UpdateDBCopy());
            return checkRequestQueues;
        }
        public CheckRequestQueue ModifyAndUpdateDBCopy(CheckRequestQueue entity)
        {
            CheckRequestQueue oldDBCopy = entity.DBSynch?.Copy();
            // Id 0 means the queue is not yet stored. After a successful save, UpdateDBCopy runs
            // on this same instance, which is then returned.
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
				// Approvals with Id 0 but a positive CheckRequestQueueId have their
				// CheckRequestQueue reference cleared. For example, a new approval with
				// CheckRequestQueueId 4 is unlinked, while one with Id 12 is kept.
				entity.CheckRequestQueueApprovals.Where(t => t.Id == 0 && t.CheckRequestQueueId > 0).ToList().ForEach(t => t.CheckRequestQueue = null);
				throw;
            }
            return entity;
        }

        public void Modify(CheckRequestQueue entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(CheckRequestQueue entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CheckRequestQueue entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CheckRequestQueue ById(Int64 Id) => _repository.ById(Id);
    }
}
