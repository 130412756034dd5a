/*
 * Reads, adds, changes and deletes ReceiptPayment rows through a shared IDBContext. Create and
 * modify fields are stamped with the context clock and the user id given to Init. When the context
 * reports the table as audited, an Audit row is queued for each change. Init must run before Add,
 * Modify or Delete, or stamps and audits carry user id 0. Nothing is saved here: changes and
 * audits wait on the context, exposed as UnitofWork, until the caller commits it. ById calls
 * UpdateDBCopy on what it loads, so that a later Modify can use DBSynch as its baseline.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using Microsoft.SqlServer.Server;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.Repositories;
using System.Linq;
using System.Linq.Expressions;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Collections.Generic;
using System.Data;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ReceiptPaymentRepository : IReceiptPaymentRepository
    {

        private IDBContext _dbContext;
        /// <summary>
        /// Set only by Init; it keeps the default 0 until then.
        /// </summary>
        private long _loggedinUserId;

        public ReceiptPaymentRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }
        /// <summary>
        /// The same context that queues changes, so committing through this persists everything the
        /// repository did.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }
        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }
        public DateTime GetCurrentDateTime()
        {
            return this._dbContext.GetCurrentDateTime();
        }
        public List<ReceiptPayment> GetAll()
        {
            // Loads the whole table; Dirty is cleared so that passing an untouched row to Modify
            // writes nothing.
            List<ReceiptPayment> values = _dbContext.ReceiptPayments.ToList<ReceiptPayment>();
            foreach (ReceiptPayment obj in values)
                obj.Dirty = false;
            return values;
        }
        public void Modify(ReceiptPayment entity)
        {
            DateTime modifydate = this._dbContext.GetCurrentDateTime();
            // Picks the baseline row. With no DBSynch, the row is loaded from the context, and
            // First throws if it is missing. With DBSynch and no tracked row of that Id, the
            // snapshot is attached so that SetValues can compare against it. With a tracked row
            // and DontResetDBSynch false, the tracked instance is reloaded. Otherwise the snapshot
            // is kept as it is.
            ReceiptPayment origmodel = entity.DBSynch;
            if (origmodel == null)
                origmodel = _dbContext.ReceiptPayments.First(t => t.Id == entity.Id);
            else if (!this._dbContext.ReceiptPayments.Local.Any(e => e.Id == entity.Id))
                this._dbContext.ReceiptPayments.Attach(origmodel);
            else if (!entity.DontResetDBSynch)
            {
                origmodel = _dbContext.ReceiptPayments.First(t => t.Id == entity.Id);
            }

            // Only dirty entities are stamped, audited and copied; clean ones leave the context
            // untouched.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = this._loggedinUserId;
                entity.ModifyDate = this._dbContext.GetCurrentDateTime();
                // Back-fills the create stamps for entities that never went through Add, reusing
                // the modify values set just above.
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                entity.Dirty = false;
                // GetObjectType maps a proxy type to its entity type, so the audit check and
                // TableName use the entity name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit auditObj = new Audit();
                    auditObj.TableId = entity.Id;
                    auditObj.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    auditObj.Action = "Modified";
                    auditObj.CreateByUserId = this._loggedinUserId;
                    // The audit times use modifydate, read at the start, while the entity's
                    // ModifyDate comes from a second clock read, so the two can differ.
                    auditObj.CreateDate = modifydate;
                    auditObj.ModifyByUserId = this._loggedinUserId;
                    auditObj.ModifyDate = modifydate;
                    auditObj.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // The old value comes from origmodel. That is either the caller's DBSynch
                    // snapshot or a fresh row from the context, so what it holds depends on which
                    // branch above was taken.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ReceiptPayment oldOrigmodel = ReferenceEquals(origmodel, entity) && entity.DBSynch != null ? entity.DBSynch : origmodel;
                    auditObj.OldValue = FastSerialize.SerializeObject(oldOrigmodel, ObjectContext.GetObjectType(oldOrigmodel.GetType()).Name, TypeAccessor.Create(oldOrigmodel.GetType()));
                    this._dbContext.Audits.Add(auditObj);
                }

                // Copies the entity's scalar values onto the tracked baseline, which is how the
                // context learns which columns changed.
                this._dbContext.Entry(origmodel).CurrentValues.SetValues(entity);
            }

        }
        public void Delete(ReceiptPayment entity)
        {
            // Loads the tracked instance by Id, since Remove needs it; First throws if no row
            // matches. The audit OldValue below serializes the caller's entity, not this loaded
            // row.
            ReceiptPayment removingObject = this._dbContext.ReceiptPayments.First(t => t.Id == entity.Id);
            this._dbContext.ReceiptPayments.Remove(removingObject);
            if (this._dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit auditObj = new Audit();
                auditObj.TableId = entity.Id;
                auditObj.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                auditObj.Action = "Deleted";
                DateTime deldate = this._dbContext.GetCurrentDateTime();
                auditObj.CreateByUserId = this._loggedinUserId;
                auditObj.CreateDate = deldate;
                auditObj.ModifyByUserId = this._loggedinUserId;
                auditObj.ModifyDate = deldate;
                auditObj.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                this._dbContext.Audits.Add(auditObj);

            }
        }
        public void Add(ReceiptPayment entity)
        {
            // One clock read is used for all four stamps, so CreateDate and ModifyDate are equal
            // on a new row.
            DateTime savedate = this._dbContext.GetCurrentDateTime();
            entity.CreateByUserId = this._loggedinUserId;
            entity.CreateDate = savedate;
            entity.ModifyByUserId = this._loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            this._dbContext.ReceiptPayments.Add(entity);

            if (this._dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit auditObj = new Audit();
                // Unlike Modify and Delete, this audit goes to NeedToSaveAudits and carries the
                // entity itself in NeedToSave.
                auditObj.NeedToSave = entity;
                auditObj.TableId = entity.Id;
                auditObj.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                auditObj.Action = "Added";
                auditObj.CreateByUserId = this._loggedinUserId;
                auditObj.CreateDate = savedate;
                auditObj.ModifyByUserId = this._loggedinUserId;
                auditObj.ModifyDate = savedate;
                auditObj.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                this._dbContext.NeedToSaveAudits.Add(auditObj);
            }
        }
        public ReceiptPayment ById(long Id)
        {
            // Returns null when no row has this Id; a found row is marked clean and snapshotted
            // before it is returned.
            ReceiptPayment entity = this._dbContext.ReceiptPayments.FirstOrDefault(t => t.Id == Id);
            if (entity != null)
                entity.Dirty = false;
            else
                return null;
            entity.UpdateDBCopy();
            return entity;
        }
        public ReceiptPayment ByIdWithNoLock(long id)
        {
            // Runs ById inside a ReadUncommitted scope from the context, so it can see rows that
            // other transactions have not yet committed.
            System.Transactions.TransactionScope trans = this._dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return this.ById(id);
            }
            catch
            {
                this._dbContext.RollBackTransaction(trans);
                throw;
            }
            finally
            {
                this._dbContext.CommitTransaction(trans);
            }
        }

    }
}
