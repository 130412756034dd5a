/*
 * Stages create, update and delete changes for a check request together with its queues and each
 * queue's approvals, through the injected database context, and records an Audit row for every
 * change to a table the context says it audits. Reads load the whole three-level tree eagerly and
 * clear every Dirty flag, so only later edits count as changes. Modify lays the caller's tree over
 * the tracked one: dirty rows get their values copied, tracked rows missing from the caller's tree
 * are removed, and rows the tracked tree lacks are attached as new. Init should run before any
 * write, because every user stamp reads the id it stores. None of these methods saves; changes and
 * audits wait in the context until it is committed through UnitofWork.
 */
namespace TaxDeed.Infrastructure.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Linq;
    using System.Transactions;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Domain.UnitofWork;
    using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
    using TaxDeed.Infrastructure.DBContext;

    /// <summary>
    /// Every write stamps ModifyByUserId and ModifyDate with the logged-in user and the context's
    /// clock. Modified and Deleted audits go straight into Audits, while Added audits are queued in
    /// NeedToSaveAudits together with the entity they describe.
    /// </summary>
    public class CheckRequestRepository : ICheckRequestRepository
    {
        /// <summary>
        /// The context serves as the change tracker, the source of the current time and the unit of
        /// work, so all staged changes share it.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// This is 0 until Init is called, and 0 is then written as the user on every stamp and
        /// audit.
        /// </summary>
        private long _loggedinUserId;

        public CheckRequestRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the context itself, so committing the unit of work saves every change and audit
        /// staged by this repository.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        /// <summary>
        /// Sets the user id that every later Add, Modify and Delete writes into the audit columns
        /// and Audit rows.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Gives callers the same clock that this repository uses for its stamps, so their times
        /// line up with the audit times.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Loads every check request with its queues and approvals in one query. Unlike ById, it
        /// does not call UpdateDBCopy.
        /// </summary>
        public List<CheckRequest> GetAll()
        {
            // Both Include paths are needed: the second one reaches the approvals through the
            // queues, and without it each approval collection would load separately or not at all.
            var checkRequestsInDB = _dbContext.CheckRequests.Include("CheckRequestQueues").Include("CheckRequestQueues.CheckRequestQueueApprovals").ToList();
            // Clears Dirty at all three levels, so Modify will write only the rows the caller
            // changes after this point.
            foreach (var checkRequestInDB in checkRequestsInDB)
            {
                checkRequestInDB.Dirty = false;
                foreach (var checkRequestQueueInDB in checkRequestInDB.CheckRequestQueues)
                {
                    checkRequestQueueInDB.Dirty = false;
                    foreach (var checkRequestQueueApprovalInDB in checkRequestQueueInDB.CheckRequestQueueApprovals)
                    {
                        checkRequestQueueApprovalInDB.Dirty = false;
                    }
                }
            }
            return checkRequestsInDB;
        }
        /// <summary>
        /// Works on a tracked copy of the root (checkRequestInDB) and brings it in line with the
        /// caller's detached or edited tree (entity). Ids are the match key at every level, and for
        /// each matched pair the caller's values win.
        /// </summary>
        public void Modify(CheckRequest entity)
        {
            // One timestamp serves the audits and the children; the root's own ModifyDate is read
            // again from the clock a few lines below.
            DateTime now =  _dbContext.GetCurrentDateTime();
            // DBSynch holds the copy of the row as it was when loaded. It picks which of three
            // ways the tracked root is obtained.
            CheckRequest checkRequestInDB = entity.DBSynch;

            if (checkRequestInDB == null)
            {
                // With no stored copy, the row is loaded by Id. First throws if no row has that
                // Id.
                checkRequestInDB = _dbContext.CheckRequests.Include("CheckRequestQueues").Include("CheckRequestQueues.CheckRequestQueueApprovals").First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.CheckRequests.Local.Any(e => e.Id == entity.Id))
            {
                // If the stored copy is not yet tracked, attaching it makes it the tracked row, in
                // the Unchanged state, without a query.
                _dbContext.CheckRequests.Attach(checkRequestInDB);
            }
            else if (!entity.DontResetDBSynch)
            {
                // If an instance with this Id is already tracked and the caller did not set
                // DontResetDBSynch, the row is fetched again, which yields the instance the
                // context already tracks. With DontResetDBSynch set, the stored copy is kept.
                checkRequestInDB = _dbContext.CheckRequests.Include("CheckRequestQueues").Include("CheckRequestQueues.CheckRequestQueueApprovals").First(t => t.Id == entity.Id);
            }
            // The root's own columns are written only when the caller marked it dirty. Its
            // children are reconciled either way.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // A row that never had its creation columns set gets the modify values as its
                // creation stamp, so an unsaved entity passed to Modify still ends up with a
                // CreateDate and CreateByUserId.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }

                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                // Dirty is cleared before serializing, so NewValue records the flag as false.
                entity.Dirty = false;
                // GetObjectType maps a change-tracking proxy type back to the entity type, so the
                // audit's table name is the entity's name and not the generated proxy's.
                var TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                if (_dbContext.NeedToAuditTable(TableName))
                {
                    Audit auditRecord = new Audit();
                    auditRecord.TableId = entity.Id;
                    auditRecord.TableName = TableName;
                    auditRecord.Action = "Modified";
                    auditRecord.CreateByUserId = this._loggedinUserId;
                    auditRecord.CreateDate = now;
                    auditRecord.ModifyByUserId = this._loggedinUserId;
                    auditRecord.ModifyDate = now;
                    // NewValue is taken from the caller's entity, after the stamps above, so it
                    // includes the new ModifyDate and user.
                    auditRecord.NewValue = FastSerialize.SerializeObject(entity, TableName, TypeAccessor.Create(entity.GetType()));
                    // OldValue must be serialized before SetValues on the next lines. Otherwise it
                    // would capture the new values.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    CheckRequest oldCheckRequestInDB = ReferenceEquals(checkRequestInDB, entity) && entity.DBSynch != null ? entity.DBSynch : checkRequestInDB;
                    auditRecord.OldValue = FastSerialize.SerializeObject(oldCheckRequestInDB, TableName, TypeAccessor.Create(oldCheckRequestInDB.GetType()));
                    this._dbContext.Audits.Add(auditRecord);
                }
                // SetValues copies only scalar properties onto the tracked row. The child
                // collections are matched by hand below.
                this._dbContext.Entry(checkRequestInDB).CurrentValues.SetValues(entity);

            }
            //1-n child  CheckRequestQueue


            var dbCheckRequestQueues = checkRequestInDB.CheckRequestQueues.ToList();
            // The queue list is a copy, so removing queues from the navigation collection during
            // the loop does not break the enumeration. The copy also serves later as the set of
            // Ids that already exist.
            foreach (var CheckRequestQueueInDB in dbCheckRequestQueues)
            {
                // SingleOrDefault throws if the caller's tree has two queues with the same Id. A
                // null here means the caller dropped this queue.
                var child = entity.CheckRequestQueues.SingleOrDefault(i => i.Id == CheckRequestQueueInDB.Id);
                // This copy plays the same role one level down: approvals can be removed while it
                // is iterated, and new approvals are detected against it.
                var dbCheckRequestQueueApprovals = CheckRequestQueueInDB.CheckRequestQueueApprovals.ToList();
                foreach (var CheckRequestQueueApprovalInDB in dbCheckRequestQueueApprovals)
                {
                    // With no matching queue, all of its tracked approvals are removed one by one
                    // in the else branch, so each gets its own Deleted audit before the queue
                    // itself is removed.
                    if (child != null)
                    {
                        var childTarget = child.CheckRequestQueueApprovals.SingleOrDefault(i => i.Id == CheckRequestQueueApprovalInDB.Id);
                        if (childTarget != null)
                        {
                            // A matched approval that is not dirty is left untouched and gets no
                            // audit.
                            if (childTarget.Dirty)
                            {
                                childTarget.ModifyByUserId = _loggedinUserId;
                                childTarget.ModifyDate = now;
                                if (childTarget.CreateDate == DateTime.MinValue)
                                {
                                    childTarget.CreateDate = childTarget.ModifyDate.Value;
                                }
                                if (childTarget.CreateByUserId == 0)
                                {
                                    childTarget.CreateByUserId = childTarget.ModifyByUserId.Value;
                                }
                                childTarget.Dirty = false;
                                var TableName = ObjectContext.GetObjectType(childTarget.GetType()).Name;
                                if (_dbContext.NeedToAuditTable(TableName))
                                {
                                    Audit auditRecord = new Audit();
                                    auditRecord.TableId = childTarget.Id;
                                    auditRecord.TableName = TableName;
                                    auditRecord.Action = "Modified";
                                    auditRecord.CreateByUserId = this._loggedinUserId;
                                    auditRecord.CreateDate = now;
                                    auditRecord.ModifyByUserId = this._loggedinUserId;
                                    auditRecord.ModifyDate = now;
                                    auditRecord.NewValue = FastSerialize.SerializeObject(childTarget, TableName, TypeAccessor.Create(childTarget.GetType()));
                                    // When the tracked row is the edited instance itself, its stored values come from the entry.
                                    CheckRequestQueueApproval oldCheckRequestQueueApprovalInDB = ReferenceEquals(CheckRequestQueueApprovalInDB, childTarget) && this._dbContext.Entry(CheckRequestQueueApprovalInDB).State != EntityState.Added ? (CheckRequestQueueApproval)this._dbContext.Entry(CheckRequestQueueApprovalInDB).OriginalValues.ToObject() : CheckRequestQueueApprovalInDB;
                                    // OriginalValues.ToObject builds a separate instance from the
                                    // values loaded from the database. Because of this, the old
                                    // value stays distinct from the new one even when the tracked
                                    // and edited objects are the same instance.
                                    auditRecord.OldValue = FastSerialize.SerializeObject(oldCheckRequestQueueApprovalInDB, TableName, TypeAccessor.Create(oldCheckRequestQueueApprovalInDB.GetType()));
                                    this._dbContext.Audits.Add(auditRecord);
                                }
                                // This copy happens after both snapshots are serialized, so the
                                // audit's old value is still the stored one.
                                this._dbContext.Entry(CheckRequestQueueApprovalInDB).CurrentValues.SetValues(childTarget);
                            }
                        }
                        else
                        {
                            //delete CheckRequestQueueApproval
                            _dbContext.CheckRequestQueueApprovals.Remove(CheckRequestQueueApprovalInDB);
                            // Approvals present in the tracked queue but absent from the caller's
                            // queue are deleted.
                            var TableName = ObjectContext.GetObjectType(CheckRequestQueueApprovalInDB.GetType()).Name;
                            if (_dbContext.NeedToAuditTable(TableName))
                            {
                                Audit auditRecord = new Audit();
                                auditRecord.TableId = CheckRequestQueueApprovalInDB.Id;
                                auditRecord.TableName = TableName;
                                auditRecord.Action = "Deleted";
                                // Deleted audits for approvals read the clock again rather than
                                // using now, so their times can differ slightly from the other
                                // audits written in this call.
                                DateTime nowDeleted = _dbContext.GetCurrentDateTime();
                                auditRecord.CreateByUserId = this._loggedinUserId;
                                auditRecord.CreateDate = nowDeleted;
                                auditRecord.ModifyByUserId = this._loggedinUserId;
                                auditRecord.ModifyDate = nowDeleted;
                                auditRecord.OldValue = FastSerialize.SerializeObject(CheckRequestQueueApprovalInDB, TableName, TypeAccessor.Create(CheckRequestQueueApprovalInDB.GetType()));
                                this._dbContext.Audits.Add(auditRecord);
                            }
                        }
                    }
                    else
                    {
                        //delete CheckRequestQueueApproval
                        _dbContext.CheckRequestQueueApprovals.Remove(CheckRequestQueueApprovalInDB);
                        // This branch removes every approval of a queue that the caller dropped.
                        var TableName = ObjectContext.GetObjectType(CheckRequestQueueApprovalInDB.GetType()).Name;
                        if (_dbContext.NeedToAuditTable(TableName))
                        {
                            Audit auditRecord = new Audit();
                            auditRecord.TableId = CheckRequestQueueApprovalInDB.Id;
                            auditRecord.TableName = TableName;
                            auditRecord.Action = "Deleted";
                            DateTime nowDeleted = _dbContext.GetCurrentDateTime();
                            auditRecord.CreateByUserId = this._loggedinUserId;
                            auditRecord.CreateDate = nowDeleted;
                            auditRecord.ModifyByUserId = this._loggedinUserId;
                            auditRecord.ModifyDate = nowDeleted;
                            auditRecord.OldValue = FastSerialize.SerializeObject(CheckRequestQueueApprovalInDB, TableName, TypeAccessor.Create(CheckRequestQueueApprovalInDB.GetType()));
                            this._dbContext.Audits.Add(auditRecord);
                        }
                    }
                }

                // Approvals in the caller's queue whose Id matches no loaded approval are treated
                // as new.
                if (child != null)
                {

                    foreach (var CheckRequestQueueApproval in child.CheckRequestQueueApprovals)
                    {
                        // For example, if the database holds approvals 7 and 9 and the caller's
                        // queue holds 9 and one new approval, then 7 was removed above, 9 was
                        // updated if dirty, and only the new one is added here.
                        if (!dbCheckRequestQueueApprovals.Any(i => i.Id == CheckRequestQueueApproval.Id))
                        {
                            CheckRequestQueueApproval.ModifyByUserId = _loggedinUserId;
                            CheckRequestQueueApproval.ModifyDate = now;
                            // New rows always get fresh creation stamps, overwriting anything the
                            // caller set.
                            CheckRequestQueueApproval.CreateDate = CheckRequestQueueApproval.ModifyDate.Value;
                            CheckRequestQueueApproval.CreateByUserId = CheckRequestQueueApproval.ModifyByUserId.Value;
                            CheckRequestQueueApproval.Dirty = false;
                            // Adding to the tracked queue's collection is what makes the context
                            // insert the approval. No DbSet.Add is called for it.
                            CheckRequestQueueInDB.CheckRequestQueueApprovals.Add(CheckRequestQueueApproval);
                            var TableName = ObjectContext.GetObjectType(CheckRequestQueueApproval.GetType()).Name;
                            if (_dbContext.NeedToAuditTable(TableName))
                            {
                                var auditRecord = new Audit();
                                // Added audits keep a reference to the entity in NeedToSave and
                                // are queued apart from the other audits. TableId is copied here,
                                // before the row has been saved.
                                auditRecord.NeedToSave = CheckRequestQueueApproval;
                                auditRecord.TableId = CheckRequestQueueApproval.Id;
                                auditRecord.TableName = TableName;
                                auditRecord.Action = "Added";
                                auditRecord.CreateByUserId = this._loggedinUserId;
                                auditRecord.CreateDate = now;
                                auditRecord.ModifyByUserId = this._loggedinUserId;
                                auditRecord.ModifyDate = now;
                                auditRecord.NewValue = FastSerialize.SerializeObject(CheckRequestQueueApproval, TableName, TypeAccessor.Create(CheckRequestQueueApproval.GetType()));
                                this._dbContext.NeedToSaveAudits.Add(auditRecord);
                            }
                        }
                    }
                }

                if (child != null)
                {
                    // The queue's own columns are handled after its approvals, with the same
                    // stamp, audit and SetValues sequence as the root.
                    if (child.Dirty)
                    {
                        child.ModifyByUserId = _loggedinUserId;
                        child.ModifyDate = now;
                        if (child.CreateDate == DateTime.MinValue)
                        {
                            child.CreateDate = child.ModifyDate.Value;
                        }
                        if (child.CreateByUserId == 0)
                        {
                            child.CreateByUserId = child.ModifyByUserId.Value;
                        }
                        child.Dirty = false;
                        var TableName = ObjectContext.GetObjectType(child.GetType()).Name;
                        if (_dbContext.NeedToAuditTable(TableName))
                        {
                            Audit auditRecord = new Audit();
                            auditRecord.TableId = child.Id;
                            auditRecord.TableName = TableName;
                            auditRecord.Action = "Modified";
                            auditRecord.CreateByUserId = this._loggedinUserId;
                            auditRecord.CreateDate = now;
                            auditRecord.ModifyByUserId = this._loggedinUserId;
                            auditRecord.ModifyDate = now;
                            auditRecord.NewValue = FastSerialize.SerializeObject(child, TableName, TypeAccessor.Create(child.GetType()));
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CheckRequestQueue oldCheckRequestQueueInDB = ReferenceEquals(CheckRequestQueueInDB, child) && this._dbContext.Entry(CheckRequestQueueInDB).State != EntityState.Added ? (CheckRequestQueue)this._dbContext.Entry(CheckRequestQueueInDB).OriginalValues.ToObject() : CheckRequestQueueInDB;
                            auditRecord.OldValue = FastSerialize.SerializeObject(oldCheckRequestQueueInDB, TableName, TypeAccessor.Create(oldCheckRequestQueueInDB.GetType()));
                            this._dbContext.Audits.Add(auditRecord);
                        }
                        this._dbContext.Entry(CheckRequestQueueInDB).CurrentValues.SetValues(child);
                    }
                }
                else
                {
                    //delete CheckRequestQueue
                    _dbContext.CheckRequestQueues.Remove(CheckRequestQueueInDB);
                    // A queue missing from the caller's tree is removed. Its approvals were
                    // already removed in the loop above.
                    var TableName = ObjectContext.GetObjectType(CheckRequestQueueInDB.GetType()).Name;
                    if (_dbContext.NeedToAuditTable(TableName))
                    {
                        Audit auditRecord = new Audit();
                        auditRecord.TableId = CheckRequestQueueInDB.Id;
                        auditRecord.TableName = TableName;
                        auditRecord.Action = "Deleted";
                        auditRecord.CreateByUserId = this._loggedinUserId;
                        auditRecord.CreateDate = now;
                        auditRecord.ModifyByUserId = this._loggedinUserId;
                        auditRecord.ModifyDate = now;
                        auditRecord.OldValue = FastSerialize.SerializeObject(CheckRequestQueueInDB, TableName, TypeAccessor.Create(CheckRequestQueueInDB.GetType()));
                        this._dbContext.Audits.Add(auditRecord);
                    }

                }
            }

            // Queues in the caller's tree whose Id is not in the snapshot are new. Their approvals
            // are all new too, so they are stamped and audited without any matching.
            foreach (var CheckRequestQueue in entity.CheckRequestQueues)
            {
                // The check uses the snapshot taken before any changes, so queues attached earlier
                // in this call cannot cause a false match.
                if (!dbCheckRequestQueues.Any(i => i.Id == CheckRequestQueue.Id))
                {
                    CheckRequestQueue.ModifyByUserId = _loggedinUserId;
                    CheckRequestQueue.ModifyDate = now;
                    CheckRequestQueue.CreateDate = CheckRequestQueue.ModifyDate.Value;
                    CheckRequestQueue.CreateByUserId = CheckRequestQueue.ModifyByUserId.Value;
                    CheckRequestQueue.Dirty = false;
                    var TableName = ObjectContext.GetObjectType(CheckRequestQueue.GetType()).Name;
                    if (_dbContext.NeedToAuditTable(TableName))
                    {
                        var auditRecord = new Audit();
                        auditRecord.NeedToSave = CheckRequestQueue;
                        auditRecord.TableId = CheckRequestQueue.Id;
                        auditRecord.TableName = TableName;
                        auditRecord.Action = "Added";
                        auditRecord.CreateByUserId = this._loggedinUserId;
                        auditRecord.CreateDate = now;
                        auditRecord.ModifyByUserId = this._loggedinUserId;
                        auditRecord.ModifyDate = now;
                        auditRecord.NewValue = FastSerialize.SerializeObject(CheckRequestQueue, TableName, TypeAccessor.Create(CheckRequestQueue.GetType()));
                        this._dbContext.NeedToSaveAudits.Add(auditRecord);
                    }

                    // Each approval is stamped and audited here, but it reaches the context only
                    // through its queue being added below.
                    foreach (var CheckRequestQueueApproval in CheckRequestQueue.CheckRequestQueueApprovals)
                    {
                        CheckRequestQueueApproval.ModifyByUserId = _loggedinUserId;
                        CheckRequestQueueApproval.ModifyDate = now;
                        CheckRequestQueueApproval.CreateDate = CheckRequestQueueApproval.ModifyDate.Value;
                        CheckRequestQueueApproval.CreateByUserId = CheckRequestQueueApproval.ModifyByUserId.Value;
                        CheckRequestQueueApproval.Dirty = false;
                        var TableNameChild = ObjectContext.GetObjectType(CheckRequestQueueApproval.GetType()).Name;
                        if (_dbContext.NeedToAuditTable(TableNameChild))
                        {
                            var auditRecord = new Audit();
                            auditRecord.NeedToSave = CheckRequestQueueApproval;
                            auditRecord.TableId = CheckRequestQueueApproval.Id;
                            auditRecord.TableName = TableNameChild;
                            auditRecord.Action = "Added";
                            auditRecord.CreateByUserId = this._loggedinUserId;
                            auditRecord.CreateDate = now;
                            auditRecord.ModifyByUserId = this._loggedinUserId;
                            auditRecord.ModifyDate = now;
                            auditRecord.NewValue = FastSerialize.SerializeObject(CheckRequestQueueApproval, TableNameChild, TypeAccessor.Create(CheckRequestQueueApproval.GetType()));
                            this._dbContext.NeedToSaveAudits.Add(auditRecord);
                        }
                    }

                    // Adding the queue to the tracked root's collection brings the queue and its
                    // approvals into the context as new rows.
                    checkRequestInDB.CheckRequestQueues.Add(CheckRequestQueue);
                }
            }


        }

        /// <summary>
        /// Removes the check request by Id and writes one Deleted audit for the root. The queues
        /// and approvals loaded with it get no audit rows here.
        /// </summary>
        public void Delete(CheckRequest entity)
        {
            // The children are loaded along with the root so the context tracks the whole tree
            // when the root is removed. First throws if the Id does not exist.
            var currentEntity = _dbContext.CheckRequests.Include("CheckRequestQueues").Include("CheckRequestQueues.CheckRequestQueueApprovals").First(t => t.Id == entity.Id);
            _dbContext.CheckRequests.Remove(currentEntity);
            var TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
            if (_dbContext.NeedToAuditTable(TableName))
            {
                Audit auditRecord = new Audit();
                auditRecord.TableId = entity.Id;
                auditRecord.TableName = TableName;
                auditRecord.Action = "Deleted";
                DateTime now = _dbContext.GetCurrentDateTime();
                auditRecord.CreateByUserId = this._loggedinUserId;
                auditRecord.CreateDate = now;
                auditRecord.ModifyByUserId = this._loggedinUserId;
                auditRecord.ModifyDate = now;
                // OldValue is serialized from the caller's instance, not from the row just loaded,
                // so it shows whatever values the caller holds.
                auditRecord.OldValue = FastSerialize.SerializeObject(entity, TableName, TypeAccessor.Create(entity.GetType()));
                this._dbContext.Audits.Add(auditRecord);
            }
        }

        /// <summary>
        /// Stamps the new root and every queue and approval under it with the same time and user,
        /// queues their Added audits, then adds the whole graph through the root.
        /// </summary>
        public void Add(CheckRequest entity)
        {
            DateTime now = _dbContext.GetCurrentDateTime();
            // Unlike Modify, Add always overwrites the creation columns, even when the caller has
            // already set them.
            entity.CreateByUserId = this._loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = this._loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;

            // The child audits are queued before the root's, so NeedToSaveAudits holds each queue
            // followed by its approvals, and the root comes last.
            foreach (var CheckRequestQueue in entity.CheckRequestQueues)
            {
                CheckRequestQueue.ModifyByUserId = _loggedinUserId;
                CheckRequestQueue.ModifyDate = now;
                CheckRequestQueue.CreateDate = CheckRequestQueue.ModifyDate.Value;
                CheckRequestQueue.CreateByUserId = CheckRequestQueue.ModifyByUserId.Value;
                CheckRequestQueue.Dirty = false;
                var TableNameQueue = ObjectContext.GetObjectType(CheckRequestQueue.GetType()).Name;
                if (_dbContext.NeedToAuditTable(TableNameQueue))
                {
                    var auditRecord = new Audit();
                    auditRecord.NeedToSave = CheckRequestQueue;
                    auditRecord.TableId = CheckRequestQueue.Id;
                    auditRecord.TableName = TableNameQueue;
                    auditRecord.Action = "Added";
                    auditRecord.CreateByUserId = this._loggedinUserId;
                    auditRecord.CreateDate = now;
                    auditRecord.ModifyByUserId = this._loggedinUserId;
                    auditRecord.ModifyDate = now;
                    auditRecord.NewValue = FastSerialize.SerializeObject(CheckRequestQueue, TableNameQueue, TypeAccessor.Create(CheckRequestQueue.GetType()));
                    this._dbContext.NeedToSaveAudits.Add(auditRecord);
                }

                foreach (var CheckRequestQueueApproval in CheckRequestQueue.CheckRequestQueueApprovals)
                {
                    CheckRequestQueueApproval.ModifyByUserId = _loggedinUserId;
                    CheckRequestQueueApproval.ModifyDate = now;
                    CheckRequestQueueApproval.CreateDate = CheckRequestQueueApproval.ModifyDate.Value;
                    CheckRequestQueueApproval.CreateByUserId = CheckRequestQueueApproval.ModifyByUserId.Value;
                    CheckRequestQueueApproval.Dirty = false;
                    var TableNameChild = ObjectContext.GetObjectType(CheckRequestQueueApproval.GetType()).Name;
                    if (_dbContext.NeedToAuditTable(TableNameChild))
                    {
                        var auditRecord = new Audit();
                        auditRecord.NeedToSave = CheckRequestQueueApproval;
                        auditRecord.TableId = CheckRequestQueueApproval.Id;
                        auditRecord.TableName = TableNameChild;
                        auditRecord.Action = "Added";
                        auditRecord.CreateByUserId = this._loggedinUserId;
                        auditRecord.CreateDate = now;
                        auditRecord.ModifyByUserId = this._loggedinUserId;
                        auditRecord.ModifyDate = now;
                        auditRecord.NewValue = FastSerialize.SerializeObject(CheckRequestQueueApproval, TableNameChild, TypeAccessor.Create(CheckRequestQueueApproval.GetType()));
                        this._dbContext.NeedToSaveAudits.Add(auditRecord);
                    }
                }
            }

            // DbSet.Add on the root also marks the queues and approvals reachable from it as
            // added, so they need no separate Add calls.
            _dbContext.CheckRequests.Add(entity);
            var TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
            if (_dbContext.NeedToAuditTable(TableName))
            {
                Audit auditRecord = new Audit();
                // The root's Added audit carries the entity as well. Its TableId is read before
                // the insert happens.
                auditRecord.NeedToSave = entity;
                auditRecord.TableId = entity.Id;
                auditRecord.TableName = TableName;
                auditRecord.Action = "Added";
                auditRecord.CreateByUserId = this._loggedinUserId;
                auditRecord.CreateDate = now;
                auditRecord.ModifyByUserId = this._loggedinUserId;
                auditRecord.ModifyDate = now;
                auditRecord.NewValue = FastSerialize.SerializeObject(entity, TableName, TypeAccessor.Create(entity.GetType()));
                this._dbContext.NeedToSaveAudits.Add(auditRecord);
            }
        }
        /// <summary>
        /// Returns null when no row has this Id. Otherwise it returns the full tree with every
        /// Dirty flag cleared.
        /// </summary>
        public CheckRequest ById(long Id)
        {
            var entity = _dbContext.CheckRequests.Include("CheckRequestQueues").Include("CheckRequestQueues.CheckRequestQueueApprovals").FirstOrDefault(t => t.Id == Id);
            // A missing row returns at once, before any children are visited or UpdateDBCopy is
            // called.
            if (entity != null) entity.Dirty = false; else return null;

            foreach (var checkRequestQueueInDB in entity.CheckRequestQueues)
            {
                checkRequestQueueInDB.Dirty = false;
                foreach (var checkRequestQueueApprovalInDB in checkRequestQueueInDB.CheckRequestQueueApprovals)
                {
                    checkRequestQueueApprovalInDB.Dirty = false;
                }
            }
            // UpdateDBCopy runs last, when every Dirty flag in the tree is already false.
            entity.UpdateDBCopy();
            return entity;
        }

        /// <summary>
        /// Performs the same read as ById, inside a transaction the context opens at
        /// read-uncommitted isolation. The read can therefore see rows other transactions have not
        /// yet committed, and it does not wait on their locks.
        /// </summary>
        public CheckRequest ByIdWithNoLock(long id)
        {
            var transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                // The result of ById is returned as is, including null for a missing Id. The
                // finally block runs before the caller receives it.
                return this.ById(id);
            }
            catch (Exception)
            {
                // If the read throws, the transaction is rolled back before the exception is
                // rethrown.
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
