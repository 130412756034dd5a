/*
 * Reads and writes CheckRequestQueue rows together with their CheckRequestQueueApprovals children
 * through a shared IDBContext. It stamps user ids and dates and queues Audit rows for the tables
 * that NeedToAuditTable selects. Reads load the children with Include and clear Dirty on the
 * parent and every child, so Modify copies only what the caller has flagged as changed. Modify
 * updates the parent, then reconciles children by Id against the stored collection: Dirty matches
 * are updated, missing ones removed and new ones appended, each with its own audit. Init must run
 * first, and changes are only staged in the context for the UnitofWork to save.
 */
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

namespace TaxDeed.Infrastructure.Repositories
{
    public class CheckRequestQueueRepository : ICheckRequestQueueRepository
    {
        /// <summary>
        /// Shared context, also returned as the unit of work.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// 0 until Init runs; every stamp and audit in this class uses it.
        /// </summary>
        private long _loggedinUserId;
        public CheckRequestQueueRepository(IDBContext dbContext)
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

        /// <summary>
        /// Include loads the children in the same query, so clearing Dirty reaches them as well as
        /// the parent.
        /// </summary>
        public List<CheckRequestQueue> GetAll()
        {
            var all = _dbContext.CheckRequestQueues.Include("CheckRequestQueueApprovals").ToList();

            foreach (var entity in all)
            {
                //This is to show the audit windows how to comapre an original copy with new entity
                entity.Dirty = false;
                foreach (var chlidEnitty in entity.CheckRequestQueueApprovals)
                {
                    //This is to show the audit windows how to comapre an original copy with new entity
                    chlidEnitty.Dirty = false;
                }
            }
            return all;
        }


        /// <summary>
        /// Handles the parent first, then the children. The child loops work from dbEntityCopy,
        /// which the branches below settle.
        /// </summary>
        public void Modify(CheckRequestQueue entity)
        {
            var entityType = ObjectContext.GetObjectType(entity.GetType());

          
          DateTime dtCurrentDate = _dbContext.GetCurrentDateTime(); 

            //This is helpful for UOW we can track in the original copy if the code really update the code
            CheckRequestQueue dbEntityCopy = entity.DBSynch;
            // With no DBSynch snapshot, the row and its children are loaded by Id; First throws if
            // no row has that Id.
            if (dbEntityCopy == null)
            {
                dbEntityCopy = _dbContext.CheckRequestQueues.Include("CheckRequestQueueApprovals").First(t => t.Id == entity.Id);

            }
            else if (!_dbContext.CheckRequestQueues.Local.Any(e => e.Id == entity.Id))
            {
                // The snapshot is not yet tracked, so it is attached and SetValues below acts on
                // it.
                _dbContext.CheckRequestQueues.Attach(dbEntityCopy); 

             }
            else if (!entity.DontResetDBSynch)
            {
                // A snapshot exists and this Id is already tracked. Re-querying yields the tracked
                // instance, unless DontResetDBSynch keeps the snapshot.
                dbEntityCopy = _dbContext.CheckRequestQueues.Include("CheckRequestQueueApprovals").First(t => t.Id == entity.Id);

            }

            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Creator fields are back-filled only when unset (MinValue or 0), so a stored row
                // keeps its original creator.
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = (DateTime)entity.ModifyDate;
                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = (long)entity.ModifyByUserId;

                entity.Dirty = false;

                // The audit is built before SetValues. A separate dbEntityCopy therefore still
                // holds the stored values when serialized.
                if (_dbContext.NeedToAuditTable(entityType.Name))
                {
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    CheckRequestQueue oldDbEntityCopy = ReferenceEquals(dbEntityCopy, entity) && entity.DBSynch != null ? entity.DBSynch : dbEntityCopy;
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
                        OldValue = FastSerialize.SerializeObject(oldDbEntityCopy, entityType.Name, TypeAccessor.Create(oldDbEntityCopy.GetType()))
                    };
                    _dbContext.Audits.Add(modifyAudit);
                }


                 // Copies only the parent's scalar values onto the tracked instance; children are
                 // reconciled by the loops below.
                 _dbContext.Entry(dbEntityCopy).CurrentValues.SetValues(entity);
            }


