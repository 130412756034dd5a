/*
 * Reads and writes CheckRequestQueueApproval rows through a shared IDBContext, stamping creator
 * and modifier user ids and dates and queuing Audit rows for the tables that NeedToAuditTable
 * selects. Init must run first, since every stamp and audit uses the user id it stores. Reads
 * clear Dirty, so a later Modify copies values only when the caller has flagged the entity as
 * changed. Modify compares against the DBSynch snapshot or a row loaded from the context. Changes
 * are only staged in the context here, and callers reach them through the UnitofWork property.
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
    public class CheckRequestQueueApprovalRepository : ICheckRequestQueueApprovalRepository
    {
        /// <summary>
        /// Shared context; the same object is also handed out as the unit of work.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init is called, so stamps and audits written before then carry user id 0.
        /// </summary>
        private long _loggedinUserId;

        public CheckRequestQueueApprovalRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the context itself, so callers get the unit of work that holds this repository's
        /// staged changes.
        /// </summary>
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
        /// Loads every row and clears Dirty on each, so Modify on an untouched row copies nothing
        /// and writes no audit.
        /// </summary>
        public List<CheckRequestQueueApproval> GetAll()
        {
            var all = _dbContext.CheckRequestQueueApprovals.ToList();

            //This is to show the audit windows how to comapre an original copy with new entity
            foreach (var entity in all)
                entity.Dirty = false;

            return all;
        }


        /// <summary>
        /// Picks which tracked instance receives the new values. Then, only if Dirty is set, it
        /// stamps the entity, writes a Modified audit and copies the values onto that instance. The
        /// audit dates use dtCurrentDate, while ModifyDate takes a second clock reading.
        /// </summary>
        public void Modify(CheckRequestQueueApproval entity)
        {
            var entityType = ObjectContext.GetObjectType(entity.GetType());

            DateTime dtCurrentDate = _dbContext.GetCurrentDateTime(); 

            //This is helpful for UOW we can track in the original copy if the code really update the code
             CheckRequestQueueApproval dbEntityCopy = entity.DBSynch;
            // With no snapshot, the row is loaded by Id; First throws if no row has that Id.
            if (dbEntityCopy == null)
            {
                dbEntityCopy = _dbContext.CheckRequestQueueApprovals.First(t => t.Id == entity.Id);

            }
            else if (!_dbContext.CheckRequestQueueApprovals.Local.Any(e => e.Id == entity.Id))
            {
                //Attach  the DB copy
                _dbContext.CheckRequestQueueApprovals.Attach(dbEntityCopy);
            }
            else if (!entity.DontResetDBSynch)
            {
                // A snapshot exists and an instance with this Id is already tracked. Re-querying
                // returns that tracked instance, unless DontResetDBSynch says to keep the
                // snapshot.
                dbEntityCopy = _dbContext.CheckRequestQueueApprovals.First(t => t.Id == entity.Id);
            }

            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // CreateDate and CreateByUserId are filled only when unset (MinValue or 0), so a
                // row read from the database keeps its creator.
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = (DateTime)entity.ModifyDate;
                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = (long)entity.ModifyByUserId;

                // Cleared before the audit and the copy, so a second Modify call with no new edits
                // does nothing.
                entity.Dirty = false;

                if (_dbContext.NeedToAuditTable(entityType.Name))
                {
                    // OldValue prefers the DBSynch snapshot over the loaded row. Both are
                    // serialized before SetValues below changes the tracked instance.
                    Audit modifyAudit = new Audit
                    {
                        TableId = entity.Id,
                        TableName = entityType.Name,
                        Action = "Modified",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = dtCurrentDate,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = dtCurrentDate,
                        NewValue = FastSerialize.SerializeObject(entity, entityType.Name, TypeAccessor.Create(entity.GetType())),
                        OldValue = FastSerialize.SerializeObject(entity.DBSynch ?? dbEntityCopy, entityType.Name, TypeAccessor.Create((entity.DBSynch ?? dbEntityCopy).GetType()))
                    };
                    _dbContext.Audits.Add(modifyAudit);
                }


                // Copies the caller's scalar values onto the tracked instance, which is the object
                // the context saves from.
                _dbContext.Entry(dbEntityCopy).CurrentValues.SetValues(entity);
            }

        }

        /// <summary>
        /// Removes the row loaded by Id (First throws if it is missing) and audits the caller's
        /// entity values rather than the loaded row's.
        /// </summary>
        public void Delete(CheckRequestQueueApproval entity)
        {
            CheckRequestQueueApproval dbEntity = _dbContext.CheckRequestQueueApprovals.First(t => t.Id == entity.Id);
            //delete
            _dbContext.CheckRequestQueueApprovals.Remove(dbEntity);

            var entityType = ObjectContext.GetObjectType(entity.GetType());
            if (_dbContext.NeedToAuditTable(entityType.Name))
            {
                var deleteDate = _dbContext.GetCurrentDateTime();
                Audit deleteAudit = new Audit
                {
                    TableId = entity.Id,
                    TableName = entityType.Name,
                    Action = "Deleted",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = deleteDate,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = deleteDate,
                    OldValue = FastSerialize.SerializeObject(entity, entityType.Name, TypeAccessor.Create(entity.GetType())),
                };
                _dbContext.Audits.Add(deleteAudit);
            }


        }

        /// <summary>
        /// One clock reading stamps creator and modifier, so CreateDate equals ModifyDate; then the
        /// row is added to the context. Its audit holds the entity in NeedToSave and goes to
        /// NeedToSaveAudits, not Audits, with TableId taken from whatever Id the entity has now.
        /// </summary>
        public void Add(CheckRequestQueueApproval entity)
        {
            var dt = _dbContext.GetCurrentDateTime(); entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = dt;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;

            entity.Dirty = false;

            ////attach the entity
            _dbContext.CheckRequestQueueApprovals.Add(entity);

            var newEntityType = ObjectContext.GetObjectType(entity.GetType());
            if (_dbContext.NeedToAuditTable(newEntityType.Name))
            {
                Audit addAudit = new Audit
                {
                    NeedToSave = entity,

                    TableId = entity.Id,
                    TableName = newEntityType.Name,
                    Action = "Added",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = dt,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = dt,
                    NewValue = FastSerialize.SerializeObject(entity, newEntityType.Name, TypeAccessor.Create(entity.GetType())),
                };
                _dbContext.NeedToSaveAudits.Add(addAudit);
            }

        }

        /// <summary>
        /// Returns null when no row has the Id. Otherwise it clears Dirty before UpdateDBCopy, so
        /// later Modify calls start from an unflagged entity.
        /// </summary>
        public CheckRequestQueueApproval ById(long Id)
        {
            var entity = _dbContext.CheckRequestQueueApprovals.FirstOrDefault(t => t.Id == Id);
            if (entity != null)
                entity.Dirty = false;
            else
                return null;

            //update the copy of the object tells that we pull the original copy from DB.
            entity.UpdateDBCopy();

            return entity;
        }

        public CheckRequestQueueApproval ByIdWithNoLock(long id)
        {
            // Runs ById inside a ReadUncommitted transaction; an exception rolls the transaction
            // back and is rethrown.
            var transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);

            try
            {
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
    }
}
