/*
 * Maintains Redact rows through the shared context: it reads them and stages adds, changes and
 * deletions that the caller commits through UnitofWork. Each write is stamped with the user id
 * from Init and the time from the context. When the context reports the table as audited, the
 * write also records an Audit row with serialized values. Modify reconciles the caller's entity
 * with a tracked row, using the DBSynch snapshot. ById calls UpdateDBCopy on the rows it loads.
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
    public class RedactRepository : IRedactRepository
    {
        #region Constructors and Dependencies
        private IDBContext _dbContext;
        /// <summary>
        /// Written as creator and modifier on every write and audit; stays 0 until Init runs.
        /// </summary>
        private long _loggedinUserId = 0;
        public RedactRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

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
        #endregion

        #region Get Methods
        /// <summary>
        /// Clears Dirty on each loaded row, so Modify writes nothing until the caller changes a
        /// row.
        /// </summary>
        public List<Redact> GetAll()
        {
            List<Redact> redacts = _dbContext.Redacts.ToList();
            foreach (Redact t in redacts)
                t.Dirty = false;
            return redacts;
        }

        #endregion

        #region Modify
        /// <summary>
        /// Chooses the tracked row to update. With no snapshot it loads the row by id (First throws
        /// if the row is gone). With a snapshot the context doesn't track yet, it attaches the
        /// snapshot. With a tracked row and DontResetDBSynch false it loads the row; otherwise it
        /// keeps the snapshot.
        /// </summary>
        public void Modify(Redact entity)
        {
            DateTime currntime = _dbContext.GetCurrentDateTime();

            Redact original = entity.DBSynch;
            if (original == null)
            {
                original = _dbContext.Redacts.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.Redacts.Local.Any(e => e.Id == entity.Id))
            {
                // The attached snapshot becomes the tracked entry, so SetValues below marks only
                // the properties that differ from it.
                _dbContext.Redacts.Attach(original);
            }
            else if (!entity.DontResetDBSynch)
            {
                original = _dbContext.Redacts.First(t => t.Id == entity.Id);
            }

            // Update the values of the entity that was already fetched
            if (entity.Dirty)
            {
                // The creation fields are filled only when unset (MinValue date, user 0), so the
                // original creator and date survive.
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                // Clearing Dirty means a second call with no further edits does nothing.
                entity.Dirty = false;


                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currntime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currntime;

                    audit.NewValue = FastSerialize.SerializeObject(entity,
                                           ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // The old value must be serialized before SetValues below overwrites the
                    // original.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Redact oldOriginal = ReferenceEquals(original, entity) && entity.DBSynch != null ? entity.DBSynch : original;
                    audit.OldValue = FastSerialize.SerializeObject(oldOriginal,
                                           ObjectContext.GetObjectType(oldOriginal.GetType()).Name, TypeAccessor.Create(oldOriginal.GetType()));
                    _dbContext.Audits.Add(audit);
                }
                // will be commited by caller
                _dbContext.Entry(original).CurrentValues.SetValues(entity);

            }
        }
        #endregion

        #region
        /// <summary>
        /// Loads the row by id (First throws if the row is gone) and marks it removed; the audit's
        /// OldValue is serialized from the entity passed in, not from the loaded row.
        /// </summary>
        public void Delete(Redact entity)
        {
            Redact item = _dbContext.Redacts.First(t => t.Id == entity.Id);
            _dbContext.Redacts.Remove(item);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime currntime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currntime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currntime;
                audit.OldValue = FastSerialize.SerializeObject(entity,
                                       ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }
        #endregion

        #region
        /// <summary>
        /// Stamps both creation and modification with the same moment and user, then stages the
        /// insert.
        /// </summary>
        public void Add(Redact entity)
        {
            DateTime currntime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currntime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.Redacts.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // The audit goes to NeedToSaveAudits with a reference to the entity, because the
                // row isn't saved yet and the Id read here predates the insert.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currntime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currntime;
                audit.NewValue = FastSerialize.SerializeObject(entity,
                                       ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }
        #endregion

        #region By Id
        /// <summary>
        /// Returns null if no row has the id; otherwise clears Dirty and calls UpdateDBCopy before
        /// returning the row.
        /// </summary>
        public Redact ById(long Id)
        {
            Redact item = _dbContext.Redacts.FirstOrDefault(t => t.Id == Id);
            if (item != null)
                item.Dirty = false;
            else
                return null;
            item.UpdateDBCopy();
            return item;
        }
        /// <summary>
        /// Runs ById in a read-uncommitted transaction scope. An exception triggers a rollback and
        /// is rethrown, and the finally block calls CommitTransaction on every path, including
        /// after that rollback.
        /// </summary>
        public Redact ByIdWithNoLock(long id)
        {
            TransactionScope cscope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(cscope);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(cscope);
            }
        }
        #endregion

    }
}
