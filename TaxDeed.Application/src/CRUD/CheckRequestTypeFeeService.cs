/*
 * Provides CRUD for check request type fees on top of their repository. Reads pass straight
 * through, and Add, Modify and Delete each finish with a unit-of-work Save. Entities track a
 * DBSynch copy: GetAllAndUpdateDBCopy sets it on every loaded fee, and ModifyAndUpdateDBCopy sets
 * it after a successful save or restores the prior one when Save throws. Init forwards the
 * logged-in user id to the repository.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CheckRequestTypeFeeService : ICheckRequestTypeFeeService
    {
        private ICheckRequestTypeFeeRepository _repository;
        private Int64 _loggedinUserId;
        public CheckRequestTypeFeeService(ICheckRequestTypeFeeRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CheckRequestTypeFee> GetAll() => _repository.GetAll();
        /// <summary>
        /// An empty result returns an empty list. Otherwise each fee's UpdateDBCopy runs once, in
        /// list order.
        /// </summary>
        public List<CheckRequestTypeFee> GetAllAndUpdateDBCopy()
        {
            List<CheckRequestTypeFee> checkRequestTypeFees = _repository.GetAll();
            checkRequestTypeFees.ForEach(t => t.UpdateDBCopy());
            return checkRequestTypeFees;
        }
        public CheckRequestTypeFee ModifyAndUpdateDBCopy(CheckRequestTypeFee entity)
        {
            CheckRequestTypeFee oldDBCopy = entity.DBSynch?.Copy();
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
				throw;
            }
            return entity;
        }

        public void Modify(CheckRequestTypeFee entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(CheckRequestTypeFee entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        /// <summary>
        /// Always calls Add, even when Id is nonzero, unlike Modify, which branches on Id.
        /// </summary>
        public void Add(CheckRequestTypeFee entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CheckRequestTypeFee ById(Int64 Id) => _repository.ById(Id);
    }
}
