/*
 * Persists CheckRequestType rows together with their CheckRequestTypeFee children through a shared
 * IDBContext, and every read and write path loads the children with Include. Modify first
 * reconciles the parent, then compares the incoming fees with the stored ones. Stored fees missing
 * from the incoming list are removed, matching Dirty fees are updated, and incoming fees with
 * unknown Ids are added, each with its own audit row when its table is audited. Add stamps the
 * children and queues their audits before the parent graph is added. Reads mark the parent and its
 * children clean, and Init must run before writes so the stamps carry a user id.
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

    public class CheckRequestTypeRepository : ICheckRequestTypeRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// User id used for every stamp and audit in this repository; it stays 0 until Init sets
        /// it.
        /// </summary>
        private Int64 _loggedinUserId;

        public CheckRequestTypeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// The context itself is the unit of work, so committing through it saves the parent, its
        /// fees and their audits together.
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

        public List<CheckRequestType> GetAll()
        {
            
                // The fees come back in the same query and are also marked clean, so a later
                // Modify treats as changed only the fees the caller marks Dirty.
                var entities = _dbContext.CheckRequestTypes.Include(t => t.CheckRequestTypeFees).ToList();
                foreach (var o in entities)
                {
                    o.Dirty = false;
                    foreach (var i in o.CheckRequestTypeFees)
                    {
                        i.Dirty = false;
                    }
                }
                return entities;
        }

        public void Modify(CheckRequestType entity)
        {
          
                var dateTime = _dbContext.GetCurrentDateTime();
                var entityInDB = entity.DBSynch;
                // Chooses the tracked parent row. When DBSynch is null, the row is queried fresh
                // with its fees. When this Id is not yet tracked, the DBSynch copy is attached.
                // Otherwise the tracked instance is queried again unless DontResetDBSynch keeps
                // the DBSynch copy. First throws if the Id no longer exists.
                if (entityInDB == null)
                {
                    //Get up stream 
                    entityInDB = _dbContext.CheckRequestTypes.Include(t => t.CheckRequestTypeFees).First(t => (t.Id == entity.Id));
                }
                else if (!this._dbContext.CheckRequestTypes.Local.Any(e => e.Id == entity.Id))
                {
                    this._dbContext.CheckRequestTypes.Attach(entityInDB);
                }
                else
                {
                    if (!entity.DontResetDBSynch)
                    {
                        //Get up stream 
                        entityInDB = _dbContext.CheckRequestTypes.Include(t => t.CheckRequestTypeFees).First(t => (t.Id == entity.Id));
                    }
                }
                // The parent's stamps, audit and value copy run only when the parent itself is
                // Dirty; the fee reconciliation below runs either way.
                if (entity.Dirty)
                {
                    entity.ModifyByUserId = _loggedinUserId;
                    entity.ModifyDate = _dbContext.GetCurrentDateTime();
                    // Example: a parent with CreateDate MinValue and CreateByUserId 0 takes the
                    // new ModifyDate and the logged-in user id as its create stamps.
                    if (entity.CreateDate == DateTime.MinValue)
                    {
                        entity.CreateDate = entity.ModifyDate.Value;
                    }
                    if (entity.CreateByUserId == 0)
                    {
                        entity.CreateByUserId = entity.ModifyByUserId.Value;
                    }
                    entity.Dirty = false;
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
                        // Serialized before SetValues, so OldValue still records the values as
                        // they were before this change.
                        // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                        CheckRequestType oldEntityInDB = ReferenceEquals(entityInDB, entity) && entity.DBSynch != null ? entity.DBSynch : entityInDB;
                        audit.OldValue = FastSerialize.SerializeObject(oldEntityInDB, ObjectContext.GetObjectType(oldEntityInDB.GetType()).Name,TypeAccessor.Create(oldEntityInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                    // SetValues copies scalar properties only, so the fee collection is reconciled
                    // separately below.
                    this._dbContext.Entry(entityInDB).CurrentValues.SetValues(entity);
                }
                //Do item level database related stuff
                List<CheckRequestTypeFee> CheckRequestTypeFeesChild = entityInDB.CheckRequestTypeFees.ToList();
                // The stored fees are copied to a list first, so removals inside the loop don't
                // change the collection being iterated, and the same snapshot later shows which
                // incoming fees are new. Example: with stored {5, 7} and incoming {5, 9}, fee 5 is
                // updated if Dirty, fee 7 is removed with a Deleted audit, and fee 9 is added.
                foreach (var CheckRequestTypeFeeInDB in CheckRequestTypeFeesChild)
                {
                    
                    // SingleOrDefault throws if the incoming list holds two fees with this stored
                    // Id; no match means the caller dropped the fee.
                    var CheckRequestTypeFee = entity.CheckRequestTypeFees.SingleOrDefault(i => i.Id == CheckRequestTypeFeeInDB.Id);
                    if (CheckRequestTypeFee != null)
                    {
                        // A matched fee whose Dirty is false is left as stored, with no stamp and
                        // no audit.
                        if (CheckRequestTypeFee.Dirty)
                        {
                            CheckRequestTypeFee.ModifyByUserId = _loggedinUserId;
                            // Fees take the timestamp captured at the start, so all child stamps
                            // and audits in one call share it.
                            CheckRequestTypeFee.ModifyDate = dateTime;
                            if (CheckRequestTypeFee.CreateDate == DateTime.MinValue)
                            {
                                CheckRequestTypeFee.CreateDate = CheckRequestTypeFee.ModifyDate.Value;
                            }
                            if (CheckRequestTypeFee.CreateByUserId == 0)
                            {
                                CheckRequestTypeFee.CreateByUserId = CheckRequestTypeFee.ModifyByUserId.Value;
                            }
                            CheckRequestTypeFee.Dirty = false;
                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name))
                            {
                                var audit = new Audit();
                                audit.TableId = CheckRequestTypeFee.Id;
                                audit.TableName = ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name;
                                audit.Action = "Modified";
                                audit.CreateByUserId = this._loggedinUserId;
                                audit.CreateDate = dateTime;
                                audit.ModifyByUserId = this._loggedinUserId;
                                audit.ModifyDate = dateTime;
                                audit.NewValue = FastSerialize.SerializeObject(CheckRequestTypeFee, ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name,TypeAccessor.Create(CheckRequestTypeFee.GetType()));
                                // When the tracked row is the edited instance itself, its stored values come from the entry.
                                CheckRequestTypeFee oldCheckRequestTypeFeeInDB = ReferenceEquals(CheckRequestTypeFeeInDB, CheckRequestTypeFee) && this._dbContext.Entry(CheckRequestTypeFeeInDB).State != EntityState.Added ? (CheckRequestTypeFee)this._dbContext.Entry(CheckRequestTypeFeeInDB).OriginalValues.ToObject() : CheckRequestTypeFeeInDB;
                                // For a fee whose entry is in the Added state there are no
                                // original values, so the instance itself is serialized as the old
                                // image.
                                audit.OldValue = FastSerialize.SerializeObject(oldCheckRequestTypeFeeInDB, ObjectContext.GetObjectType(oldCheckRequestTypeFeeInDB.GetType()).Name,TypeAccessor.Create(oldCheckRequestTypeFeeInDB.GetType()));
                                _dbContext.Audits.Add(audit);
                            }
                            // Writes the fee's new scalar values onto the tracked child row.
                            this._dbContext.Entry(CheckRequestTypeFeeInDB).CurrentValues.SetValues(CheckRequestTypeFee);
                        }
                    }
                    else
                    {
                        // Removing through the DbSet marks the stored fee as deleted. Its audit
                        // serializes the tracked row, which still holds the stored values.
                        this._dbContext.CheckRequestTypeFees.Remove(CheckRequestTypeFeeInDB);
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CheckRequestTypeFeeInDB.GetType()).Name))
                        {
                            var audit = new Audit();
                            audit.TableId = CheckRequestTypeFeeInDB.Id;
                            audit.TableName = ObjectContext.GetObjectType(CheckRequestTypeFeeInDB.GetType()).Name;
                            audit.Action = "Deleted";
                            audit.CreateByUserId = this._loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = this._loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.OldValue = FastSerialize.SerializeObject(CheckRequestTypeFeeInDB, ObjectContext.GetObjectType(CheckRequestTypeFeeInDB.GetType()).Name,TypeAccessor.Create(CheckRequestTypeFeeInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                    }
                }
                //Do added item
                foreach (var CheckRequestTypeFee in entity.CheckRequestTypeFees)
                {
                    // A fee counts as added when its Id is not among the stored fees. Its create
                    // stamps are always overwritten here, unlike the Dirty path above, which keeps
                    // create stamps that are already set.
                    if (!CheckRequestTypeFeesChild.Any(i => i.Id == CheckRequestTypeFee.Id))
                    { //added item
                        CheckRequestTypeFee.ModifyByUserId = _loggedinUserId;
                        CheckRequestTypeFee.ModifyDate = dateTime;
                        CheckRequestTypeFee.CreateDate = CheckRequestTypeFee.ModifyDate.Value;
                        CheckRequestTypeFee.CreateByUserId = CheckRequestTypeFee.ModifyByUserId.Value;
                        CheckRequestTypeFee.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name))
                        {
                            var audit = new Audit();
                            // Added fees are queued on NeedToSaveAudits with a reference to the
                            // fee, as in Add, not added directly to Audits.
                            audit.NeedToSave = CheckRequestTypeFee;
                            audit.TableId = CheckRequestTypeFee.Id;
                            audit.TableName = ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name;
                            audit.Action = "Added";
                            audit.CreateByUserId = this._loggedinUserId;
                            audit.CreateDate = dateTime;
                            audit.ModifyByUserId = this._loggedinUserId;
                            audit.ModifyDate = dateTime;
                            audit.NewValue = FastSerialize.SerializeObject(CheckRequestTypeFee, ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name,TypeAccessor.Create(CheckRequestTypeFee.GetType()));
                            _dbContext.NeedToSaveAudits.Add(audit);
                        }
                        // Adding the fee to the tracked parent's collection lets EF insert it
                        // under this parent on save.
                        entityInDB.CheckRequestTypeFees.Add(CheckRequestTypeFee);
                    }
                }
        }
        public void Delete(CheckRequestType entity)
        {
           
               // The fees are loaded with the parent, so they are tracked when the parent is
               // removed. Only the parent gets an audit row here, and First throws for an unknown
               // Id.
               var entityInDB = _dbContext.CheckRequestTypes.Include(t => t.CheckRequestTypeFees).First(t => (t.Id == entity.Id));
                this._dbContext.CheckRequestTypes.Remove(entityInDB);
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
                    // The old image comes from the caller's instance, not from the loaded
                    // entityInDB.
                    audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name,TypeAccessor.Create(entity.GetType()));
                    _dbContext.Audits.Add(audit);
                }
        }
        public void Add(CheckRequestType entity)
        {
            
                // One timestamp is shared by the parent's stamps, every fee's stamps and all
                // queued audits.
                var dateTime = _dbContext.GetCurrentDateTime();
                entity.CreateByUserId = _loggedinUserId;
                entity.CreateDate = dateTime;
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = entity.CreateDate;
                entity.Dirty = false;
                // Each incoming fee is stamped and its audit queued before the parent is added, so
                // the fee audits come before the parent's in NeedToSaveAudits.
                foreach (var CheckRequestTypeFee in entity.CheckRequestTypeFees)
                { //added item
                    CheckRequestTypeFee.ModifyByUserId = _loggedinUserId;
                    CheckRequestTypeFee.ModifyDate = dateTime;
                    CheckRequestTypeFee.CreateDate = CheckRequestTypeFee.ModifyDate.Value;
                    CheckRequestTypeFee.CreateByUserId = CheckRequestTypeFee.ModifyByUserId.Value;
                    CheckRequestTypeFee.Dirty = false;
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name))
                    {
                        var audit = new Audit();
                        audit.NeedToSave = CheckRequestTypeFee;
                        audit.TableId = CheckRequestTypeFee.Id;
                        audit.TableName = ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = this._loggedinUserId;
                        audit.CreateDate = dateTime;
                        audit.ModifyByUserId = this._loggedinUserId;
                        audit.ModifyDate = dateTime;
                        audit.NewValue = FastSerialize.SerializeObject(CheckRequestTypeFee, ObjectContext.GetObjectType(CheckRequestTypeFee.GetType()).Name,TypeAccessor.Create(CheckRequestTypeFee.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                }
                // DbSet.Add places the whole graph, the parent and the fees still in its
                // collection, in the Added state.
                _dbContext.CheckRequestTypes.Add(entity);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    var audit = new Audit();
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
        public CheckRequestType ById(Int64 Id)
        {
           
                // A missing Id returns null. Otherwise the parent and each of its fees are marked
                // clean before UpdateDBCopy runs.
                var entity = _dbContext.CheckRequestTypes.Include(t => t.CheckRequestTypeFees).FirstOrDefault(t => (t.Id == Id));
                if (entity != null)
                {
                    entity.Dirty = false;
                }
                else
                {
                    return null;
                }
                foreach (var CheckRequestTypeFee in entity.CheckRequestTypeFees)
                {
                    CheckRequestTypeFee.Dirty = false;
                }
                entity.UpdateDBCopy();
                return entity;
        }

        public CheckRequestType ByIdWithNoLock(long id)
        {
            // Wraps ById, which includes the fees, in a ReadUncommitted transaction. An exception
            // rolls it back and is rethrown, and the finally block calls CommitTransaction.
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
