/*
 * Loads, adds, modifies and deletes case receipts together with their child fee rows through an
 * Entity Framework context, stamping creating and modifying user and date and writing audit
 * entries as it goes. Init has to run first, because every stamp and audit takes its user id from
 * it. Read methods clear the Dirty flags so loaded rows don't count as edits, and Modify compares
 * an incoming receipt with a stored copy before copying values across and reconciling the fees.
 * None of the methods saves; they only change what the context tracks, and the context is also
 * returned as UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
    public class CaseReceiptRepository : ICaseReceiptRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Set only by Init; until then it stays 0, and that 0 ends up in every stamp and audit
        /// row.
        /// </summary>
        private Int64 _loggedinUserId;

        public CaseReceiptRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        #region CaseReceiptRepositoryBase Members

        /// <summary>
        /// Returns the same context the methods below write into, so committing through this unit
        /// of work persists whatever they queued.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return this._dbContext; }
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
        /// Fees are eager-loaded and every receipt and fee has Dirty cleared, so an unedited row
        /// passed back to Modify copies nothing. Unlike ById, this does not call UpdateDBCopy.
        /// </summary>
        public List<CaseReceipt> GetAll()
        {
            var list = _dbContext.CaseReceipts.Include("CaseReceiptFees").ToList<CaseReceipt>();
            
            foreach(var item in list)
            {
                item.Dirty = false;
                foreach(var item2 in item.CaseReceiptFees)
                {
                    item2.Dirty = false;
                    
                }
            }
            
            return list;
        }

        /// <summary>
        /// Finds a stored version of the receipt, copies the root values onto it when the receipt
        /// is dirty, then reconciles fees: matched dirty fees are updated, stored fees absent from
        /// the entity are removed, and fees with unknown Ids are added.
        /// </summary>
        public void Modify(CaseReceipt entity)
        {
            // Taken once and used for every fee stamp and audit date; the root ModifyDate reads
            // the clock again, so it can differ slightly from these.
            var _CurrentDate = _dbContext.GetCurrentDateTime();
            CaseReceipt _CaseReceiptInDB = entity.DBSynch;

            // Four cases choose the stored copy: no DBSynch means it is queried from the database;
            // a DBSynch whose Id the context doesn't track is attached; a tracked Id is queried
            // again unless DontResetDBSynch is set. First throws when no row has the Id.
            if (_CaseReceiptInDB == null)
            {
                _CaseReceiptInDB = _dbContext.CaseReceipts.Include("CaseReceiptFees").First(t => t.Id == entity.Id);
            }
            else if (_dbContext.CaseReceipts.Local.Any(e => e.Id == entity.Id) == false)
            {
                // Attach tracks the copy as unchanged, so the later SetValues marks only the
                // properties that differ as modified.
                _dbContext.CaseReceipts.Attach(_CaseReceiptInDB);
            }

            else if (!entity.DontResetDBSynch)
            {
                _CaseReceiptInDB = _dbContext.CaseReceipts.Include("CaseReceiptFees").First(t => t.Id == entity.Id);
            }
            else
            {
                // A second instance with this Id cannot be attached, so the receipt the context
                // already tracks is used as the stored row.
                _CaseReceiptInDB = _dbContext.CaseReceipts.Local.First(e => e.Id == entity.Id);
            }



            // A clean root skips stamping, audit and value copying, but the fee reconciliation
            // below still runs.
            if (entity.Dirty)
            {


                // Root Object
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();

                // A receipt that reaches Modify without create stamps takes them from the new
                // modify stamp, so CreateDate equals ModifyDate.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }

                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                entity.Dirty = false;

                // GetObjectType maps a proxy type back to its entity type, so the audit check and
                // TableName use the entity's name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit _OneAudit = new Audit();
                    _OneAudit.TableId = entity.Id;
                    _OneAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    _OneAudit.Action = "Modified";
                    _OneAudit.CreateByUserId = _loggedinUserId;
                    _OneAudit.CreateDate = _CurrentDate; 
                    _OneAudit.ModifyByUserId = _loggedinUserId;
                    _OneAudit.ModifyDate = _CurrentDate; 
                    _OneAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // Serialized before SetValues runs below, so OldValue still holds the stored
                    // values rather than the incoming ones.
                    _OneAudit.OldValue = FastSerialize.SerializeObject(_CaseReceiptInDB, ObjectContext.GetObjectType(_CaseReceiptInDB.GetType()).Name, TypeAccessor.Create(_CaseReceiptInDB.GetType()));

                    _dbContext.Audits.Add(_OneAudit);
                }

                // SetValues copies scalar values only; the fee collection is not touched, which is
                // why fees are reconciled separately.
                _dbContext.Entry(_CaseReceiptInDB).CurrentValues.SetValues(entity);
            }


            // A snapshot list is needed because the loop removes fees and the next loop adds fees
            // to the same collection.
            var dbCaseReceiptFees = _CaseReceiptInDB.CaseReceiptFees.ToList();
            foreach (var CaseReceiptFeeInDB in dbCaseReceiptFees)
            {
                // Delete CaseReceiptFee
                var CaseReceiptFee = entity.CaseReceiptFees.SingleOrDefault(i => i.Id == CaseReceiptFeeInDB.Id);
                if (CaseReceiptFee != null)
                {



                    // A matched fee that is not dirty is left exactly as stored.
                    if (CaseReceiptFee.Dirty)
                    {


                        CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                        CaseReceiptFee.ModifyDate = _CurrentDate;

                        if (CaseReceiptFee.CreateDate == DateTime.MinValue)
                        {
                            CaseReceiptFee.CreateDate = CaseReceiptFee.ModifyDate.Value;
                        }

                        if (CaseReceiptFee.CreateByUserId == 0)
                        {
                            CaseReceiptFee.CreateByUserId = CaseReceiptFee.ModifyByUserId.Value;
                        }

                        CaseReceiptFee.Dirty = false;

                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name))
                        {
                            Audit _OneAudit = new Audit();
                            _OneAudit.TableId = CaseReceiptFee.Id;
                            _OneAudit.TableName = ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name;
                            _OneAudit.Action = "Modified";
                            _OneAudit.CreateByUserId = _loggedinUserId;
                            _OneAudit.CreateDate = _CurrentDate; 
                            _OneAudit.ModifyByUserId = _loggedinUserId;
                            _OneAudit.ModifyDate = _CurrentDate; 
                            _OneAudit.NewValue = FastSerialize.SerializeObject(CaseReceiptFee, ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name, TypeAccessor.Create(CaseReceiptFee.GetType()));
                            _OneAudit.OldValue = FastSerialize.SerializeObject(CaseReceiptFeeInDB, ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name, TypeAccessor.Create(CaseReceiptFeeInDB.GetType()));

                            _dbContext.Audits.Add(_OneAudit);
                        }

                        _dbContext.Entry(CaseReceiptFeeInDB).CurrentValues.SetValues(CaseReceiptFee);
                    }
                }
                else
                {
                    // A stored fee the incoming receipt no longer holds is marked for deletion;
                    // its audit carries only OldValue.
                    _dbContext.CaseReceiptFees.Remove(CaseReceiptFeeInDB);

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name))
                    {
                        Audit _OneAudit = new Audit();
                        _OneAudit.TableId = CaseReceiptFeeInDB.Id;
                        _OneAudit.TableName = ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name;
                        _OneAudit.Action = "Deleted";
                        _OneAudit.CreateByUserId = _loggedinUserId;
                        _OneAudit.CreateDate = _CurrentDate; 
                        _OneAudit.ModifyByUserId = _loggedinUserId;
                        _OneAudit.ModifyDate = _CurrentDate; 
                        _OneAudit.OldValue = FastSerialize.SerializeObject(CaseReceiptFeeInDB, ObjectContext.GetObjectType(CaseReceiptFeeInDB.GetType()).Name, TypeAccessor.Create(CaseReceiptFeeInDB.GetType()));

                        _dbContext.Audits.Add(_OneAudit);
                    }
                }
            }
            /////////// Add CaseReceiptFees

            // Add CaseReceiptFee
            foreach (var CaseReceiptFee in entity.CaseReceiptFees)
            {
                // Checked against the snapshot, so a fee added earlier in this loop is not counted
                // as stored.
                if (dbCaseReceiptFees.Any(i => i.Id == CaseReceiptFee.Id) == false)
                {
                    CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                    CaseReceiptFee.ModifyDate = _CurrentDate;
                    // Unlike matched fees, a new fee's create stamps are always overwritten, even
                    // when already set.
                    CaseReceiptFee.CreateDate = CaseReceiptFee.ModifyDate.Value;
                    CaseReceiptFee.CreateByUserId = CaseReceiptFee.ModifyByUserId.Value;
                    CaseReceiptFee.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name))
                    {
                        Audit _OneAudit = new Audit();
                        // The fee itself rides along in NeedToSave and the audit goes to
                        // NeedToSaveAudits, not Audits, whereas modifications and deletions are
                        // written to Audits directly.
                        _OneAudit.NeedToSave = CaseReceiptFee;
                        _OneAudit.TableId = CaseReceiptFee.Id;
                        _OneAudit.TableName = ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name;
                        _OneAudit.Action = "Added";
                        _OneAudit.CreateByUserId = _loggedinUserId;
                        _OneAudit.CreateDate = _CurrentDate; 
                        _OneAudit.ModifyByUserId = _loggedinUserId;
                        _OneAudit.ModifyDate = _CurrentDate; 
                        _OneAudit.NewValue = FastSerialize.SerializeObject(CaseReceiptFee, ObjectContext.GetObjectType(CaseReceiptFee.GetType()).Name, TypeAccessor.Create(CaseReceiptFee.GetType()));

                        _dbContext.NeedToSaveAudits.Add(_OneAudit);
                    }

                    // Adding to the stored receipt's tracked collection is what puts the new fee
                    // into the context.
                    _CaseReceiptInDB.CaseReceiptFees.Add(CaseReceiptFee);
                }
            }
        }

        /// <summary>
        /// The receipt and its fees are loaded by Id, so First throws if none exists. The audit's
        /// OldValue is built from the passed entity, not from the loaded row, and the fees get no
        /// audit rows of their own.
        /// </summary>
        public void Delete(CaseReceipt entity)
        {
            CaseReceipt _CaseReceiptInDB = _dbContext.CaseReceipts.Include("CaseReceiptFees").First(t => t.Id == entity.Id);
            _dbContext.CaseReceipts.Remove(_CaseReceiptInDB);


            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit _OneAudit = new Audit();
                _OneAudit.TableId = entity.Id;
                _OneAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                _OneAudit.Action = "Deleted";
                var _CurrentDate = _dbContext.GetCurrentDateTime();
                _OneAudit.CreateByUserId = _loggedinUserId;
                _OneAudit.CreateDate = _CurrentDate; 
                _OneAudit.ModifyByUserId = _loggedinUserId;
                _OneAudit.ModifyDate = _CurrentDate; 
                _OneAudit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.Audits.Add(_OneAudit);
            }



        }

        /// <summary>
        /// Stamps the receipt and each fee with one time and the logged-in user, overwriting any
        /// existing stamps, queues an "Added" audit per fee, then adds the receipt and queues its
        /// own audit.
        /// </summary>
        public void Add(CaseReceipt entity)
        {

            // Root Object
            var _CurrentDate = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = _CurrentDate;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;


            // Collections child Table
            foreach (var _CaseReceiptFee in entity.CaseReceiptFees)
            {
                _CaseReceiptFee.ModifyByUserId = _loggedinUserId;
                _CaseReceiptFee.ModifyDate = _CurrentDate;
                _CaseReceiptFee.CreateDate = _CaseReceiptFee.ModifyDate.Value;
                _CaseReceiptFee.CreateByUserId = _CaseReceiptFee.ModifyByUserId.Value;
                _CaseReceiptFee.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(_CaseReceiptFee.GetType()).Name))
                {
                    Audit _OneAudit = new Audit();
                    _OneAudit.NeedToSave = _CaseReceiptFee;
                    _OneAudit.TableId = _CaseReceiptFee.Id;
                    _OneAudit.TableName = ObjectContext.GetObjectType(_CaseReceiptFee.GetType()).Name;
                    _OneAudit.Action = "Added";
                    _OneAudit.CreateByUserId = _loggedinUserId;
                    _OneAudit.CreateDate = _CurrentDate; 
                    _OneAudit.ModifyByUserId = _loggedinUserId;
                    _OneAudit.ModifyDate = _CurrentDate; 
                    _OneAudit.NewValue = FastSerialize.SerializeObject(_CaseReceiptFee, ObjectContext.GetObjectType(_CaseReceiptFee.GetType()).Name, TypeAccessor.Create(_CaseReceiptFee.GetType()));

                    _dbContext.NeedToSaveAudits.Add(_OneAudit);
                }



            }


            // Adding the receipt to the set also adds the fees in its collection.
            _dbContext.CaseReceipts.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit _OneAudit = new Audit();
                // As in Modify, audits for added rows reference the entity through NeedToSave and
                // go to NeedToSaveAudits.
                _OneAudit.NeedToSave = entity;
                _OneAudit.TableId = entity.Id;
                _OneAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                _OneAudit.Action = "Added";
                _OneAudit.CreateByUserId = _loggedinUserId;
                _OneAudit.CreateDate = _CurrentDate; 
                _OneAudit.ModifyByUserId = _loggedinUserId;
                _OneAudit.ModifyDate = _CurrentDate; 
                _OneAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.NeedToSaveAudits.Add(_OneAudit);
            }



        }

        /// <summary>
        /// Returns null when no receipt has the Id; otherwise clears Dirty on the receipt and every
        /// fee before UpdateDBCopy runs, so the copy is taken from the clean state.
        /// </summary>
        public CaseReceipt ById(Int64 Id)
        {
            CaseReceipt _CaseReceiptInDB = _dbContext.CaseReceipts.Include("CaseReceiptFees").FirstOrDefault(t => t.Id == Id);

            if (_CaseReceiptInDB != null)
            {
                _CaseReceiptInDB.Dirty = false;
            }
            else
            {
                return null;
            }


            foreach (var _CaseReceiptFee in _CaseReceiptInDB.CaseReceiptFees)
            {
                _CaseReceiptFee.Dirty = false;
            }


            _CaseReceiptInDB.UpdateDBCopy();


            return _CaseReceiptInDB;
        }

        /// <summary>
        /// Runs ById inside a read-uncommitted transaction, so the read can see rows other
        /// transactions have not yet committed.
        /// </summary>
        public TaxDeed.Domain.Entities.CaseReceipt ByIdWithNoLock(Int64 id)
        {
            var transactionScope = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);

            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(transactionScope);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(transactionScope);
            }

            
        }

        #endregion

    }
}
