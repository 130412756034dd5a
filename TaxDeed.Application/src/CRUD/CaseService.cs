/*
 * Wraps a case repository so each add, modify or delete is saved at once through its unit of work.
 * Loads and successful saves refresh each case's DBSynch copy via UpdateDBCopy.
 * ModifyAndUpdateDBCopy snapshots that copy first and, if Save throws, restores it and unlinks
 * unsaved child records before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
namespace TaxDeed.Application.CRUD
{
    public class CaseService : ICaseService
    {
        private ICaseRepository _repository;
        private Int64 _loggedinUserId;
        public CaseService(ICaseRepository repository) => _repository = repository;
        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<Case> GetAll() => _repository.GetAll();
        public List<Case> GetAllAndUpdateDBCopy()
        {
            List<Case> Cases = _repository.GetAll();
            Cases.ForEach(t => t.UpdateDBCopy());
            return Cases;
        }
        public Case ModifyAndUpdateDBCopy(Case entity)
        {
            // The snapshot is taken before Add or Modify, so a failed save can restore the last
            // database state; a null DBSynch gives a null snapshot, which is restored as null.
            Case oldDBCopy = entity.DBSynch?.Copy();
            // An Id of 0 marks a case never saved, so it is added rather than modified.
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
				// Clears the Case link on children that are still unsaved (Id 0) yet hold a
				// positive CaseId. A new note with CaseId 15 loses its Case reference, while a
				// note with Id 7, or one with CaseId 0, is untouched. The same rule runs for each
				// child collection below.
				entity.Parties.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.Documents.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.Notes.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.Tasks.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.CaseFees.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.CaseAuctionDates.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.CaseReceipts.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.CaseCheckRequests.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				entity.Claims.Where(t => t.Id == 0 && t.CaseId > 0).ToList().ForEach(t => t.Case = null);
				throw;
            }
            return entity;
        }

        /// <summary>
        /// Same add-or-modify and save as ModifyAndUpdateDBCopy, without the DBSynch snapshot,
        /// refresh or restore.
        /// </summary>
        public void Modify(Case entity)
        {
            if (entity.Id == 0) _repository.Add(entity);
            else _repository.Modify(entity);
            _repository.UnitofWork.Save();
        }
        public void Delete(Case entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(Case entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public Case ById(Int64 Id) => _repository.ById(Id);
    }
}
