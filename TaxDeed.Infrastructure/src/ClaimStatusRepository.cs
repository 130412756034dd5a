/*
 * Stages inserts, updates and deletes of ClaimStatus rows on a shared Entity Framework context.
 * When the context says the ClaimStatus table is audited, each change also queues an Audit entry
 * holding serialized values. Every write stamps the user id set by Init, so Init has to come
 * first. Loading clears Dirty, and Modify only writes entities that have Dirty set again. No
 * SaveChanges call happens here; staged changes wait on the context reachable through UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using System.Transactions;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ClaimStatusRepository : IClaimStatusRepository
    {
        /// <summary>
        /// Shared context doing change tracking, time lookup and the audit-table check; UnitofWork
        /// exposes this same object.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// Defaults to 0 until Init; used for CreateByUserId, ModifyByUserId and audit user
        /// columns.
        /// </summary>
        private long _loggedinUserId;

        public ClaimStatusRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        public IUnitofWork UnitofWork { get { return _dbContext; } }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }
        public List<ClaimStatus> GetAll()
        {
           // Pulls every row; resetting Dirty means none of them is written by Modify until a
           // caller marks it changed.
           List<ClaimStatus> claimsStatus = _dbContext.ClaimStatus.ToList();
            foreach (ClaimStatus c in claimsStatus)
            { c.Dirty = false; }
            return claimsStatus;
        }
        public void Modify(ClaimStatus entity)
        {
           // Feeds only the audit timestamps; the entity's ModifyDate is taken from a separate
           // clock call below.
           DateTime currentDateTime = _dbContext.GetCurrentDateTime();

            ClaimStatus dbCopy;
            // Finds the tracked row that receives the new values; without a DBSynch snapshot it
            // queries by Id, and First throws for an unknown Id.
            if (entity.DBSynch == null)
            {
                dbCopy = _dbContext.ClaimStatus.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.ClaimStatus.Local.Any(e => e.Id == entity.Id))
            {
                // Nothing with this Id is tracked, so attaching the snapshot makes it the
                // unchanged original without a database query, and SetValues flags only differing
                // properties.
                _dbContext.ClaimStatus.Attach(entity.DBSynch);
                dbCopy = entity.DBSynch;
            }
            else if (entity.DontResetDBSynch)
            {
                // Already tracked and DontResetDBSynch is set, so the snapshot object is used
                // directly, with no attach or query.
                dbCopy = entity.DBSynch;
            }
            else
            {
                // With a row of this Id already tracked, the tracking query resolves to that
                // instance, possibly the entity itself.
                dbCopy = _dbContext.ClaimStatus.First(t => t.Id == entity.Id);
            }

            // When Dirty is false nothing is stamped, audited or copied, although the lookup above
            // has already run.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Fills missing creation stamps, e.g. CreateByUserId of 0 becomes the modifying
                // user; the casts are sound because the values were just assigned.
                if (entity.CreateDate == DateTime.MinValue)
                { entity.CreateDate = (DateTime)entity.ModifyDate; }
                if (entity.CreateByUserId == 0)
                { entity.CreateByUserId = (long)entity.ModifyByUserId; }
                // Reset before auditing so a repeat Modify on the same unchanged object is a
                // no-op.
                entity.Dirty = false;
                // Proxy types are mapped to their entity type, so NeedToAuditTable and TableName
                // see the entity name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                     audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    // Taken after the stamping, so NewValue reflects the new ModifyDate and
                    // ModifyByUserId.
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // OldValue is serialized before SetValues runs below, so it holds the values
                    // before this change.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ClaimStatus oldDbCopy = ReferenceEquals(dbCopy, entity) && entity.DBSynch != null ? entity.DBSynch : dbCopy;
                    audit.OldValue = FastSerialize.SerializeObject(oldDbCopy, ObjectContext.GetObjectType(oldDbCopy.GetType()).Name, TypeAccessor.Create(oldDbCopy.GetType()));
                    _dbContext.Audits.Add(audit);

                }
                // Writes the entity's scalar values into the tracked row, which is how the update
                // reaches the context.
                _dbContext.Entry(dbCopy).CurrentValues.SetValues(entity);

            }

        }
        public void Delete(ClaimStatus entity)
        {
            // Loads the tracked row by Id to remove it; First throws if the Id is not found.
            var dbCopy = _dbContext.ClaimStatus.First(t => t.Id == entity.Id);
            _dbContext.ClaimStatus.Remove(dbCopy);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime currentDateTime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                // The audit carries only OldValue, serialized from the caller's object instead of
                // the loaded row.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.Audits.Add(audit);
            }

        }
        public void Add(ClaimStatus entity)
        {       
            DateTime currentDateTime = _dbContext.GetCurrentDateTime();
            // One timestamp serves both creation and modification, so CreateDate equals ModifyDate
            // on a new row.
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            // Starts clean, so Modify leaves it alone until a caller flags a change.
            entity.Dirty = false;
            _dbContext.ClaimStatus.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // This audit is queued on NeedToSaveAudits with a reference to the entity, unlike
                // the Modify and Delete audits.
                audit.NeedToSave = entity as ICoreLib;
               
                //this may not be set
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                // Serialized before saving, so database-generated insert values are not part of
                // NewValue.
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }

        }
         public ClaimStatus ById(long Id)
         {
            // A missing Id yields null here, whereas Modify and Delete throw.
            var claimStatus = _dbContext.ClaimStatus.FirstOrDefault(t => t.Id == Id);
            if (claimStatus != null)
                claimStatus.Dirty = false;
            else
                return null;
	         claimStatus.UpdateDBCopy();
            return claimStatus;
         }

        public ClaimStatus ByIdWithNoLock(long id)
        {
            // Asks for ReadUncommitted isolation, so the read neither waits on other transactions'
            // locks nor hides their uncommitted rows.
            var transScope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }

            catch (Exception)
            {
                _dbContext.RollBackTransaction(transScope);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(transScope);
            }
        }

        
    }

}
