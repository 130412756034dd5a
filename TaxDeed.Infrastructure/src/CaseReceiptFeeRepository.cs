/*
 * Persists CaseReceiptFee records, which have no child collection handled here, through a shared
 * IDBContext. It adds creator and modifier stamps and an Audit row for each audited table. Init
 * sets the user id used in stamps and audits and should run before any write. ById marks the
 * loaded row clean and calls UpdateDBCopy; Modify then uses DBSynch and Dirty to pick the tracked
 * row to update and the old values to audit. Changes and audits are only staged in the context,
 * which callers reach through UnitofWork to commit.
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
    /// CaseReceiptFee repository implement for db
    /// </summary>
    public class CaseReceiptFeeRepository : ICaseReceiptFeeRepository
    {
        /// <summary>
        /// Shared context that also serves as the unit of work, so changes and audits staged here
        /// are committed through it.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// User id for every stamp and audit; it stays 0 until Init is called.
        /// </summary>
        private long _loggedinUserId;

        /// <summary>
        /// CaseReceiptFee repository constructor
        /// </summary>
        /// <param name="dbContext"></param>
        public CaseReceiptFeeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }
        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }
        /// <summary>
        /// Add CaseReceiptFee item into database
        /// </summary>
        /// <param name="entity">CaseReceiptFee entity</param>
        public void Add(CaseReceiptFee entity)
        {
            // One timestamp is used for the create and modify stamps and the audit, so all of them
            // match.
            DateTime dtNow = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = dtNow;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;


            // add parent object
            _dbContext.CaseReceiptFees.Add(entity);

            // Added rows are audited through NeedToSaveAudits with a NeedToSave reference to the
            // row, not through Audits as the modify and delete audits are.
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
        /// Modify CaseReceiptFee entity
        /// </summary>
        /// <param name="entity">CaseReceiptFee entity to update</param>
        public void Modify(CaseReceiptFee entity)
        {
            DateTime dtNow = _dbContext.GetCurrentDateTime();

            // Starts from the DBSynch copy kept on the entity; when it is absent, the stored row
            // is loaded, and First throws if the Id is missing.
            CaseReceiptFee objectInDB = entity.DBSynch;
            if (objectInDB == null)
            {
                objectInDB = _dbContext.CaseReceiptFees.First(t => t.Id == entity.Id);
            }
            else
            {
                // only attach entity that's not already attach
                if (!_dbContext.CaseReceiptFees.Local.Any(e => e.Id == entity.Id))// if not attached
                {
                    // The copy is not tracked yet, so it is attached as the row that SetValues
                    // will update.
                    _dbContext.CaseReceiptFees.Attach(objectInDB);
                }
                else if(!entity.DontResetDBSynch) // if already attached, only re-sync when allowed
                {
                    // The query returns the instance already tracked for this key, possibly the
                    // entity itself; with DontResetDBSynch set, the DBSynch copy is kept instead.
                    objectInDB = _dbContext.CaseReceiptFees.First(t => t.Id == entity.Id);
                }
            }

            // A clean entity is left untouched: it gets no stamps, no audit and no SetValues call.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                // This is a second clock read, separate from the dtNow used for the audit's dates.
                entity.ModifyDate = _dbContext.GetCurrentDateTime();

                // Fills in create fields that were never set. Example: CreateDate MinValue and
                // CreateByUserId 0 take the new ModifyDate and the logged-in user.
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
                    a.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // Serialized before SetValues below overwrites objectInDB, so the old value
                    // differs from the new one.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    CaseReceiptFee oldObjectInDB = ReferenceEquals(objectInDB, entity) && entity.DBSynch != null ? entity.DBSynch : objectInDB;
                    a.OldValue = FastSerialize.SerializeObject(oldObjectInDB, ObjectContext.GetObjectType(oldObjectInDB.GetType()).Name, TypeAccessor.Create(oldObjectInDB.GetType()));

                    _dbContext.Audits.Add(a);
                }

                // Copies the entity's scalar values onto the tracked row so EF marks the changed
                // columns as modified.
                _dbContext.Entry(objectInDB).CurrentValues.SetValues(entity);
            }
        }
        /// <summary>
        /// Delete entity from database
        /// </summary>
        /// <param name="entity">CaseReceiptFee entity to delete</param>
        public void Delete(CaseReceiptFee entity)
        {
            // Loads the stored row so the tracked instance is the one removed; First throws if no
            // row has this Id.
            CaseReceiptFee caseReceiptFeeInDB = _dbContext.CaseReceiptFees.First(t => t.Id == entity.Id);

            _dbContext.CaseReceiptFees.Remove(caseReceiptFeeInDB);

            // The time is read only when the table is audited, and the old value is serialized
            // from the passed entity.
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
        /// Get CaseReceiptFee by id
        /// </summary>
        /// <param name="Id">CaseReceiptFee id</param>
        /// <returns>CaseReceiptFee if found</returns>
        public CaseReceiptFee ById(long Id)
        {
            // Returns null when no row has this Id; a found row is marked clean before
            // UpdateDBCopy runs.
            CaseReceiptFee _rtn = _dbContext.CaseReceiptFees.FirstOrDefault(t => t.Id == Id);

            if (_rtn != null)
            {
                _rtn.Dirty = false;
            }
            else
            {
                return null;
            }


            _rtn.UpdateDBCopy();

            return _rtn;
        }
        public CaseReceiptFee ByIdWithNoLock(long id)
        {
            // Runs ById inside a ReadUncommitted transaction scope; exceptions are rethrown with
            // their original stack.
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
        public List<CaseReceiptFee> GetAll()
        {
            // Loads every row and marks each one clean; unlike ById, no UpdateDBCopy call is made.
            List<CaseReceiptFee> _rtn = _dbContext.CaseReceiptFees.ToList();

            foreach (CaseReceiptFee i in _rtn)
            {
                i.Dirty = false;
            }

            return _rtn;
        }

    }
}
