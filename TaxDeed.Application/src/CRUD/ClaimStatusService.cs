/*
 * Manages claim statuses through their repository, saving the unit of work after each add, modify
 * or delete. Reads go straight to the repository and can optionally refresh each status's DBSynch
 * copy. ModifyAndUpdateDBCopy wraps the save so that a thrown exception leaves DBSynch as it was
 * before the call and still reaches the caller.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class ClaimStatusService : IClaimStatusService
    {
        private IClaimStatusRepository _repository;
        private Int64 _loggedinUserId;
        public ClaimStatusService(IClaimStatusRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<ClaimStatus> GetAll() => _repository.GetAll();
        public List<ClaimStatus> GetAllAndUpdateDBCopy()
        {
            List<ClaimStatus> claimStatuss = _repository.GetAll();
            claimStatuss.ForEach(t => t.UpdateDBCopy());
            return claimStatuss;
        }
        public ClaimStatus ModifyAndUpdateDBCopy(ClaimStatus entity)
        {
            ClaimStatus oldDBCopy = entity.DBSynch?.Copy();
            // A status with Id 0 is inserted through Add; any other Id goes through Modify.
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            try
            {
                _repository.UnitofWork.Save();
                // Runs only after Save returns, so DBSynch is never refreshed for a failed save.
                entity.UpdateDBCopy();
            }
            catch
            {
                entity.DBSynch = oldDBCopy;
				throw;
            }
            return entity;
        }

        /// <summary>
        /// Uses the same Id-based add-or-modify as above and saves without touching DBSynch.
        /// </summary>
        public void Modify(ClaimStatus entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(ClaimStatus entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(ClaimStatus entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public ClaimStatus ById(Int64 Id) => _repository.ById(Id);
    }
}
