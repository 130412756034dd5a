/*
 * Keeps UserPreference rows in a shared IDBContext, staging adds, edits and removals, and writes
 * Audit entries when the context marks the table for auditing. Init must supply the acting user
 * before any write, since every write stamps it. Loaded entities start with Dirty cleared, and
 * Modify only copies values while Dirty is set. Committing is left to the caller through
 * UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Data.Entity;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Data.Entity.Core.Objects;

namespace TaxDeed.Infrastructure.Repositories
{
    public class UserPreferenceRepository : IUserPreferenceRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Defaults to 0 when Init was never called, and that 0 is what gets stamped.
        /// </summary>
        private long _loggedinUserId;

        public UserPreferenceRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        #region IUserPreferenceRepository Members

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
        /// Clears Dirty on each loaded preference. UpdateDBCopy is not called here, unlike in ById.
        /// </summary>
        public List<UserPreference> GetAll()
        {
            var results=_dbContext.UserPreferences.ToList();
            foreach (UserPreference item in results)
                item.Dirty=false;
            return results;
        }

        /// <summary>
        /// Applies an edited entity to the row the context tracks for its Id only when Dirty is
        /// true. Otherwise no values change, though an untracked snapshot may still get attached.
        /// </summary>
        public void Modify(UserPreference entity)
        {
           var currentDateTime = _dbContext.GetCurrentDateTime();
           // Without a DBSynch snapshot, the tracked row is loaded by Id, and First throws when
           // none exists.
           var originalItem=entity.DBSynch;
            if (originalItem == null)
                originalItem = _dbContext.UserPreferences.First(t => t.Id == entity.Id);
            else
            {
                // Attaching happens only when no entity with that Id is tracked, since Entity
                // Framework refuses two instances with one key. A tracked row is refetched unless
                // DontResetDBSynch is set.
                if (!_dbContext.UserPreferences.Local.Any(e => e.Id == entity.Id))
                    _dbContext.UserPreferences.Attach(originalItem);
                else if (!entity.DontResetDBSynch)
                    originalItem = _dbContext.UserPreferences.First(t => t.Id == entity.Id);
            }

            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Missing create data is backfilled from the modify stamp. For example, CreateDate
                // at DateTime.MinValue takes the new ModifyDate.
                if(entity.CreateDate==DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                entity.Dirty = false;
                // GetObjectType turns a proxy type into the real entity type, so the table name
                // matches the entity class.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // When the tracked row is the edited entity itself, the snapshot holds the previous values.
                    var oldItem = ReferenceEquals(originalItem, entity) && entity.DBSynch != null ? entity.DBSynch : originalItem;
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
                        OldValue =  FastSerialize.SerializeObject(oldItem,ObjectContext.GetObjectType(oldItem.GetType()).Name,TypeAccessor.Create(oldItem.GetType()))
                    };
                    _dbContext.Audits.Add(audit);
                }
                // Copies the entity's scalar values into the tracked row, which is then saved as
                // modified on the next commit.
                _dbContext.Entry(originalItem).CurrentValues.SetValues(entity);
            }
        }

        /// <summary>
        /// Throws from First if the Id has no row. OldValue is serialized from the passed entity
        /// rather than the removed row, and NewValue stays empty.
        /// </summary>
        public void Delete(UserPreference entity)
        {
            var entityRef = _dbContext.UserPreferences.First(t => t.Id == entity.Id);
            _dbContext.UserPreferences.Remove(entityRef);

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
        /// Sets create and modify to the Init user and the same timestamp, replacing caller values.
        /// </summary>
        public void Add(UserPreference entity)
        {
            var currentDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.UserPreferences.Add(entity);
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
                // Insert audits are queued in NeedToSaveAudits with the entity kept in NeedToSave,
                // and their TableId is read before saving.
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }
        /// <summary>
        /// Gives null when the Id is absent. A found entity has Dirty cleared and UpdateDBCopy
        /// called before it is returned.
        /// </summary>
        public UserPreference ById(long Id)
        {
            var entity = _dbContext.UserPreferences.Where(t => t.Id == Id).FirstOrDefault();
            if (entity != null)
                entity.Dirty = false;
            else return null;
            entity.UpdateDBCopy();
            return entity;
        }
        /// <summary>
        /// Wraps ById in a ReadUncommitted scope so the lookup is not blocked by other
        /// transactions' locks, at the cost of possibly reading uncommitted rows. A failure rolls
        /// back and rethrows.
        /// </summary>
        public UserPreference ByIdWithNoLock(long id)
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
