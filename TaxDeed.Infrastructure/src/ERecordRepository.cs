/*
 * Loads and changes ERecord entities through a shared database context. When the context reports
 * the table as audited, it also queues an Audit row for each add, modify or delete. Init should
 * run first, because the user id it stores is stamped on created and modified rows and on audits.
 * Entities carry a Dirty flag and a DBSynch snapshot: ById clears Dirty and calls UpdateDBCopy,
 * and Modify starts from DBSynch to find the instance to update. No method here saves; queued
 * changes stay in the context that UnitofWork returns.
 */
using System; 
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;  
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ERecordRepository : IERecordRepository
    {
        IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init is called, and that 0 would then be written as the creating and
        /// modifying user.
        /// </summary>
        long _loggedinUserId; 

        public ERecordRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        #region IGenericRepository Implementation

        /// <summary>
        /// Returns the context itself, so whoever saves that context also saves the entity and
        /// audit changes queued by this class.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }

        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Loads every row and clears Dirty on each; unlike ById, it does not call UpdateDBCopy.
        /// </summary>
        public List<ERecord> GetAll()
        {
            List<ERecord>  list = _dbContext.ERecords.ToList<ERecord>();
            foreach (ERecord t in list) t.Dirty = false;
            return list;
        }

        public void Modify(ERecord entity)
        {
            DateTime currentDBDateTime = _dbContext.GetCurrentDateTime();
            ERecord storedEntity = entity.DBSynch;

            // Picks the instance that will receive the new values. With no snapshot, the row is
            // loaded, and First throws if no row has this Id. A snapshot that is not yet tracked
            // is attached as it is. If a row with this Id is already tracked, the tracked instance
            // is used, unless DontResetDBSynch keeps the snapshot.
            if (storedEntity == null)
            {
                storedEntity = _dbContext.ERecords.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.ERecords.Local.Any(e => e.Id == entity.Id))
            {
                _dbContext.ERecords.Attach(storedEntity);
            }
            else if (!entity.DontResetDBSynch)
            {
                storedEntity = _dbContext.ERecords.First(t => t.Id == entity.Id);
            }

            // A clean entity still goes through the lookup above, but it gets no stamps, no audit
            // and no value copy.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                // This second time read can differ slightly from currentDBDateTime, which the
                // audit dates use.
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Creation fields are filled only when missing; for example, a CreateDate of
                // DateTime.MinValue becomes the new ModifyDate.
                if (entity.CreateDate == DateTime.MinValue) entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0L) entity.CreateByUserId = entity.ModifyByUserId.Value;

                entity.Dirty = false; //need to set before serializing and saving

                // GetObjectType strips any EF proxy type, so the audit check and TableName use the
                // entity's own type name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDBDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDBDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // Serialized before SetValues overwrites storedEntity, so this still holds the
                    // old values.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ERecord oldStoredEntity = ReferenceEquals(storedEntity, entity) && entity.DBSynch != null ? entity.DBSynch : storedEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldStoredEntity, ObjectContext.GetObjectType(oldStoredEntity.GetType()).Name, TypeAccessor.Create(oldStoredEntity.GetType()));
                    _dbContext.Audits.Add(audit);
                }

                // Copies the entity's property values onto the tracked instance, so the change
                // tracker marks the properties that differ as modified.
                _dbContext.Entry(storedEntity).CurrentValues.SetValues(entity);
            }
        }

        public void Delete(ERecord entity)
        {
            // Removes the tracked row found by Id, not the passed instance, which may be
            // untracked; First throws when no such row exists.
            var entityToDel = _dbContext.ERecords.First(t => t.Id == entity.Id);
            _dbContext.ERecords.Remove(entityToDel);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime currentDBDateTime = _dbContext.GetCurrentDateTime();    
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDBDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDBDateTime;
                // The old value comes from the passed entity, so the audit records what the caller
                // holds rather than the row just loaded.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        public void Add(ERecord entity)
        {
            // One time read serves both the entity and the audit, so CreateDate, ModifyDate and
            // the audit dates are all equal.
            DateTime currentDBDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDBDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.ERecords.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // Unlike Modify and Delete, this audit goes to NeedToSaveAudits and keeps a
                // reference to the entity; TableId is copied now, before any save.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDBDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDBDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        public ERecord ById(long Id)
        {
            ERecord entity = _dbContext.ERecords
                                              .Where(t => t.Id == Id)
                                              .FirstOrDefault();
            // A missing Id returns null, and nothing else is touched.
            if (entity != null)
            {
                entity.Dirty = false;
            }
            else return null;

            // Runs after Dirty is cleared, so any copy it records holds Dirty false.
            entity.UpdateDBCopy();
            return entity; 
        }

        public ERecord ByIdWithNoLock(long id)
        {
            // ReadUncommitted lets this read see rows that other transactions have changed but not
            // yet committed.
            TransactionScope tran = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(tran);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(tran);
            }
        }

        #endregion
    }
}
