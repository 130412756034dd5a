/*
 * Stages inserts, updates and deletes of TaxCollector rows in a shared IDBContext, and adds an
 * Audit row for each when the context reports the table as audited. Callers call Init with the
 * user id first, because Add, Modify and Delete stamp that id. Reads clear Dirty, so Modify writes
 * only entities changed afterwards. No method saves anything: changes wait in the context exposed
 * as UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using System.Data.Entity.Core.Objects;


namespace TaxDeed.Infrastructure.Repositories
{
    public class TaxCollectorRepository : ITaxCollectorRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init runs, and Add, Modify and every audit stamp whatever it holds.
        /// </summary>
        private long _loggedinUserId;

        public TaxCollectorRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        #region ITaxCollectorRepository Members

        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Every loaded row gets Dirty cleared, so none counts as edited. Unlike ById, this does
        /// not call UpdateDBCopy.
        /// </summary>
        public List<TaxCollector> GetAll()
        {
            var results=_dbContext.TaxCollectors.ToList();
            foreach (TaxCollector item in results)
                item.Dirty=false;
            return results;
        }

        /// <summary>
        /// Copies the entity onto the context's tracked row for its Id only when Dirty is set. A
        /// clean entity changes no values, though its DBSynch snapshot may still be attached.
        /// </summary>
        public void Modify(TaxCollector entity)
        {
           var currentDateTime = _dbContext.GetCurrentDateTime();
           // Chooses the tracked instance that receives the changes. With no DBSynch snapshot, the
           // row is loaded by Id, and First throws if none exists.
           var originalItem=entity.DBSynch;
            if (originalItem == null)
                originalItem = _dbContext.TaxCollectors.First(t => t.Id == entity.Id);
            else
            {
                // The snapshot is attached only when the context tracks no entity with that key,
                // because Entity Framework rejects attaching a second instance with the same key.
                // Otherwise the tracked row is fetched unless DontResetDBSynch keeps the snapshot.
                if (!_dbContext.TaxCollectors.Local.Any(e => e.Id == entity.Id))
                    _dbContext.TaxCollectors.Attach(originalItem);
                else if (!entity.DontResetDBSynch)
                    originalItem = _dbContext.TaxCollectors.First(t => t.Id == entity.Id);
            }

            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Create fields are filled only while still at their defaults. For example,
                // CreateByUserId 0 with Init user 42 ends with both create and modify user 42.
                if(entity.CreateDate==DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                entity.Dirty = false;
                // ObjectContext.GetObjectType maps an Entity Framework proxy type back to its
                // entity class, so the audited name is the entity's, not the proxy's.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    TaxCollector oldOriginalItem = ReferenceEquals(originalItem, entity) && entity.DBSynch != null ? entity.DBSynch : originalItem;
                    var audit = new Audit()
                    {
                        TableId = entity.Id,
                        TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                        Action = "Modified",
                        CreateDate = currentDateTime,
                        CreateByUserId = _loggedinUserId,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = currentDateTime,
                        NewValue = FastSerialize.SerializeObject(entity,ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType())),
                        OldValue =  FastSerialize.SerializeObject(oldOriginalItem,ObjectContext.GetObjectType(oldOriginalItem.GetType()).Name,TypeAccessor.Create(oldOriginalItem.GetType()))
                    };
                    _dbContext.Audits.Add(audit);
                }
                // SetValues copies the entity's scalar values onto the tracked instance, and
                // Entity Framework marks the differing properties for the next save.
                _dbContext.Entry(originalItem).CurrentValues.SetValues(entity);
            }
        }

        /// <summary>
        /// First throws when no row has the Id. The audit stores the caller's entity, not the
        /// loaded row, as OldValue and sets no NewValue.
        /// </summary>
        public void Delete(TaxCollector entity)
        {
            var entityRef = _dbContext.TaxCollectors.First(t => t.Id == entity.Id);
            _dbContext.TaxCollectors.Remove(entityRef);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var currentDateTime = _dbContext.GetCurrentDateTime();
                var audit = new Audit()
                {
                   TableId = entity.Id,
                   TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                   Action = "Deleted",
                   CreateDate=  currentDateTime,
                   CreateByUserId = _loggedinUserId,
                   ModifyByUserId = _loggedinUserId,
                   ModifyDate=currentDateTime,
                   OldValue = FastSerialize.SerializeObject(entity,ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType()))
                };
                _dbContext.Audits.Add(audit);
            }
        }
        /// <summary>
        /// Overwrites any caller-set create and modify fields with the Init user and one shared
        /// timestamp.
        /// </summary>
        public void Add(TaxCollector entity)
        {
            var currentDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.TaxCollectors.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit()
                {
                    NeedToSave = entity,
                    TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                    Action = "Added",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = currentDateTime,
                    NewValue = FastSerialize.SerializeObject(entity,ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType())),
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = currentDateTime,
                };
                // Insert audits go to NeedToSaveAudits rather than Audits, carry the entity in
                // NeedToSave, and take TableId before any save.
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }
        /// <summary>
        /// Returns null for an unknown Id. Otherwise it clears Dirty and calls UpdateDBCopy before
        /// returning the entity.
        /// </summary>
        public TaxCollector ById(long Id)
        {
            var entity = _dbContext.TaxCollectors.Where(t => t.Id == Id).FirstOrDefault();
            if (entity != null)
                entity.Dirty = false;
            else return null;
            entity.UpdateDBCopy();
            return entity;
        }
        /// <summary>
        /// Runs ById in a ReadUncommitted transaction scope, so the read does not wait on other
        /// transactions' locks and can see uncommitted data. Exceptions roll the scope back and are
        /// rethrown.
        /// </summary>
        public TaxCollector ByIdWithNoLock(long id)
        {
            TransactionScope scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(scope);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(scope);

            }
        }
        #endregion
    }
}
