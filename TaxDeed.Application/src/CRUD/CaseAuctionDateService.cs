/*
 * Provides CaseAuctionDate create, read, update and delete through a repository, with a Save on
 * the repository's unit of work after every change. Init passes the signed-in user's id to the
 * repository, as no other method supplies a user. The DBCopy methods refresh each entity's
 * database copy after loading or after a successful save. When Save throws, the DBSynch held
 * before the call is put back and the exception rethrown.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class CaseAuctionDateService: ICaseAuctionDateService
    {
        private ICaseAuctionDateRepository _repository;
        private long _loggedinUserId;
        public CaseAuctionDateService(ICaseAuctionDateRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<CaseAuctionDate> GetAll()
        {
            return _repository.GetAll();
        }
        public List<CaseAuctionDate> GetAllAndUpdateDBCopy()
        {
            List<CaseAuctionDate> result =_repository.GetAll();
            // Every entity in the result calls UpdateDBCopy; zero rows simply returns an empty
            // list.
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public CaseAuctionDate ModifyAndUpdateDBCopy(CaseAuctionDate entity)
        {
            // A copy of DBSynch is taken before any repository call so that a failed save can
            // return the entity to this state; null remains null.
            CaseAuctionDate caseAuctionDate = entity.DBSynch?.Copy();
            if (entity.Id == 0)
            {
                _repository.Add(entity);
            }
            else
            {
                _repository.Modify(entity);
            }
            // UpdateDBCopy sits after Save inside the try, so it is skipped whenever Save throws.
            try
            {
                _repository.UnitofWork.Save();
                entity.UpdateDBCopy();
                
            }
            catch
            {
                entity.DBSynch = caseAuctionDate;
                throw;
            }
            return entity;
        }
        /// <summary>
        /// Same Id-based choice between Add and Modify, but with no DBSynch handling.
        /// </summary>
        public void Modify(CaseAuctionDate entity)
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
        public void Delete(CaseAuctionDate entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(CaseAuctionDate entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public CaseAuctionDate ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
