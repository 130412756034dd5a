/*
 * Persists CaseCheckRequestFee entities through a repository, calling Save on its unit of work
 * right after each Add, Modify or Delete. Init forwards the signed-in user's id to the repository
 * before use. ModifyAndUpdateDBCopy chooses Add for an Id of 0 and Modify otherwise, then
 * refreshes the database copy after a successful save. It restores the previous DBSynch and
 * rethrows if the save fails.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseCheckRequestFeeService: ICaseCheckRequestFeeService
    {
        private ICaseCheckRequestFeeRepository _repository;
        private long _loggedinUserId;
        public CaseCheckRequestFeeService(ICaseCheckRequestFeeRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseCheckRequestFee> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseCheckRequestFee> GetAllAndUpdateDBCopy()
        {
            List<CaseCheckRequestFee> result =_repository.GetAll();
            // Refreshes the database copy of each loaded entity before returning the list.
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseCheckRequestFee ModifyAndUpdateDBCopy(CaseCheckRequestFee entity)
        {
            // The snapshot may be null when DBSynch is null; in that case null is restored on
            // failure.
            CaseCheckRequestFee caseCheckRequestFee = entity.DBSynch?.Copy();
            // Example: an Id of 0 goes to Add, while an Id of 15 goes to Modify.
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
                entity.DBSynch = caseCheckRequestFee;
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Unlike ModifyAndUpdateDBCopy, neither updates nor restores DBSynch.
        /// </summary>
        public void Modify(CaseCheckRequestFee entity)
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
        public void Delete(CaseCheckRequestFee entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseCheckRequestFee entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseCheckRequestFee ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
