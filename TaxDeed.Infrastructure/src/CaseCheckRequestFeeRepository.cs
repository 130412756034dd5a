/*
 * Loads, stamps and audits CaseCheckRequestFee rows over an injected IDBContext that UnitofWork
 * also exposes. Init supplies the user id written into entities and audits, so it has to run
 * before Add, Modify or Delete. GetAll and ById clear Dirty; Modify then stamps, audits and copies
 * values only for entities still marked Dirty. Modify and Delete put their audits in Audits, while
 * Add puts its audit in NeedToSaveAudits with a link to the new entity. Nothing here calls a save,
 * so every change waits in the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using System.Transactions;
using System.Data.Entity.Core.Objects;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
    public class CaseCheckRequestFeeRepository : ICaseCheckRequestFeeRepository
    {
        /// <summary>
        /// Shared by all methods and returned as UnitofWork, so callers get the same context this
        /// repository tracks changes in.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// Only Init writes this; before Init it is 0, and that 0 is what gets stamped.
        /// </summary>
        private long _loggedinUserId;
        public CaseCheckRequestFeeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        public List<CaseCheckRequestFee> GetAll()
        {
            // Dirty is cleared on each loaded row, so Modify leaves an unedited row untouched.
            var list = _dbContext.CaseCheckRequestFees.ToList();
            foreach (var each in list)
            {
                each.Dirty = false;
            }
            return list;
        }

        /// <summary>
        /// Resolves which instance EF should update, then, for a Dirty entity only, fills stamps,
        /// adds an Audit and pushes the entity's values into that instance.
        /// </summary>
        public void Modify(CaseCheckRequestFee entity)
        {
            DateTime now =_dbContext.GetCurrentDateTime();
            CaseCheckRequestFee synDbEntity = entity.DBSynch;
            if (synDbEntity == null)
            {
                // No DBSynch: the row is fetched by Id, and First throws InvalidOperationException
                // when none matches.
                synDbEntity = _dbContext.CaseCheckRequestFees.First(t=>t.Id == entity.Id);
            }
            else if (!(from ld in _dbContext.CaseCheckRequestFees.Local where ld.Id == entity.Id select ld).Any())
            {
                // Attaching happens only when nothing local has this Id; attaching a second
                // instance with a key already tracked would throw.
                _dbContext.CaseCheckRequestFees.Attach(synDbEntity);
            }
            else if (!entity.DontResetDBSynch)
            {
                // A local row with this Id exists; unless DontResetDBSynch is set, the tracked
                // instance is used rather than DBSynch.
                synDbEntity = _dbContext.CaseCheckRequestFees.First(t => t.Id == entity.Id);
            }
            
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Entities with no creation stamps (CreateDate at DateTime.MinValue,
                // CreateByUserId 0) get the modify user and time just assigned.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if(entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                entity.Dirty = false;

                // GetObjectType strips an EF proxy type, so the audit flag and TableName use the
                // entity class name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    var audit = new Domain.Entities.Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = now;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = now;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    CaseCheckRequestFee oldSynDbEntity = ReferenceEquals(synDbEntity, entity) && entity.DBSynch != null ? entity.DBSynch : synDbEntity;
                    // The old value here is the chosen object's current properties, not EF's
                    // OriginalValues. Example: DBSynch is set, a local row with the Id exists, and
                    // the re-query returns entity itself; serializing it would repeat the new
                    // values, so DBSynch is used. With DBSynch null, synDbEntity is serialized as
                    // it is.
                    audit.OldValue = FastSerialize.SerializeObject(oldSynDbEntity, ObjectContext.GetObjectType(oldSynDbEntity.GetType()).Name, TypeAccessor.Create(oldSynDbEntity.GetType()));
                    _dbContext.Audits.Add(audit);
                }
                
                // This must follow both serializations; after it, the tracked row carries the new
                // values, and EF flags properties that differ from the originals as modified.
                _dbContext.Entry(synDbEntity).CurrentValues.SetValues(entity);
            }

        }

        public void Delete(CaseCheckRequestFee entity)
        {
            // Throws when no row matches; the audit's old value is serialized from the entity
            // passed in, and no new value is set.
            var toRemoveEntity = _dbContext.CaseCheckRequestFees.First(t => t.Id == entity.Id);
            _dbContext.CaseCheckRequestFees.Remove(toRemoveEntity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Domain.Entities.Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var now = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Any creation and modification stamps the caller set are replaced, all from a single
        /// clock read.
        /// </summary>
        public void Add(CaseCheckRequestFee entity)
        {
            DateTime now = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.CaseCheckRequestFees.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Domain.Entities.Audit();
                // This audit holds a reference to the entity and is queued in NeedToSaveAudits
                // instead of Audits; TableId is entity.Id as it stands before any save.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }
            
        }
        public CaseCheckRequestFee ById(long Id)
        {
            // Returns null for an unknown Id; otherwise Dirty is cleared and UpdateDBCopy runs on
            // the found entity.
            var entity = _dbContext.CaseCheckRequestFees.FirstOrDefault(t=>t.Id == Id);
            if (entity != null)
            {
                entity.Dirty = false;
            }
            else
                return null;

            entity.UpdateDBCopy();
            return entity;
        }

        public CaseCheckRequestFee ByIdWithNoLock(long id)
        {

            // The lookup runs at ReadUncommitted, so it can see rows from transactions that have
            // not yet committed.
            TransactionScope transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return this.ById(id);
            }
            catch (Exception)
            {
                // Any exception rolls the scope back and is rethrown; the finally block calls
                // CommitTransaction after either the return or the rollback.
                _dbContext.RollBackTransaction(transaction);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(transaction);
            }

        }

    }
}
