/*
 * Persists CaseFee records and their CaseFeeDisbursement children through a shared IDBContext. It
 * stamps the creator and modifier fields, and it queues an Audit row for each table the context
 * says to audit. Init must be called first so the user id used in stamps and audits is set. ById
 * loads a fee with its disbursements, clears their Dirty flags and calls UpdateDBCopy; Modify
 * later reads DBSynch and Dirty to decide what to write and which old values to audit. None of
 * these methods saves anything; changes and audits wait in the context, which callers reach
 * through UnitofWork to commit.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.DBContext;
using System.Linq;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Data.SqlClient;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// CaseFee repository implement for db
    /// </summary>
    public class CaseFeeRepository : ICaseFeeRepository
    {
        /// <summary>
        /// Shared context; it also serves as the unit of work returned by UnitofWork, so callers
        /// commit the changes and audits staged here through it.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// User id written into every CreateByUserId, ModifyByUserId and audit stamp; it stays 0
        /// until Init is called.
        /// </summary>
        private long _loggedinUserId;

        /// <summary>
        /// CaseFee repository constructor
        /// </summary>
        /// <param name="dbContext"></param>
        public CaseFeeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        /// <summary>
        /// Returns the context itself rather than a separate object, so committing through it saves
        /// everything staged on this context.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }
        /// <summary>
        /// Must run before Add, Modify or Delete; the id is reused for every later call on this
        /// instance.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }
        /// <summary>
        /// Add CaseFee item into database
        /// </summary>
        /// <param name="entity">CaseFee entity</param>
        public void Add(CaseFee entity)
        {
            // One timestamp from the context is used for every stamp and audit in this call, so
            // parent, children and audits carry the same time.
            DateTime dtNow = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = dtNow;
            entity.ModifyByUserId = _loggedinUserId;
            // Copied from CreateDate so a new record starts with equal create and modify times.
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;

            // Children are stamped here but never added to their own set; they enter the context
            // with the parent when CaseFees.Add adds the object graph below.
            foreach (CaseFeeDisbursement d in entity.CaseFeeDisbursements)
            {
                d.ModifyByUserId = _loggedinUserId;
                d.ModifyDate = dtNow;
                d.CreateDate = d.ModifyDate.Value;
                d.CreateByUserId = d.ModifyByUserId.Value;
                d.Dirty = false;

                // Auditing is decided per table: ObjectContext.GetObjectType maps an EF proxy type
                // back to the entity type, so the table name is the entity's own name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(d.GetType()).Name))
                {
                    Audit a = new Audit
                    {
                        NeedToSave = d,
                        TableId = d.Id,
                        TableName = ObjectContext.GetObjectType(d.GetType()).Name,
                        Action = "Added",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = dtNow,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = dtNow
                    };
                    a.NewValue = FastSerialize.SerializeObject(d, ObjectContext.GetObjectType(d.GetType()).Name, TypeAccessor.Create(d.GetType()));

                    // Audits of added rows go to NeedToSaveAudits together with a NeedToSave
                    // reference to the row, while modify and delete audits in this class go
                    // straight into Audits.
                    _dbContext.NeedToSaveAudits.Add(a);
                }
            }

            // add parent object
            _dbContext.CaseFees.Add(entity);

            // The parent audit is queued after CaseFees.Add, whereas each child audit was queued
            // before it; both use the same dtNow.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit a = new Audit
                {
                    NeedToSave = entity,
                    TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                    Action = "Added",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = dtNow,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = dtNow
                };
                a.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.NeedToSaveAudits.Add(a);
            }
        }
        /// <summary>
        /// Modify CaseFee entity
        /// </summary>
        /// <param name="entity">CaseFee entity to update</param>
        public void Modify(CaseFee entity)
        {
            // dtNow stamps the audits and the children; the parent's ModifyDate below comes from a
            // second GetCurrentDateTime call, so the two can differ slightly.
            DateTime dtNow = _dbContext.GetCurrentDateTime();

            // objectInDB is the instance whose values SetValues will overwrite; it starts as the
            // DBSynch copy kept on the entity, if there is one.
            CaseFee objectInDB = entity.DBSynch;
            if (objectInDB == null)
            {
                // No copy is kept, so the stored row is loaded with its disbursements; First
                // throws if no row has this Id.
                objectInDB = _dbContext.CaseFees.Include(t => t.CaseFeeDisbursements).First(t => t.Id == entity.Id);
            }
            else
            {
                // only attach entity that's not already attach
                if (!_dbContext.CaseFees.Local.Any(e => e.Id == entity.Id))// if not attached
                {
                    // The copy is not tracked yet, so it is attached and becomes the tracked row
                    // that SetValues updates.
                    _dbContext.CaseFees.Attach(objectInDB);
                }
                else if(!entity.DontResetDBSynch) // if already attached, only re-sync when allowed
                {
                    // A tracking query returns the instance already tracked for this key, which
                    // may be the entity itself; when DontResetDBSynch is set, objectInDB stays the
                    // DBSynch copy instead.
                    objectInDB = _dbContext.CaseFees.Include(t => t.CaseFeeDisbursements).First(t => t.Id == entity.Id);
                }
            }

            // Only a Dirty parent has its scalar values written and audited; the disbursement sync
            // below runs either way.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();

                // Fills in create fields that were never set. Example: CreateDate MinValue and
                // CreateByUserId 0 become the new ModifyDate and the logged-in user.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                entity.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit a = new Audit
                    {
                        TableId = entity.Id,
                        TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                        Action = "Modified",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = dtNow,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = dtNow
                    };
                    // The old value is taken from objectInDB (or from the copy taken at read time
                    // when objectInDB is the edited instance itself) before SetValues overwrites it;
                    // reversing those steps would make both values the same.
                    a.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    CaseFee oldInstance = ReferenceEquals(objectInDB, entity) && entity.DBSynch != null ? entity.DBSynch : objectInDB;
                    a.OldValue = FastSerialize.SerializeObject(oldInstance, ObjectContext.GetObjectType(oldInstance.GetType()).Name, TypeAccessor.Create(oldInstance.GetType()));

                    _dbContext.Audits.Add(a);
                }

                // Copies the entity's scalar values onto the tracked row, so EF marks the changed
                // columns as modified.
                _dbContext.Entry(objectInDB).CurrentValues.SetValues(entity);
            }

            // update collection

            // update/delete old items
            List<CaseFeeDisbursement> oldCaseFeeDisbursements = objectInDB.CaseFeeDisbursements.ToList();

            // The old list is a snapshot, so the Remove and Add calls below don't change what is
            // looped over or what counts as existing. SingleOrDefault throws if the entity holds
            // two disbursements with the same Id.
            foreach (CaseFeeDisbursement CaseFeeDisbursementInDB in oldCaseFeeDisbursements)
            {
                // is it still there?
                CaseFeeDisbursement CaseFeeDisbursement = entity.CaseFeeDisbursements.SingleOrDefault(i => i.Id == CaseFeeDisbursementInDB.Id);
                // A disbursement that is still present is written and audited only when Dirty,
                // with the stored row serialized as the old value.
                if (CaseFeeDisbursement != null)
                {
                    if (CaseFeeDisbursement.Dirty) // only update if dirty
                    {
                        CaseFeeDisbursement.ModifyByUserId = _loggedinUserId;
                        CaseFeeDisbursement.ModifyDate = dtNow;

                        if (CaseFeeDisbursement.CreateDate == DateTime.MinValue)
                        {
                            CaseFeeDisbursement.CreateDate = CaseFeeDisbursement.ModifyDate.Value;
                        }
                        if (CaseFeeDisbursement.CreateByUserId == 0)
                        {
                            CaseFeeDisbursement.CreateByUserId = CaseFeeDisbursement.ModifyByUserId.Value;
                        }
                        CaseFeeDisbursement.Dirty = false;

                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name))
                        {
                            Audit a = new Audit
                            {
                                TableId = CaseFeeDisbursement.Id,
                                TableName = ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name,
                                Action = "Modified",
                                CreateByUserId = _loggedinUserId,
                                CreateDate = dtNow,
                                ModifyByUserId = _loggedinUserId,
                                ModifyDate = dtNow
                            };
                            a.NewValue = FastSerialize.SerializeObject(CaseFeeDisbursement, ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name, TypeAccessor.Create(CaseFeeDisbursement.GetType()));
                            a.OldValue = FastSerialize.SerializeObject(CaseFeeDisbursementInDB, ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name, TypeAccessor.Create(CaseFeeDisbursementInDB.GetType()));

                            _dbContext.Audits.Add(a);
                        }

                        _dbContext.Entry(CaseFeeDisbursementInDB).CurrentValues.SetValues(CaseFeeDisbursement);
                    }
                }
                else // if not, delete it
                {
                    // A stored disbursement missing from the entity's collection is removed, with
                    // a Deleted audit carrying its stored values.
                    _dbContext.CaseFeeDisbursements.Remove(CaseFeeDisbursementInDB);

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name))
                    {
                        Audit a = new Audit
                        {
                            TableId = CaseFeeDisbursementInDB.Id,
                            TableName = ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name,
                            Action = "Deleted",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = dtNow,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = dtNow
                        };
                        a.OldValue = FastSerialize.SerializeObject(CaseFeeDisbursementInDB, ObjectContext.GetObjectType(CaseFeeDisbursementInDB.GetType()).Name, TypeAccessor.Create(CaseFeeDisbursementInDB.GetType()));

                        _dbContext.Audits.Add(a);
                    }
                }
            }

            // add 'new' ones
            foreach (CaseFeeDisbursement CaseFeeDisbursement in entity.CaseFeeDisbursements)
            {
                // is it in current record?
                if (!oldCaseFeeDisbursements.Any(i => i.Id == CaseFeeDisbursement.Id))
                {
                    // A disbursement whose Id matches no stored row is treated as new: it is
                    // stamped with dtNow, audited as Added and put into the tracked parent's
                    // collection so EF inserts it. Example: stored Ids 5 and 6 with entity Ids 5
                    // and 0 means 5 is kept or updated, 6 is deleted and 0 is inserted.
                    CaseFeeDisbursement.ModifyByUserId = _loggedinUserId;
                    CaseFeeDisbursement.ModifyDate = dtNow;
                    CaseFeeDisbursement.CreateDate = CaseFeeDisbursement.ModifyDate.Value;
                    CaseFeeDisbursement.CreateByUserId = CaseFeeDisbursement.ModifyByUserId.Value;
                    CaseFeeDisbursement.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name))
                    {
                        Audit a = new Audit
                        {
                            NeedToSave = CaseFeeDisbursement,
                            TableId = CaseFeeDisbursement.Id,
                            TableName = ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name,
                            Action = "Added",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = dtNow,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = dtNow
                        };
                        a.NewValue = FastSerialize.SerializeObject(CaseFeeDisbursement, ObjectContext.GetObjectType(CaseFeeDisbursement.GetType()).Name, TypeAccessor.Create(CaseFeeDisbursement.GetType()));

                        _dbContext.NeedToSaveAudits.Add(a);
                    }

                    objectInDB.CaseFeeDisbursements.Add(CaseFeeDisbursement);
                }
            }
        }
        /// <summary>
        /// Delete entity from database
        /// </summary>
        /// <param name="entity">CaseFee entity to delete</param>
        public void Delete(CaseFee entity)
        {
            // Loads the stored row with its disbursements so they are tracked along with the fee
            // when it is removed; First throws if the Id is not found.
            CaseFee caseFeeInDB = _dbContext.CaseFees.Include(t => t.CaseFeeDisbursements).First(t => t.Id == entity.Id);

            _dbContext.CaseFees.Remove(caseFeeInDB);

            // Only the parent is audited, and its old value is serialized from the passed entity,
            // not from the loaded row.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                DateTime dtNow = _dbContext.GetCurrentDateTime();

                Audit a = new Audit
                {
                    TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                    Action = "Deleted",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = dtNow,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = dtNow
                };
                a.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.Audits.Add(a);
            }
        }
        /// <summary>
        /// Get CaseFee by id
        /// </summary>
        /// <param name="Id">CaseFee id</param>
        /// <returns>CaseFee if found</returns>
        public CaseFee ById(long Id)
        {
            // Returns null when no fee has this Id; otherwise the parent and each disbursement are
            // marked clean.
            CaseFee _rtn = _dbContext.CaseFees.Include(t => t.CaseFeeDisbursements).FirstOrDefault(t => t.Id == Id);

            if (_rtn != null)
            {
                _rtn.Dirty = false;
            }
            else
            {
                return null;
            }


            foreach (CaseFeeDisbursement i in _rtn.CaseFeeDisbursements)
            {
                i.Dirty = false;
            }

            // Runs only for a found row, after every Dirty flag is cleared, as the last step
            // before returning.
            _rtn.UpdateDBCopy();

            return _rtn;
        }
        public CaseFee ByIdWithNoLock(long id)
        {
            // Runs ById inside a transaction scope at ReadUncommitted isolation; exceptions are
            // rethrown with their original stack.
            System.Transactions.TransactionScope ts = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(ts);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(ts);
            }
        }
        public List<CaseFee> GetAll()
        {
            // Loads every fee with its disbursements and marks them all clean; unlike ById, no
            // UpdateDBCopy call is made here.
            List<CaseFee> _rtn = _dbContext.CaseFees.Include(t => t.CaseFeeDisbursements).ToList();

            foreach (CaseFee i in _rtn)
            {
                i.Dirty = false;
                foreach (CaseFeeDisbursement j in i.CaseFeeDisbursements)
                {
                    j.Dirty = false;
                }
            }

            return _rtn;
        }

    }
}
