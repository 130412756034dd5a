/*
 * Persists CheckRequestTypeFee rows through a shared IDBContext. Each write stamps the create and
 * modify user and time, and when NeedToAuditTable reports the table as audited it also records an
 * Audit row with the old and new values serialized. The reads GetAll and ById clear the Dirty
 * flag, so Modify writes only the entities the caller has marked Dirty again. Init has to run
 * before any write, because every stamp and audit takes its user id from it. No save happens here:
 * changes and audits wait in the context until the caller commits through UnitofWork.
 */
using System.Linq;

namespace TaxDeed.Infrastructure.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Transactions;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Domain.UnitofWork;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
    using TaxDeed.Infrastructure.DBContext;

    public class CheckRequestTypeFeeRepository : ICheckRequestTypeFeeRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// User id written into the Create/ModifyByUserId stamps and into every Audit row; it stays
        /// 0 until Init is called.
        /// </summary>
        private Int64 _loggedinUserId;

        public CheckRequestTypeFeeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the context itself as the unit of work, so a caller commits this repository's
        /// changes together with any other work queued on the same context.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(Int64 loggedinUserId)
        {
                this._loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
           return this._dbContext.GetCurrentDateTime();
        }

        public List<CheckRequestTypeFee> GetAll()
        {
            
                // Dirty is cleared on load so these instances count as unchanged; Modify skips any
                // entity whose Dirty is still false.
                var entities = _dbContext.CheckRequestTypeFees.ToList();
                foreach (var o in entities)
                {
                    o.Dirty = false;
                }
                return entities;
        }

        public void Modify(CheckRequestTypeFee entity)
        {
          
                // Captured once for the audit stamps, while the entity's own ModifyDate below
                // comes from a second call.
                var dateTime = _dbContext.GetCurrentDateTime();
                var entityInDB = entity.DBSynch;
                // Picks the tracked row that receives the new values. With no DBSynch the row is
                // queried, and First throws if the Id is missing. A DBSynch copy whose Id the
                // context doesn't track yet is attached in the Unchanged state. If the Id is
                // already tracked, it is queried again unless DontResetDBSynch keeps the DBSynch
                // copy.
                if (entityInDB == null)
                {
                    //Get up stream 
                    entityInDB = _dbContext.CheckRequestTypeFees.First(t => (t.Id == entity.Id));
                }
                else if (!this._dbContext.CheckRequestTypeFees.Local.Any(e => e.Id == entity.Id))
                {
                    this._dbContext.CheckRequestTypeFees.Attach(entityInDB);
                }
                else
                {
                    if (!entity.DontResetDBSynch)
                    {
                        //Get up stream 
                        entityInDB = _dbContext.CheckRequestTypeFees.First(t => (t.Id == entity.Id));
                    }
                }
                if (entity.Dirty)
                {
                    entity.ModifyByUserId = _loggedinUserId;
                    entity.ModifyDate = _dbContext.GetCurrentDateTime();
                    // A row without create stamps takes the modify stamps: CreateDate MinValue
                    // becomes ModifyDate, and CreateByUserId 0 becomes ModifyByUserId. Existing
                    // create stamps are kept.
                    if (entity.CreateDate == DateTime.MinValue)
                    {
                        entity.CreateDate = entity.ModifyDate.Value;
                    }
                    if (entity.CreateByUserId == 0)
                    {
                        entity.CreateByUserId = entity.ModifyByUserId.Value;
                    }
                    entity.Dirty = false;
                    // GetObjectType maps an EF proxy type back to its entity type, so the audit
                    // check and TableName use the entity name, not a generated proxy name.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                    {
                        var audit = new Audit();
                        audit.TableId = entity.Id;
                        audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                        audit.Action = "Modified";
                        audit.CreateByUserId = this._loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = this._loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType()));
                        // When entityInDB is the same instance as entity, its current values
                        // already hold the edit, so the old image is rebuilt from the entry's
                        // OriginalValues. Otherwise the separate tracked row still holds the
                        // stored values, because SetValues runs only afterwards.
                        var oldEntity = ReferenceEquals(entityInDB, entity) ? (CheckRequestTypeFee)this._dbContext.Entry(entityInDB).OriginalValues.ToObject() : entityInDB;
                        audit.OldValue = FastSerialize.SerializeObject(oldEntity, ObjectContext.GetObjectType(oldEntity.GetType()).Name,TypeAccessor.Create(oldEntity.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                    // Copies entity's scalar property values onto the tracked row, which is what
                    // EF writes on save.
                    this._dbContext.Entry(entityInDB).CurrentValues.SetValues(entity);
                }
                
        }
        public void Delete(CheckRequestTypeFee entity)
        {
           
                // First throws for an unknown Id, so the delete fails before any audit is created.
                var entityInDB = _dbContext.CheckRequestTypeFees.First(t => (t.Id == entity.Id));
                this._dbContext.CheckRequestTypeFees.Remove(entityInDB);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    var audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Deleted";
                    var dateTime = _dbContext.GetCurrentDateTime();
                    audit.CreateByUserId = this._loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = this._loggedinUserId;
                    audit.ModifyDate = dateTime;
                    // The old image is serialized from the caller's instance, not from the loaded
                    // entityInDB.
                    audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType()));
                    _dbContext.Audits.Add(audit);
                }
        }
        public void Add(CheckRequestTypeFee entity)
        {
            
                // One timestamp serves the create stamp, the modify stamp and the audit, so all
                // three match.
                var dateTime = _dbContext.GetCurrentDateTime();
                entity.CreateByUserId = _loggedinUserId;
                entity.CreateDate = dateTime;
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = entity.CreateDate;
                entity.Dirty = false;
                _dbContext.CheckRequestTypeFees.Add(entity);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    var audit = new Audit();
                    // Added rows are queued on NeedToSaveAudits with a reference to the entity,
                    // not added straight to Audits as in Modify and Delete; TableId takes whatever
                    // Id the unsaved entity holds.
                    audit.NeedToSave = entity;
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = this._loggedinUserId;
                    audit.CreateDate = dateTime;
                    audit.ModifyByUserId = this._loggedinUserId;
                    audit.ModifyDate = dateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
        }
        public CheckRequestTypeFee ById(Int64 Id)
        {
           
                // A missing Id returns null instead of throwing. A found row has Dirty cleared and
                // UpdateDBCopy called before it is returned.
                var entity = _dbContext.CheckRequestTypeFees.FirstOrDefault(t => (t.Id == Id));
                if (entity != null)
                {
                    entity.Dirty = false;
                }
                else
                {
                    return null;
                }
                entity.UpdateDBCopy();
                return entity;
        }

        public CheckRequestTypeFee ByIdWithNoLock(long id)
        {
            // Runs ById inside a ReadUncommitted transaction. An exception rolls the transaction
            // back and is rethrown, and the finally block calls CommitTransaction.
            var transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return this.ById(id);
            }
            catch (Exception)
            {
                this._dbContext.RollBackTransaction(transaction);
                throw;
            }
            finally
            {
                this._dbContext.CommitTransaction(transaction);
            }
        }

    }
}
