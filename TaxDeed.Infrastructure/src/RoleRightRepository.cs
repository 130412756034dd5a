/*
 * Stages role-right rows in a shared IDBContext and leaves saving to the caller. Reads clear each
 * entity's Dirty flag. Add, Modify and Delete stamp user and time fields and, when the context
 * says the table is audited, queue an Audit record beside the change. Init should be called first,
 * because the user id used for every stamp stays 0 until then. Modify uses the snapshot in DBSynch
 * to pick the instance the context tracks and to take the old audit value. UnitofWork hands back
 * this same context, so committing it saves what these methods staged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using System.Linq.Expressions;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Transactions;


namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// The RoleRight repository
    /// </summary>
    public class RoleRightRepository : IRoleRightRepository
    {
        /// <summary>
        /// Shared with the UnitofWork property; every query and staged change in this class goes
        /// through this one context.
        /// </summary>
        private IDBContext _dbContext;

        /// <summary>
        /// Zero until Init runs; Add, Modify, Delete and their audit rows copy it into their
        /// user-id fields.
        /// </summary>
        private long _loggedinUserId;

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleRightRepository"/> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        public RoleRightRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Gets the unit of work.
        /// </summary>
        /// <value>
        /// The unit of work.
        /// </value>
        public IUnitofWork UnitofWork
        {
            get
            {
                // The context is also the unit of work, so saving through it persists what this
                // repository staged.
                return _dbContext;
            }
        }

        /// <summary>
        /// Initialize the logged userId
        /// </summary>
        /// <param>loggedinUserId</param>    
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Gets the current date time.
        /// </summary>
        /// <returns></returns>
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        public List<RoleRight> GetAll()
        {

            // Loads the whole table; an empty table gives an empty list. Unlike ById, no
            // UpdateDBCopy call is made on these items.
            var ret = _dbContext.RoleRights.ToList();
            foreach (var item in ret)
            {
                item.Dirty = false;
            }
            return ret;


        }

        /// <summary>
        /// Modifies the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void Modify(RoleRight entity)
        {

            // Taken once for the audit row's dates; the entity's own ModifyDate below comes from a
            // separate call.
            var cdate = _dbContext.GetCurrentDateTime();

            // Picks the instance that receives the entity's values at the end. With no snapshot,
            // the stored row is loaded, and First throws if no row has this Id.
            var dbEntityForModificationCheck = entity.DBSynch;
            if (dbEntityForModificationCheck == null)
            {
                dbEntityForModificationCheck = _dbContext.RoleRights.First(t => t.Id == entity.Id);
            }
            else
            {
                // A snapshot the context does not yet track is attached, so that SetValues below
                // writes into a tracked instance.
                if (!_dbContext.RoleRights.Local.Any(e => e.Id == entity.Id))
                {
                    _dbContext.RoleRights.Attach(dbEntityForModificationCheck);
                }
                else
                {
                    // When a row with this Id is already tracked, the query returns that tracked
                    // instance in place of the snapshot, unless DontResetDBSynch keeps the
                    // snapshot.
                    if (!entity.DontResetDBSynch)
                    {
                        dbEntityForModificationCheck = _dbContext.RoleRights.First(t => t.Id == entity.Id);
                    }
                }
            }

            // A clean entity is left untouched: no stamps, no audit and no values copied.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Backfills creation fields left empty. For example, an entity with CreateDate of
                // DateTime.MinValue and CreateByUserId 0 takes this call's ModifyDate and
                // logged-in user id.
                if (entity.CreateDate == DateTime.MinValue) entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0) entity.CreateByUserId = entity.ModifyByUserId.Value;
                entity.Dirty = false;

                // The audit check uses the mapped entity type name, so a runtime proxy type still
                // matches its table.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    TaxDeed.Domain.Entities.Audit auditEntity = new Domain.Entities.Audit();
                    auditEntity.TableId = entity.Id;
                    auditEntity.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    auditEntity.Action = "Modified";
                    auditEntity.CreateByUserId = _loggedinUserId;
                    auditEntity.CreateDate = cdate;
                    auditEntity.ModifyByUserId = _loggedinUserId;
                    auditEntity.ModifyDate = cdate;
                    auditEntity.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its snapshot still holds the stored values.
                    var auditOldEntity = (ReferenceEquals(dbEntityForModificationCheck, entity) && entity.DBSynch != null) ? entity.DBSynch : dbEntityForModificationCheck;
                    auditEntity.OldValue = FastSerialize.SerializeObject(auditOldEntity, ObjectContext.GetObjectType(auditOldEntity.GetType()).Name, TypeAccessor.Create(auditOldEntity.GetType()));
                    _dbContext.Audits.Add(auditEntity);
                }
                // Copies the entity's values onto the tracked instance. This runs after the old
                // value was serialized, so the audit captures those values before they are
                // overwritten.
                _dbContext.Entry(dbEntityForModificationCheck).CurrentValues.SetValues(entity);
            }

        }

        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void Delete(RoleRight entity)
        {
            // Loads the tracked row by Id and removes it. First throws if no row has this Id, so
            // no audit is queued in that case.
            var RoleRight = _dbContext.RoleRights.First(t => t.Id == entity.Id);

            _dbContext.RoleRights.Remove(RoleRight);

            // The old value comes from the passed entity rather than the loaded row, and no new
            // value is set.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                TaxDeed.Domain.Entities.Audit auditEntity = new Domain.Entities.Audit();
                auditEntity.TableId = entity.Id;
                auditEntity.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                auditEntity.Action = "Deleted";
                var cdate = _dbContext.GetCurrentDateTime();
                auditEntity.CreateByUserId = _loggedinUserId;
                auditEntity.CreateDate = cdate;
                auditEntity.ModifyByUserId = _loggedinUserId;
                auditEntity.ModifyDate = cdate;
                auditEntity.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(auditEntity);
            }
        }

        /// <summary>
        /// Adds the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void Add(RoleRight entity)
        {

            // Every stamp is overwritten, so any creation or modification values set by the caller
            // are replaced by this user and time.
            var cdate = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = cdate;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.RoleRights.Add(entity);


            // Unlike Modify and Delete, this audit goes into NeedToSaveAudits and keeps a
            // reference to the entity in NeedToSave; TableId is read from the entity before any
            // save.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                TaxDeed.Domain.Entities.Audit auditEntity = new Domain.Entities.Audit();
                auditEntity.NeedToSave = entity;
                auditEntity.TableId = entity.Id;
                auditEntity.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                auditEntity.Action = "Added";
                auditEntity.CreateByUserId = _loggedinUserId;
                auditEntity.CreateDate = cdate;
                auditEntity.ModifyByUserId = _loggedinUserId;
                auditEntity.ModifyDate = cdate;
                auditEntity.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(auditEntity);
            }
        }

        /// <summary>
        /// Gets the RoleRight by id.
        /// </summary>
        /// <param name="Id">The id.</param>
        /// <returns></returns>
        public RoleRight ById(long Id)
        {
            // Returns null when no row has this Id. For a found row, Dirty is cleared and then
            // UpdateDBCopy runs before the entity is returned.
            var ret = _dbContext.RoleRights.FirstOrDefault(t => t.Id == Id);
            if (ret != null)
                ret.Dirty = false;
            else
                return null;

            ret.UpdateDBCopy();


            return ret;

        }

        /// <summary>
        /// Gets entity by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>Entity</returns>
        public RoleRight ByIdWithNoLock(long id)
        {
            // ReadUncommitted lets this lookup see changes that other transactions have not yet
            // committed.
            var scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);

            try
            {
                // A null result for a missing Id is returned as is, and the finally block still
                // commits the scope.
                return ById(id);
            }
            catch (Exception)
            {
                // Rolls the scope back, then rethrows the original exception with its stack trace
                // kept.
                _dbContext.RollBackTransaction(scope);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(scope);
            }
        }
    }
}
