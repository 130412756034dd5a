/*
 * Handles check request types through a repository whose unit of work is saved after each change.
 * ModifyAndUpdateDBCopy adds when Id is 0 and modifies otherwise, then saves and refreshes
 * DBSynch. On a failed save it restores the earlier DBSynch, detaches unsaved fees that carry a
 * positive CheckRequestTypeId, and rethrows the same exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CheckRequestTypeService : ICheckRequestTypeService
    {
        private ICheckRequestTypeRepository _repository;
        private Int64 _loggedinUserId;
        public CheckRequestTypeService(ICheckRequestTypeRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CheckRequestType> GetAll() => _repository.GetAll();
        public List<CheckRequestType> GetAllAndUpdateDBCopy()
        {
            List<CheckRequestType> checkRequestTypes = _repository.GetAll();
            checkRequestTypes.ForEach(t => t.UpdateDBCopy());
            return checkRequestTypes;
        }
        public CheckRequestType ModifyAndUpdateDBCopy(CheckRequestType entity)
        {
            // The snapshot is taken before any repository call, so it holds the DBSynch state from
            // before this attempt.
            CheckRequestType oldDBCopy = entity.DBSynch?.Copy();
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
				// A new fee with CheckRequestTypeId 3 has its CheckRequestType set to null, while
				// a fee with Id 9 keeps it.
				entity.CheckRequestTypeFees.Where(t => t.Id == 0 && t.CheckRequestTypeId > 0).ToList().ForEach(t => t.CheckRequestType = null);
				throw;
            }
            return entity;
        }

        /// <summary>
        /// This is the plain save path with no DBSynch refresh, so the copy keeps whatever it held
        /// before.
        /// </summary>
        public void Modify(CheckRequestType entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(CheckRequestType entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CheckRequestType entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CheckRequestType ById(Int64 Id) => _repository.ById(Id);
    }
}
