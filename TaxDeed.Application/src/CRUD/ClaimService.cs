/*
 * Exposes claim CRUD over a claim repository, with every Add, Modify and Delete followed by the
 * unit of work's Save. ModifyAndUpdateDBCopy keeps DBSynch matched to the last saved state. It
 * snapshots the copy and saves, then refreshes the copy on success; on failure it puts the
 * snapshot back and rethrows.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class ClaimService : IClaimService
    {
        private IClaimRepository _repository;
        private Int64 _loggedinUserId;
        public ClaimService(IClaimRepository repository) => _repository = repository;
        /// <summary>
        /// Forwards the user id to the repository and also keeps it in _loggedinUserId.
        /// </summary>
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<Claim> GetAll() => _repository.GetAll();
        public List<Claim> GetAllAndUpdateDBCopy()
        {
            List<Claim> claims = _repository.GetAll();
            claims.ForEach(t => t.UpdateDBCopy());
            return claims;
        }
        public Claim ModifyAndUpdateDBCopy(Claim entity)
        {
            Claim oldDBCopy = entity.DBSynch?.Copy();
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            try
            {
                _repository.UnitofWork.Save();
                entity.UpdateDBCopy();
            }
            catch
            {
                // Only the DBSynch snapshot is restored; the claim's other state stays as the
                // caller set it.
                entity.DBSynch = oldDBCopy;
				throw;
            }
            return entity;
        }

        public void Modify(Claim entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(Claim entity)
        {
            // Delete commits immediately, and there is no DBSynch handling on this path.
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(Claim entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public Claim ById(Int64 Id) => _repository.ById(Id);
    }
}
