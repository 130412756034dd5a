/*
 * Reads, adds, changes and removes Status rows through a shared IDBContext. When the context says
 * the Status table is audited, each change also queues an Audit record with serialized before and
 * after values. Init must run first: the stored user id stamps every create, modify and audit
 * field, and stays 0 otherwise. ById and GetAll clear Dirty, and Modify writes and audits only
 * entities whose Dirty flag is set again. Nothing is saved here; changes and audits stay in the
 * context until the caller commits through UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class StatusRepository : IStatusRepository
    {
        IDBContext _dbContext;

		/// <summary>
		/// User id written into CreateByUserId, ModifyByUserId and audit rows; the default 0 is
		/// used until Init sets it.
		/// </summary>
		long _loggedinUserId;

        public StatusRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        #region IStatusRepository

        /// <summary>
        /// Returns the same context the changes were staged in, so committing through it is what
        /// persists them.
        /// </summary>
        public IUnitofWork UnitofWork { get { return _dbContext; } }
        public void Init(long loggedinUserId)
        {
			_loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        public List<Status> GetAll()
        {
            // Dirty is cleared on each loaded row, so a later Modify ignores the row unless the
            // caller marks it changed again.
            var entities = _dbContext.Status.ToList<Status>();
            foreach (var entity in entities)
            {
                entity.Dirty = false;
            }
            return entities;
        }
		public void Modify(Status entity)
        {
            // Read once and used for the audit timestamps; ModifyDate below reads the clock again,
            // so the two can differ slightly.
            var CurrentDateTime = _dbContext.GetCurrentDateTime();
                Status originalCopy = entity.DBSynch;
                // Chooses the tracked instance that SetValues will overwrite; with no DBSynch the
                // row is queried by Id, and First throws if no row has that Id.
                if (originalCopy == null)
                {
                    //If DBSynch is not set, we shouldn't trust that the EF has the unmodified state
                    originalCopy = _dbContext.Status.First(t => t.Id == entity.Id);
                }
                else
                {
                    // A DBSynch copy that the context does not yet track is attached, making it
                    // the tracked original for this Id.
                    if (!_dbContext.Status.Local.Any<Status>(e => e.Id == entity.Id))
                    {
                        _dbContext.Status.Attach(originalCopy);
                    }
                    else
                    {
                        // When the Id is already tracked, the query returns that tracked instance,
                        // which may be the passed entity itself; DontResetDBSynch keeps DBSynch
                        // instead.
                        if (!entity.DontResetDBSynch)
                            originalCopy = _dbContext.Status.First(t => t.Id == entity.Id);
                    }
                }
                    

                // Only a Dirty entity is stamped, audited and copied; otherwise no values change.
                if (entity.Dirty)
                {
                    entity.ModifyByUserId = _loggedinUserId;
                    entity.ModifyDate = _dbContext.GetCurrentDateTime();
                    // Backfills creation fields left unset; e.g. after Init(42), an entity with
                    // CreateByUserId 0 ends with both ModifyByUserId and CreateByUserId at 42.
                    if (entity.CreateDate == DateTime.MinValue) entity.CreateDate = entity.ModifyDate.Value;
                    if (entity.CreateByUserId == 0) entity.CreateByUserId = entity.ModifyByUserId.Value;
                    entity.Dirty = false;
                    // GetObjectType maps an Entity Framework proxy type back to the entity class,
                    // so the audit check and TableName use the class name.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                    {
                        // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                        Status oldOriginalCopy = ReferenceEquals(originalCopy, entity) && entity.DBSynch != null ? entity.DBSynch : originalCopy;
                        Audit audit = new Audit()
                        {
                            TableId = entity.Id,
                            TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                            Action = "Modified",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = CurrentDateTime,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = CurrentDateTime,
                            NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
                            OldValue = FastSerialize.SerializeObject(oldOriginalCopy, ObjectContext.GetObjectType(oldOriginalCopy.GetType()).Name, TypeAccessor.Create(oldOriginalCopy.GetType()))
                        };
                        _dbContext.Audits.Add(audit);
                    }
                    // Copies the entity's property values onto the tracked originalCopy so the
                    // context records the change; it must follow the audit, or OldValue would
                    // already show the new values.
                    _dbContext.Entry(originalCopy).CurrentValues.SetValues(entity);
                }
        }

		public void Delete(Status entity)
        {
                // The tracked row loaded by Id is removed, not the passed instance; First throws
                // if no row has that Id.
                Status original = _dbContext.Status.First(t => t.Id == entity.Id);
                _dbContext.Status.Remove(original);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit()
                    {
                        TableId = entity.Id,
                        TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                        Action = "Deleted",
                    };
                    var CurrentDateTime = _dbContext.GetCurrentDateTime();
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    // OldValue is serialized from the caller's instance, not the loaded row, and
                    // no NewValue is set.
                    audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    _dbContext.Audits.Add(audit);
            }
        }

		public void Add(Status entity)
        {
                var CurrentDateTime = _dbContext.GetCurrentDateTime();
                entity.CreateByUserId = _loggedinUserId;
                entity.CreateDate = CurrentDateTime;
                entity.ModifyByUserId = _loggedinUserId;
                // Create and modify stamps share one clock reading, so a new row's ModifyDate
                // equals its CreateDate.
                entity.ModifyDate = entity.CreateDate;
                entity.Dirty = false;
                _dbContext.Status.Add(entity);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // Unlike Modify and Delete, this audit goes to NeedToSaveAudits and keeps the
                    // entity in NeedToSave; TableId is read before any save, so it holds whatever
                    // Id the entity has now.
                    Audit audit = new Audit()
                    {
                        NeedToSave = entity,
                        TableId = entity.Id,
                        TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                        Action = "Added",
                    };
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }        

		public Status ById(long Id)
        {
                // No match returns null; a found row has Dirty cleared and UpdateDBCopy called
                // before it is returned.
                Status entity = _dbContext.Status.FirstOrDefault(t => t.Id == Id);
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

        public Status ByIdWithNoLock(long id)
        {
            // ReadUncommitted lets ById see rows other transactions have not committed and not
            // wait on their locks.
            TransactionScope transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                // The result is computed here before the finally block calls CommitTransaction; an
                // exception is rolled back and rethrown with its stack intact.
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(transaction);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(transaction);
            }
        }
        #endregion
    }
}
