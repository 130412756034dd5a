/*
 * Supplies close-out CRUD backed by a repository, with each write committed at once through its
 * unit of work. Entities hold a DBSynch copy: GetAllAndUpdateDBCopy sets it when loading, and
 * ModifyAndUpdateDBCopy refreshes it after a successful save or restores the prior copy when the
 * save throws. Init passes the logged-in user id down to the repository.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CloseOutService : ICloseOutService
    {
        private ICloseOutRepository _repository;
        private Int64 _loggedinUserId;
        public CloseOutService(ICloseOutRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CloseOut> GetAll() => _repository.GetAll();
        public List<CloseOut> GetAllAndUpdateDBCopy()
        {
            List<CloseOut> closeOuts = _repository.GetAll();
            closeOuts.ForEach(t => t.UpdateDBCopy());
            return closeOuts;
        }
        public CloseOut ModifyAndUpdateDBCopy(CloseOut entity)
        {
            // The snapshot is null when DBSynch is null, so a failed save then sets DBSynch back
            // to null.
            CloseOut oldDBCopy = entity.DBSynch?.Copy();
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
				// throw; keeps the original exception and its stack trace for the caller.
				throw;
            }
            return entity;
        }

        public void Modify(CloseOut entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(CloseOut entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        /// <summary>
        /// Adds without checking Id, then saves.
        /// </summary>
        public void Add(CloseOut entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CloseOut ById(Int64 Id) => _repository.ById(Id);
    }
}