            // ToList takes a snapshot of the stored children. The removals and appends below then
            // do not change the list being walked or the list checked for new children.
            var dbCheckRequestQueueApprovals = dbEntityCopy.CheckRequestQueueApprovals.ToList();
            foreach (var CheckRequestQueueApprovalInDB in dbCheckRequestQueueApprovals)
            {
                // SingleOrDefault throws if the caller's collection holds two children with this
                // Id. Example: stored children 1 and 2, incoming 2 (Dirty) plus a new one with Id
                // 0. Child 2 is updated, 1 is removed, and the new one is appended by the second
                // loop.
                var CheckRequestQueueApprovalInformation = entity.CheckRequestQueueApprovals.SingleOrDefault(i => i.Id == CheckRequestQueueApprovalInDB.Id);
                if (CheckRequestQueueApprovalInformation != null)
                {
                    // A matched child whose Dirty flag is clear is left exactly as stored.
                    if (CheckRequestQueueApprovalInformation.Dirty)
                    {
                        CheckRequestQueueApprovalInformation.ModifyByUserId = _loggedinUserId;
                        // Child stamps use dtCurrentDate, read at the start of Modify, while the
                        // parent's ModifyDate came from a later clock call.
                        CheckRequestQueueApprovalInformation.ModifyDate = dtCurrentDate;
                        if (CheckRequestQueueApprovalInformation.CreateDate == DateTime.MinValue)
                            CheckRequestQueueApprovalInformation.CreateDate = (DateTime)CheckRequestQueueApprovalInformation.ModifyDate;
                        if (CheckRequestQueueApprovalInformation.CreateByUserId == 0)
                            CheckRequestQueueApprovalInformation.CreateByUserId = (long)CheckRequestQueueApprovalInformation.ModifyByUserId;
                        CheckRequestQueueApprovalInformation.Dirty = false;
                        // The old value is read from the entry's original values when the stored
                        // and edited child are one object. Added entries are excluded because EF
                        // keeps no original values for them.
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CheckRequestQueueApprovalInformation.GetType()).Name))
                        {
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CheckRequestQueueApproval oldCheckRequestQueueApprovalInDB = ReferenceEquals(CheckRequestQueueApprovalInDB, CheckRequestQueueApprovalInformation) && _dbContext.Entry(CheckRequestQueueApprovalInDB).State != EntityState.Added ? (CheckRequestQueueApproval)_dbContext.Entry(CheckRequestQueueApprovalInDB).OriginalValues.ToObject() : CheckRequestQueueApprovalInDB;
                            Audit modifyAudit = new Audit
                            {
                                TableId = CheckRequestQueueApprovalInformation.Id,
                                TableName = ObjectContext.GetObjectType(CheckRequestQueueApprovalInformation.GetType()).Name,
                                Action = "Modified",
                                CreateByUserId = _loggedinUserId,
                                CreateDate = dtCurrentDate,
                                ModifyByUserId = _loggedinUserId,
                                ModifyDate = dtCurrentDate,
                                NewValue = FastSerialize.SerializeObject(CheckRequestQueueApprovalInformation, ObjectContext.GetObjectType(CheckRequestQueueApprovalInformation.GetType()).Name, TypeAccessor.Create(CheckRequestQueueApprovalInformation.GetType())),
                                OldValue = FastSerialize.SerializeObject(oldCheckRequestQueueApprovalInDB, ObjectContext.GetObjectType(oldCheckRequestQueueApprovalInDB.GetType()).Name, TypeAccessor.Create(oldCheckRequestQueueApprovalInDB.GetType()))
                            };
                            _dbContext.Audits.Add(modifyAudit);
                        }
                        // Copies the edited child's values onto the tracked child after the audit
                        // has serialized the old ones.
                        _dbContext.Entry(CheckRequestQueueApprovalInDB).CurrentValues.SetValues(CheckRequestQueueApprovalInformation);
                    }
                }
                else
                {
                    // A stored child that the caller no longer lists is removed, and its Deleted
                    // audit records its stored values.
                    _dbContext.CheckRequestQueueApprovals.Remove(CheckRequestQueueApprovalInDB);
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CheckRequestQueueApprovalInDB.GetType()).Name))
                    {
                        Audit deleteAudit = new Audit
                        {
                            TableId = CheckRequestQueueApprovalInDB.Id,
                            TableName = ObjectContext.GetObjectType(CheckRequestQueueApprovalInDB.GetType()).Name,
                            Action = "Deleted",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = dtCurrentDate,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = dtCurrentDate,
                            OldValue = FastSerialize.SerializeObject(CheckRequestQueueApprovalInDB, ObjectContext.GetObjectType(CheckRequestQueueApprovalInDB.GetType()).Name, TypeAccessor.Create(CheckRequestQueueApprovalInDB.GetType())),
                        };
                        _dbContext.Audits.Add(deleteAudit);
                    }
                }
            }
            // Any incoming child whose Id is not among the stored ones counts as new, including
            // several sharing the same unsaved Id.
            foreach (var CheckRequestQueueApproval in entity.CheckRequestQueueApprovals)
            {
                if (!dbCheckRequestQueueApprovals.Any(i => i.Id == CheckRequestQueueApproval.Id))
                {
                    CheckRequestQueueApproval.ModifyByUserId = _loggedinUserId;
                    CheckRequestQueueApproval.ModifyDate = dtCurrentDate;
                    // Unlike updated children, new ones always have their creator fields
                    // overwritten with the current user and time.
                    CheckRequestQueueApproval.CreateDate = (DateTime)CheckRequestQueueApproval.ModifyDate;
                    CheckRequestQueueApproval.CreateByUserId = (long)CheckRequestQueueApproval.ModifyByUserId;
                    CheckRequestQueueApproval.Dirty = false;
                    var approvalEntityType = ObjectContext.GetObjectType(CheckRequestQueueApproval.GetType());

                    if (_dbContext.NeedToAuditTable(approvalEntityType.Name))
                    {

                        // Like Add, the audit holds the child in NeedToSave and goes to
                        // NeedToSaveAudits rather than Audits.
                        Audit addAudit = new Audit
                        {
                            NeedToSave = CheckRequestQueueApproval,
                            TableId = CheckRequestQueueApproval.Id,
                            TableName = approvalEntityType.Name,
                            Action = "Added",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = dtCurrentDate,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = dtCurrentDate,
                            NewValue = FastSerialize.SerializeObject(CheckRequestQueueApproval, approvalEntityType.Name, TypeAccessor.Create(CheckRequestQueueApproval.GetType())),
                        };
                        _dbContext.NeedToSaveAudits.Add(addAudit);
                    }
                    //append to the DB for Add operation
                    dbEntityCopy.CheckRequestQueueApprovals.Add(CheckRequestQueueApproval);
                }
            }
        }

        /// <summary>
        /// Loads the parent with its children and removes the parent. Only the parent gets a
        /// Deleted audit, built from the caller's entity rather than the loaded one.
        /// </summary>
        public void Delete(CheckRequestQueue entity)
        {
            CheckRequestQueue dbEntity = _dbContext.CheckRequestQueues.Include("CheckRequestQueueApprovals").First(t => t.Id == entity.Id);
            //delete
            _dbContext.CheckRequestQueues.Remove(dbEntity);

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
        /// A single clock reading stamps the parent and every child, so all of them share one
        /// CreateDate and ModifyDate.
        /// </summary>
        public void Add(CheckRequestQueue entity)
        {
            var dt = _dbContext.GetCurrentDateTime(); entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = dt;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;


            entity.Dirty = false;

            // Children are stamped and audited before the parent is added, so their Added audits
            // queue ahead of the parent's. Child creator fields are always overwritten here.
            foreach (var CheckRequestQueueApproval in entity.CheckRequestQueueApprovals)
            {
                CheckRequestQueueApproval.ModifyByUserId = _loggedinUserId;
                CheckRequestQueueApproval.ModifyDate = dt;
                CheckRequestQueueApproval.CreateDate = (DateTime)CheckRequestQueueApproval.ModifyDate;
                CheckRequestQueueApproval.CreateByUserId = (long)CheckRequestQueueApproval.ModifyByUserId;
                CheckRequestQueueApproval.Dirty = false;

                var CheckRequestQueueApprovalEntityType = ObjectContext.GetObjectType(CheckRequestQueueApproval.GetType());
                if (_dbContext.NeedToAuditTable(CheckRequestQueueApprovalEntityType.Name))
                {

                    Audit addAudit = new Audit
                    {
                        NeedToSave = CheckRequestQueueApproval,
                        TableId = CheckRequestQueueApproval.Id,
                        TableName = CheckRequestQueueApprovalEntityType.Name,
                        Action = "Added",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = dt,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = dt,
                        NewValue = FastSerialize.SerializeObject(CheckRequestQueueApproval, CheckRequestQueueApprovalEntityType.Name, TypeAccessor.Create(CheckRequestQueueApproval.GetType())),
                    };
                    _dbContext.NeedToSaveAudits.Add(addAudit);
                }
            }
            ////attach the entity
            _dbContext.CheckRequestQueues.Add(entity);

            // DbSet.Add takes in the children reachable through the navigation collection along
            // with the parent, so only the parent's own audit is left to queue.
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
        /// Returns null when the Id is not found. Otherwise it clears Dirty on the parent and on
        /// each loaded child before UpdateDBCopy.
        /// </summary>
        public CheckRequestQueue ById(long Id)
        {
            var entity = _dbContext.CheckRequestQueues.Include("CheckRequestQueueApprovals").FirstOrDefault(t => t.Id == Id);
            if (entity != null)
                entity.Dirty = false;
            else
                return null;

            foreach (var chlidEnitty in entity.CheckRequestQueueApprovals)
            {
                //This is to show the audit windows how to comapre an original copy with new entity
                chlidEnitty.Dirty = false;
            }

            //update the copy of the object tells that we pull the original copy from DB.
            entity.UpdateDBCopy();

            return entity;
        }

        public CheckRequestQueue ByIdWithNoLock(long id)
        {
            // Wraps ById in a ReadUncommitted transaction; on an exception the transaction is
            // rolled back and the exception rethrown.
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
