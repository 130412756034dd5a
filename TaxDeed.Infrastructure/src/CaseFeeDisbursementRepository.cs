/*
 * Repository for case fee disbursements, working through one shared database context and writing
 * audit rows beside each change. ById clears the Dirty flag and calls UpdateDBCopy, and Modify
 * later uses the resulting DBSynch value to find or attach the tracked row. When Dirty is set,
 * Modify copies the entity's values onto that row. Add and Delete stamp the row or remove it and
 * queue an audit record. Nothing here saves; callers commit through UnitofWork after calling Init
 * to set the user id used for stamping.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.DBContext;
using System.Data.Entity.Core.Objects;
using System.Transactions;

namespace TaxDeed.Infrastructure.Repositories
{
    public class CaseFeeDisbursementRepository : ICaseFeeDisbursementRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Defaults to 0 until Init runs, and every stamp and audit record written before then
        /// carries user id 0.
        /// </summary>
        private long _loggedinUserId;
        public CaseFeeDisbursementRepository(IDBContext dbContext)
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
            _loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Marks every loaded disbursement clean. Unlike ById, it does not call UpdateDBCopy.
        /// </summary>
        public List<CaseFeeDisbursement> GetAll()
        {
            var caseFeeDisbursements = _dbContext.CaseFeeDisbursements
										.ToList();
            foreach (var item in caseFeeDisbursements)
            {
                item.Dirty = false;
            }
            return caseFeeDisbursements;
        }

        /// <summary>
        /// Finds the tracked row in one of three ways and copies the entity's values onto it only
        /// when Dirty is set. A clean entity leaves the row unchanged, though an attached DBSynch
        /// copy stays tracked. First throws if no row has entity.Id.
        /// </summary>
        public void Modify(CaseFeeDisbursement entity)
        {
            var now = _dbContext.GetCurrentDateTime();
            var caseFeeDisbursementInDB = entity.DBSynch;
            if (caseFeeDisbursementInDB == null)
            {
                caseFeeDisbursementInDB = _dbContext.CaseFeeDisbursements
										
						.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.CaseFeeDisbursements.Local.Any(e => e.Id == entity.Id))
            {
                _dbContext.CaseFeeDisbursements.Attach(caseFeeDisbursementInDB);
            }
            else if (!entity.DontResetDBSynch)
            {
                caseFeeDisbursementInDB = _dbContext.CaseFeeDisbursements
										
						.First(t => t.Id == entity.Id);
            }

            if (entity.Dirty == true)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // A zero creation date or user means the row was never stamped, so it takes the
                // modify values. For example, CreateDate MinValue becomes the new ModifyDate.
                if (entity.CreateDate == DateTime.MinValue) {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if(entity.CreateByUserId == 0) {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                entity.Dirty = false;
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    CaseFeeDisbursement oldCaseFeeDisbursementInDB = ReferenceEquals(caseFeeDisbursementInDB, entity) && entity.DBSynch != null ? entity.DBSynch : caseFeeDisbursementInDB;
                    var audit = new Audit()
                    {
                        TableId = entity.Id,
                        TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                        Action = "Modified",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = now,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = now,
                        NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
                        OldValue = FastSerialize.SerializeObject(oldCaseFeeDisbursementInDB, ObjectContext.GetObjectType(oldCaseFeeDisbursementInDB.GetType()).Name, TypeAccessor.Create(oldCaseFeeDisbursementInDB.GetType())),
                    };

                    _dbContext.Audits.Add(audit);
                }


                _dbContext.Entry(caseFeeDisbursementInDB).CurrentValues.SetValues(entity);


            }

        }
        /// <summary>
        /// Loads the tracked row and removes it. First throws for an unknown Id. The audit's
        /// OldValue is serialized from the passed entity, not from the loaded row.
        /// </summary>
        public void Delete(CaseFeeDisbursement entity)
        {
            var caseFeeDisbursementInDB = _dbContext.CaseFeeDisbursements
						.First(t => t.Id == entity.Id);
            _dbContext.CaseFeeDisbursements.Remove(caseFeeDisbursementInDB);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var now = _dbContext.GetCurrentDateTime();
                var audit = new Audit()
                {
                    TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                    Action = "Deleted",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = now,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = now,
                    OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
                };

                _dbContext.Audits.Add(audit);
            }

        }

    /// <summary>
    /// Stamps creation and modification with one now and the logged-in user before adding the row.
    /// Its Added audit goes to NeedToSaveAudits with a reference to the row in NeedToSave.
    /// </summary>
    public void Add(CaseFeeDisbursement entity)
        {
            var now = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;


            _dbContext.CaseFeeDisbursements.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit()
                {
                    NeedToSave = entity,
                    TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                    Action = "Added",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = now,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = now,
                    NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
                };

                _dbContext.NeedToSaveAudits.Add(audit);
            }

        }
        /// <summary>
        /// Returns null when no row matches. Otherwise it clears Dirty and calls UpdateDBCopy
        /// before returning the row.
        /// </summary>
        public CaseFeeDisbursement ById(long Id)
        {
            var caseFeeDisbursement = _dbContext.CaseFeeDisbursements
										.FirstOrDefault(t => t.Id == Id);
            if (caseFeeDisbursement != null)
            {
                caseFeeDisbursement.Dirty = false;
            }
            else
            {
                return null;
            }

            caseFeeDisbursement.UpdateDBCopy();

            return caseFeeDisbursement;
        }

        /// <summary>
        /// Runs ById inside a read-uncommitted transaction. On an exception it calls
        /// RollBackTransaction and rethrows, and the finally block calls CommitTransaction on every
        /// path.
        /// </summary>
        public CaseFeeDisbursement ByIdWithNoLock(Int64 id)
        {
            var scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch
            {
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
