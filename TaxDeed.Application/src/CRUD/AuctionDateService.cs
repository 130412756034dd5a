/*
 * Handles AuctionDate persistence by delegating to its repository and calling Save on the
 * repository's unit of work after every write. Init passes the signed-in user's id down to the
 * repository. ModifyAndUpdateDBCopy adds entities with Id 0 and modifies the rest. It refreshes
 * the entity's database copy only when Save succeeds, and otherwise restores the DBSynch value it
 * held before the call.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.CRUD
{
   public class AuctionDateService: IAuctionDateService
    {
        private IAuctionDateRepository _repository;
        private long _loggedinUserId;
        public AuctionDateService(IAuctionDateRepository repository)
        {
            _repository = repository;
        }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _repository.Init(loggedinUserId);
        }
        public List<AuctionDate> GetAll()
        {
            return _repository.GetAll();
        }
        public List<AuctionDate> GetAllAndUpdateDBCopy()
        {
            List<AuctionDate> result =_repository.GetAll();
            result.ForEach(t => t.UpdateDBCopy());
            return result;
        }
        public AuctionDate ModifyAndUpdateDBCopy(AuctionDate entity)
        {
            // A null DBSynch yields null here, and that null is restored on failure.
            AuctionDate auctionDate = entity.DBSynch?.Copy();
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
                // UpdateDBCopy runs only after Save returns, so a thrown exception skips it and
                // the catch restores the snapshot instead.
                entity.UpdateDBCopy();
                
            }
            catch
            {
                entity.DBSynch = auctionDate;
                throw;
            }
            return entity;
        }
        public void Modify(AuctionDate entity)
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
        /// <summary>
        /// Delete and Add each save immediately, so one call means one Save on the unit of work.
        /// </summary>
        public void Delete(AuctionDate entity)
        {
            _repository.Delete(entity);
            _repository.UnitofWork.Save();
        }
        public void Add(AuctionDate entity)
        {
            _repository.Add(entity);
            _repository.UnitofWork.Save();
        }
        public AuctionDate ById(long Id)
        {
            return _repository.ById( Id);
        }
    }
}
