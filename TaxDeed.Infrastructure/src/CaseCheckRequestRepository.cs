/*
 * Repository for case check requests and the fee rows they own, working through one shared
 * database context and writing audit rows beside each change. Reads clear the Dirty flag on the
 * request and its fees, and ById also calls UpdateDBCopy. Modify finds the tracked row in one of
 * three ways, copies the request's values onto it when Dirty is set, and then reconciles the fees:
 * it updates matched dirty fees, removes missing ones and adds new ones. Added rows are audited
 * through NeedToSaveAudits, while changes and deletions go to Audits. Nothing here saves; callers
 * commit through UnitofWork after calling Init.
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
    public class CaseCheckRequestRepository : ICaseCheckRequestRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Defaults to 0 until Init runs, so any write made before Init stamps user id 0 on the
        /// rows and on their audit records.
        /// </summary>
        private long _loggedinUserId;
        public CaseCheckRequestRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the same context the repository writes into, so callers commit the pending rows
        /// and Audits entries by saving through this unit of work.
        /// </summary>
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
        /// Loads every request with its fees in one query and marks them all clean. Unlike ById, it
        /// does not call UpdateDBCopy.
        /// </summary>
        public List<CaseCheckRequest> GetAll()
        {
            var caseCheckRequests = _dbContext.CaseCheckRequests
				 .Include(i => i.CaseCheckRequestFees)
										.ToList();
            foreach (var item in caseCheckRequests)
            {
                item.Dirty = false;
                foreach (var item2 in item.CaseCheckRequestFees)
                {
                    item2.Dirty = false;
                }

            }
            return caseCheckRequests;
        }

        /// <summary>
        /// Applies an edited request and its fee collection to the tracked row. A clean request has
        /// only its fees reconciled, and none of its own values are copied. First throws if no row
        /// has entity.Id.
        /// </summary>
        public void Modify(CaseCheckRequest entity)
        {
            var now = _dbContext.GetCurrentDateTime();
            var caseCheckRequestInDB = entity.DBSynch;
            // No DBSynch copy is set, so the tracked row is loaded from the context with its fees.
            if (caseCheckRequestInDB == null)
            {
                caseCheckRequestInDB = _dbContext.CaseCheckRequests
										.Include(i => i.CaseCheckRequestFees)
						.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.CaseCheckRequests.Local.Any(e => e.Id == entity.Id))
            {
                _dbContext.CaseCheckRequests.Attach(caseCheckRequestInDB);
            }
            else if (!entity.DontResetDBSynch)
            {
                caseCheckRequestInDB = _dbContext.CaseCheckRequests
										.Include(i => i.CaseCheckRequestFees)
						.First(t => t.Id == entity.Id);
            }

            if (entity.Dirty == true)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // A zero creation date or user means the row was never stamped, so it takes the
                // modify values. For example, CreateByUserId 0 with user 42 logged in becomes 42.
                if (entity.CreateDate == DateTime.MinValue) {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if(entity.CreateByUserId == 0) {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                entity.Dirty = false;
                // The audit check uses the type name from ObjectContext.GetObjectType, so an
                // entity proxy is audited under its entity name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    CaseCheckRequest oldCaseCheckRequestInDB = ReferenceEquals(caseCheckRequestInDB, entity) && entity.DBSynch != null ? entity.DBSynch : caseCheckRequestInDB;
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
                        OldValue = FastSerialize.SerializeObject(oldCaseCheckRequestInDB, ObjectContext.GetObjectType(oldCaseCheckRequestInDB.GetType()).Name, TypeAccessor.Create(oldCaseCheckRequestInDB.GetType())),
                    };

                    _dbContext.Audits.Add(audit);
                }


                // Copies the request's scalar values onto the tracked row. The fee collection is
                // handled separately below.
                _dbContext.Entry(caseCheckRequestInDB).CurrentValues.SetValues(entity);


            }


            // Works from a snapshot of the tracked fees, so removing a fee from the set during the
            // loop cannot change the list being walked. The same snapshot tells the loop below
            // which fees are new.
            var caseCheckRequestFeeInDBList = caseCheckRequestInDB.CaseCheckRequestFees.ToList();
            foreach (var CaseCheckRequestFeeInDB in caseCheckRequestFeeInDBList)
            {
                // SingleOrDefault throws if the incoming collection holds two fees with this Id.
                var CaseCheckRequestFee = entity.CaseCheckRequestFees.SingleOrDefault(i => i.Id == CaseCheckRequestFeeInDB.Id);
                if (CaseCheckRequestFee != null)
                {
                    // A matched fee that is not dirty is left as it is, with no stamping, audit or
                    // value copy.
                    if (CaseCheckRequestFee.Dirty == true)
                    {
                        CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                        CaseCheckRequestFee.ModifyDate = now;
                        // Fills a missing creation date or user the same way the request does, but
                        // uses the single now taken at the start.
                        if (CaseCheckRequestFee.CreateDate == DateTime.MinValue) {
                            CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                        }
                        if (CaseCheckRequestFee.CreateByUserId == 0) {
                            CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                        }

                        CaseCheckRequestFee.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                        {
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            CaseCheckRequestFee oldCaseCheckRequestFeeInDB = ReferenceEquals(CaseCheckRequestFeeInDB, CaseCheckRequestFee) && _dbContext.Entry(CaseCheckRequestFeeInDB).State != EntityState.Added ? (CaseCheckRequestFee)_dbContext.Entry(CaseCheckRequestFeeInDB).OriginalValues.ToObject() : CaseCheckRequestFeeInDB;
                            var audit = new Audit()
                            {
                                TableId = CaseCheckRequestFee.Id,
                                TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                                Action = "Modified",
                                CreateByUserId = _loggedinUserId,
                                CreateDate = now,
                                ModifyByUserId = _loggedinUserId,
                                ModifyDate = now,
                                NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name, TypeAccessor.Create(CaseCheckRequestFee.GetType())),
                                OldValue = FastSerialize.SerializeObject(oldCaseCheckRequestFeeInDB, ObjectContext.GetObjectType(oldCaseCheckRequestFeeInDB.GetType()).Name, TypeAccessor.Create(oldCaseCheckRequestFeeInDB.GetType())),
                            };

                            _dbContext.Audits.Add(audit);
                        }


                        _dbContext.Entry(CaseCheckRequestFeeInDB).CurrentValues.SetValues(CaseCheckRequestFee);


                    }
                }
                else
                {
                    _dbContext.CaseCheckRequestFees.Remove(CaseCheckRequestFeeInDB);
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name))
                    {
                        var audit = new Audit()
                        {
                            TableId = CaseCheckRequestFeeInDB.Id,
                            TableName = ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name,
                            Action = "Deleted",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = now,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = now,
                            OldValue = FastSerialize.SerializeObject(CaseCheckRequestFeeInDB, ObjectContext.GetObjectType(CaseCheckRequestFeeInDB.GetType()).Name, TypeAccessor.Create(CaseCheckRequestFeeInDB.GetType())),
                        };

                        _dbContext.Audits.Add(audit);
                    }

                }
            }
            var CollectionCaseCheckRequestFees = entity.CaseCheckRequestFees;
            foreach (var CaseCheckRequestFee in CollectionCaseCheckRequestFees)
            {
                // Any incoming fee whose Id matches no tracked fee counts as new, including a fee
                // with Id 0.
                var isNewCaseCheckRequestFee = !caseCheckRequestFeeInDBList.Any(i => i.Id == CaseCheckRequestFee.Id);
                if (isNewCaseCheckRequestFee)
                {
                    CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                    CaseCheckRequestFee.ModifyDate = now;
                    // A new fee always gets both creation and modify stamps, whatever values it
                    // arrived with.
                    CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                    CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                    CaseCheckRequestFee.Dirty = false;
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                    {
                        // Audits for added rows go to NeedToSaveAudits with a reference to the row
                        // in NeedToSave, not to Audits.
                        var audit = new Audit()
                        {
                            NeedToSave = CaseCheckRequestFee,
                            TableId = CaseCheckRequestFee.Id,
                            TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                            Action = "Added",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = now,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = now,
                            NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name, TypeAccessor.Create(CaseCheckRequestFee.GetType())),
                        };

                        _dbContext.NeedToSaveAudits.Add(audit);
                    }

                    // Adding the fee to the tracked request's collection is what brings it into
                    // the context for the next save.
                    caseCheckRequestInDB.CaseCheckRequestFees.Add(CaseCheckRequestFee);
                }
            }
        }
        /// <summary>
        /// Loads the tracked row with its fees before removing it. First throws when the Id is not
        /// found. The audit's OldValue is serialized from the passed entity, not from the loaded
        /// row.
        /// </summary>
        public void Delete(CaseCheckRequest entity)
        {
            var caseCheckRequestInDB = _dbContext.CaseCheckRequests
			 .Include(i => i.CaseCheckRequestFees)
						.First(t => t.Id == entity.Id);
            _dbContext.CaseCheckRequests.Remove(caseCheckRequestInDB);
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
    /// Stamps the request and every fee with the same now and the logged-in user, and queues an
    /// Added audit for each before the request goes into the set. Adding the request also brings
    /// the fees in its collection into the context.
    /// </summary>
    public void Add(CaseCheckRequest entity)
        {
            var now = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;

            foreach (var CaseCheckRequestFee in entity.CaseCheckRequestFees)
            {
                CaseCheckRequestFee.ModifyByUserId = _loggedinUserId;
                CaseCheckRequestFee.ModifyDate = now;
                CaseCheckRequestFee.CreateDate = CaseCheckRequestFee.ModifyDate.Value;
                CaseCheckRequestFee.CreateByUserId = CaseCheckRequestFee.ModifyByUserId.Value;
                CaseCheckRequestFee.Dirty = false;
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name))
                {
                    var audit = new Audit()
                    {
                        NeedToSave = CaseCheckRequestFee,
                        TableId = CaseCheckRequestFee.Id,
                        TableName = ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name,
                        Action = "Added",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = now,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = now,
                        NewValue = FastSerialize.SerializeObject(CaseCheckRequestFee, ObjectContext.GetObjectType(CaseCheckRequestFee.GetType()).Name, TypeAccessor.Create(CaseCheckRequestFee.GetType())),
                    };

                    _dbContext.NeedToSaveAudits.Add(audit);
                }

            }

            _dbContext.CaseCheckRequests.Add(entity);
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
        /// Returns null when no row matches. Otherwise it clears Dirty on the request and its fees
        /// and then calls UpdateDBCopy on the request only.
        /// </summary>
        public CaseCheckRequest ById(long Id)
        {
            var caseCheckRequest = _dbContext.CaseCheckRequests
											.Include(i => i.CaseCheckRequestFees)
							.FirstOrDefault(t => t.Id == Id);
            if (caseCheckRequest != null)
            {
                caseCheckRequest.Dirty = false;
            }
            else
            {
                return null;
            }
            foreach (var item in caseCheckRequest.CaseCheckRequestFees)
            {
                item.Dirty = false;
            }

            caseCheckRequest.UpdateDBCopy();

            return caseCheckRequest;
        }

        /// <summary>
        /// Runs ById inside a read-uncommitted transaction. On an exception it calls
        /// RollBackTransaction and rethrows, and the finally block calls CommitTransaction on every
        /// path.
        /// </summary>
        public CaseCheckRequest ByIdWithNoLock(Int64 id)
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
