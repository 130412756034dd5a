/*
 * Persists Receipt aggregates, each a receipt with its ReceiptGL and ReceiptPayment child rows,
 * through an Entity Framework context. For every add, change or delete of a table that the context
 * says needs auditing, it also writes an Audit row. The read methods load a receipt with both
 * child collections and clear every Dirty flag, so later edits by callers mark only what changed.
 * Modify then finds the context-tracked copy of the receipt and copies over only Dirty rows; it
 * deletes children missing from the edited receipt and adds children the tracked copy lacks. No
 * method here saves, so all changes stay pending in the context exposed as UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using System.Transactions;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ReceiptRepository : IReceiptRepository
    {
        /// <summary>
        /// The same context is returned as UnitofWork, so every pending add, removal and audit made
        /// here lives in it until it is saved.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// Set only by Init, which must run before Add, Modify or Delete; until then it holds 0,
        /// and 0 is what CreateByUserId, ModifyByUserId and every audit would record.
        /// </summary>
        private long _loggedinUserId;
        public ReceiptRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        public IUnitofWork UnitofWork { get { return _dbContext; } }
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }
        /// <summary>
        /// Time comes from the context rather than the local clock, the same source every stamp in
        /// this class uses.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }
        /// <summary>
        /// Loads every receipt with both child collections eagerly, then clears Dirty on the
        /// receipt and on each child so nothing counts as edited yet; unlike ById it does not call
        /// UpdateDBCopy.
        /// </summary>
        public List<Receipt> GetAll()
        {
            List<Receipt> list = _dbContext.Receipts.Include(t => t.ReceiptGLs).Include(t => t.ReceiptPayments).ToList();
            foreach (var ele in list)
            {
                ele.Dirty = false;
                foreach (var item in ele.ReceiptGLs)
                {
                    item.Dirty = false;
                }
                foreach (var item in ele.ReceiptPayments)
                {
                    item.Dirty = false;
                }
            }

            return list;
        }
        /// <summary>
        /// Merges an edited receipt into the row the context tracks: the receipt's fields are
        /// copied only when Dirty, each child is matched by Id, and children are updated, deleted
        /// or added according to that match. Each audit is built ahead of the SetValues copy, so
        /// its OldValue is read before the copy overwrites it.
        /// </summary>
        public void Modify(Receipt entity)
        {
            // One timestamp shared by the child stamps and all audits of this call; the receipt's
            // own ModifyDate is read again further down.
            DateTime currentdatetime = _dbContext.GetCurrentDateTime();
            Receipt receiptindb = null;
            // With no DBSynch the tracked copy is loaded with both child collections; First throws
            // if no receipt has this Id.
            if (entity.DBSynch == null)
            {
                receiptindb = _dbContext.Receipts.Include(t => t.ReceiptGLs).Include(t => t.ReceiptPayments).First(t => t.Id == entity.Id);
            }
            else if (_dbContext.Receipts.Local.Any(e => e.Id == entity.Id) == false)
            {
                // DBSynch is attached only when the context tracks no receipt with this Id yet,
                // because attaching a second instance with an already tracked key makes EF throw;
                // the attached copy then becomes the target that SetValues writes into.
                _dbContext.Receipts.Attach(entity.DBSynch);
                receiptindb = entity.DBSynch;
            }
            else
            {
                // Here a receipt with this Id is already tracked, so the query hands back that
                // tracked instance rather than a new one; with DontResetDBSynch set, DBSynch is
                // used as the target instead.
                if (entity.DontResetDBSynch == false)
                {
                    receiptindb = _dbContext.Receipts.Include(t => t.ReceiptGLs).Include(t => t.ReceiptPayments).First(t => t.Id == entity.Id);
                }
                else
                {
                    receiptindb = entity.DBSynch ?? _dbContext.Receipts.Include(t => t.ReceiptGLs).Include(t => t.ReceiptPayments).First(t => t.Id == entity.Id);
                }
            }
            // Receipt fields are stamped and copied only when Dirty; the child passes below run
            // either way, so a clean receipt with edited children still has them merged.
            if (entity.Dirty == true)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Creation stamps are kept if already set and filled only when at their defaults:
                // if CreateDate is DateTime.MinValue and CreateByUserId is 0 with user 12 logged
                // in, CreateDate becomes the new ModifyDate and CreateByUserId becomes 12.
                entity.CreateDate = entity.CreateDate == DateTime.MinValue ? entity.ModifyDate.Value : entity.CreateDate;
                entity.CreateByUserId = entity.CreateByUserId == 0 ? entity.ModifyByUserId.Value : entity.CreateByUserId;
                entity.Dirty = false;
                // GetObjectType maps an EF proxy type back to its entity type, so the name checked
                // and stored is the entity's and not the proxy's.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentdatetime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentdatetime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Receipt oldReceiptindb = ReferenceEquals(receiptindb, entity) && entity.DBSynch != null ? entity.DBSynch : receiptindb;
                    // OldValue must be taken here, before SetValues below overwrites an attached
                    // or loaded target with the new values.
                    audit.OldValue = FastSerialize.SerializeObject(oldReceiptindb, ObjectContext.GetObjectType(oldReceiptindb.GetType()).Name, TypeAccessor.Create(oldReceiptindb.GetType()));
                    _dbContext.Audits.Add(audit);
                }
                // SetValues copies scalar property values onto the tracked copy; navigation
                // collections are not copied, which is why the children are merged one by one
                // below.
                _dbContext.Entry(receiptindb).CurrentValues.SetValues(entity);
            }
            // A snapshot list, so the loops walk a fixed set while Remove and Add change the
            // context and collection, and so the add pass compares against the children present
            // before this call's changes.
            List<ReceiptGL> listReceiptGLInDB = receiptindb.ReceiptGLs.ToList();
            foreach (ReceiptGL ReceiptGLInDB in listReceiptGLInDB)
            {
                // SingleOrDefault throws if the edited receipt holds two children with this Id;
                // null means the child was dropped and is deleted in the else branch.
                ReceiptGL ReceiptGL = entity.ReceiptGLs.SingleOrDefault(i => i.Id == ReceiptGLInDB.Id);
                if (ReceiptGL != null)
                {
                    // A matched child that is not Dirty is left untouched, with no stamp, no audit
                    // and no copy.
                    if (ReceiptGL.Dirty == true)
                    {
                        ReceiptGL.ModifyByUserId = _loggedinUserId;
                        ReceiptGL.ModifyDate = currentdatetime;
                        ReceiptGL.CreateDate = ReceiptGL.CreateDate == DateTime.MinValue ? ReceiptGL.ModifyDate.Value : ReceiptGL.CreateDate;
                        ReceiptGL.CreateByUserId = ReceiptGL.CreateByUserId == 0 ? ReceiptGL.ModifyByUserId.Value : ReceiptGL.CreateByUserId;
                        ReceiptGL.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptGL.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = ReceiptGL.Id;
                            audit.TableName = ObjectContext.GetObjectType(ReceiptGL.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = currentdatetime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = currentdatetime;
                            audit.NewValue = FastSerialize.SerializeObject(ReceiptGL, ObjectContext.GetObjectType(ReceiptGL.GetType()).Name, TypeAccessor.Create(ReceiptGL.GetType()));
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            ReceiptGL oldReceiptGLInDB = ReferenceEquals(ReceiptGLInDB, ReceiptGL) && _dbContext.Entry(ReceiptGLInDB).State != EntityState.Added ? (ReceiptGL)_dbContext.Entry(ReceiptGLInDB).OriginalValues.ToObject() : ReceiptGLInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldReceiptGLInDB, ObjectContext.GetObjectType(oldReceiptGLInDB.GetType()).Name, TypeAccessor.Create(oldReceiptGLInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        _dbContext.Entry(ReceiptGLInDB).CurrentValues.SetValues(ReceiptGL);
                    }
                }
                else
                {
                    // Removing through the DbSet marks the tracked row Deleted; its audit OldValue
                    // is that tracked row, not anything from the edited receipt.
                    _dbContext.ReceiptGLs.Remove(ReceiptGLInDB);
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptGLInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = ReceiptGLInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReceiptGLInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentdatetime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentdatetime;
                        audit.OldValue = FastSerialize.SerializeObject(ReceiptGLInDB, ObjectContext.GetObjectType(ReceiptGLInDB.GetType()).Name, TypeAccessor.Create(ReceiptGLInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }
            // A child counts as new when its Id is not in the snapshot: with tracked children 5
            // and 7 and edited children 7 and 0, child 5 was deleted above, 7 was updated if
            // Dirty, and 0 is added here.
            foreach (ReceiptGL ReceiptGL in entity.ReceiptGLs)
            {
                if (!listReceiptGLInDB.Any(i => i.Id == ReceiptGL.Id))
                {
                    ReceiptGL.ModifyByUserId = _loggedinUserId;
                    ReceiptGL.ModifyDate = currentdatetime;
                    // New children always take this call's time and user as creation stamps,
                    // overwriting any values they carried.
                    ReceiptGL.CreateDate = ReceiptGL.ModifyDate.Value;
                    ReceiptGL.CreateByUserId = ReceiptGL.ModifyByUserId.Value;
                    ReceiptGL.Dirty = false;
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptGL.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        // Added audits keep the child itself in NeedToSave and go to
                        // NeedToSaveAudits rather than Audits, unlike Modified and Deleted audits.
                        audit.NeedToSave = ReceiptGL;
                        audit.TableId = ReceiptGL.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReceiptGL.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentdatetime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentdatetime;
                        audit.NewValue = FastSerialize.SerializeObject(ReceiptGL, ObjectContext.GetObjectType(ReceiptGL.GetType()).Name, TypeAccessor.Create(ReceiptGL.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                    // Adding to the tracked copy's collection is what places the new child under
                    // the tracked receipt in the context.
                    receiptindb.ReceiptGLs.Add(ReceiptGL);
                }
            }
            // Payments go through the same update, delete and add passes as the GL rows above,
            // with their own snapshot list.
            List<ReceiptPayment> listReceiptPaymentInDB = receiptindb.ReceiptPayments.ToList();
            foreach (ReceiptPayment ReceiptPaymentInDB in listReceiptPaymentInDB)
            {
                ReceiptPayment ReceiptPayment = entity.ReceiptPayments.SingleOrDefault(i => i.Id == ReceiptPaymentInDB.Id);
                if (ReceiptPayment != null)
                {
                    if (ReceiptPayment.Dirty == true)
                    {
                        ReceiptPayment.ModifyByUserId = _loggedinUserId;
                        ReceiptPayment.ModifyDate = currentdatetime;
                        ReceiptPayment.CreateDate = ReceiptPayment.CreateDate == DateTime.MinValue ? ReceiptPayment.ModifyDate.Value : ReceiptPayment.CreateDate;
                        ReceiptPayment.CreateByUserId = ReceiptPayment.CreateByUserId == 0 ? ReceiptPayment.ModifyByUserId.Value : ReceiptPayment.CreateByUserId;
                        ReceiptPayment.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptPayment.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = ReceiptPayment.Id;
                            audit.TableName = ObjectContext.GetObjectType(ReceiptPayment.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = currentdatetime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = currentdatetime;
                            audit.NewValue = FastSerialize.SerializeObject(ReceiptPayment, ObjectContext.GetObjectType(ReceiptPayment.GetType()).Name, TypeAccessor.Create(ReceiptPayment.GetType()));
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            ReceiptPayment oldReceiptPaymentInDB = ReferenceEquals(ReceiptPaymentInDB, ReceiptPayment) && _dbContext.Entry(ReceiptPaymentInDB).State != EntityState.Added ? (ReceiptPayment)_dbContext.Entry(ReceiptPaymentInDB).OriginalValues.ToObject() : ReceiptPaymentInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldReceiptPaymentInDB, ObjectContext.GetObjectType(oldReceiptPaymentInDB.GetType()).Name, TypeAccessor.Create(oldReceiptPaymentInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        _dbContext.Entry(ReceiptPaymentInDB).CurrentValues.SetValues(ReceiptPayment);
                    }
                }
                else
                {
                    _dbContext.ReceiptPayments.Remove(ReceiptPaymentInDB);
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptPaymentInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = ReceiptPaymentInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReceiptPaymentInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentdatetime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentdatetime;
                        audit.OldValue = FastSerialize.SerializeObject(ReceiptPaymentInDB, ObjectContext.GetObjectType(ReceiptPaymentInDB.GetType()).Name, TypeAccessor.Create(ReceiptPaymentInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }
            foreach (ReceiptPayment ReceiptPayment in entity.ReceiptPayments)
            {
                if (!listReceiptPaymentInDB.Any(i => i.Id == ReceiptPayment.Id))
                {
                    ReceiptPayment.ModifyByUserId = _loggedinUserId;
                    ReceiptPayment.ModifyDate = currentdatetime;
                    ReceiptPayment.CreateDate = ReceiptPayment.ModifyDate.Value;
                    ReceiptPayment.CreateByUserId = ReceiptPayment.ModifyByUserId.Value;
                    ReceiptPayment.Dirty = false;
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptPayment.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = ReceiptPayment;
                        audit.TableId = ReceiptPayment.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReceiptPayment.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentdatetime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentdatetime;
                        audit.NewValue = FastSerialize.SerializeObject(ReceiptPayment, ObjectContext.GetObjectType(ReceiptPayment.GetType()).Name, TypeAccessor.Create(ReceiptPayment.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                    receiptindb.ReceiptPayments.Add(ReceiptPayment);
                }
            }
        }
        /// <summary>
        /// Loads the tracked receipt with both child collections before removing it, so those
        /// children are tracked along with it; First throws if no receipt has the Id.
        /// </summary>
        public void Delete(Receipt entity)
        {
            Receipt dbentity = _dbContext.Receipts.Include(t => t.ReceiptGLs).Include(t => t.ReceiptPayments).First(t => t.Id == entity.Id);
            _dbContext.Receipts.Remove(dbentity);
            // One audit row covers the receipt, and the timestamp is read only when it is written;
            // its OldValue is the entity passed in, not the loaded copy, and no separate child
            // audits are written here.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime currentdatetime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentdatetime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentdatetime;
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }
        /// <summary>
        /// Stamps the new receipt and every child with one timestamp and the logged-in user, queues
        /// an Added audit for each audited type, then adds the receipt to the context; nothing
        /// reaches the database here.
        /// </summary>
        public void Add(Receipt entity)
        {

            DateTime currentDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            // Dirty is cleared so the new graph starts out clean for later calls to Modify.
            entity.Dirty = false;
            // Children are stamped and audited before the receipt enters the context; each
            // NewValue is serialized as the child stands at this moment.
            foreach (ReceiptGL ele in entity.ReceiptGLs)
            {
                ele.ModifyByUserId = _loggedinUserId;
                ele.ModifyDate = currentDateTime;
                ele.CreateDate = ele.ModifyDate.Value;
                ele.CreateByUserId = ele.ModifyByUserId.Value;
                ele.Dirty = false;
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ele.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = ele;
                    audit.TableId = ele.Id;
                    audit.TableName = ObjectContext.GetObjectType(ele.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(ele, ObjectContext.GetObjectType(ele.GetType()).Name, TypeAccessor.Create(ele.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            foreach (ReceiptPayment ele in entity.ReceiptPayments)
            {
                ele.ModifyByUserId = _loggedinUserId;
                ele.ModifyDate = currentDateTime;
                ele.CreateDate = ele.ModifyDate.Value;
                ele.CreateByUserId = ele.ModifyByUserId.Value;
                ele.Dirty = false;
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ele.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = ele;
                    audit.TableId = ele.Id;
                    audit.TableName = ObjectContext.GetObjectType(ele.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(ele, ObjectContext.GetObjectType(ele.GetType()).Name, TypeAccessor.Create(ele.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            // EF adds the whole graph, so the children in the receipt's collections enter the
            // context as added rows with it.
            _dbContext.Receipts.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }
        /// <summary>
        /// Returns null when no receipt has the Id; otherwise the receipt comes back with both
        /// child collections and every Dirty flag cleared, and UpdateDBCopy is called last so it
        /// sees that clean state.
        /// </summary>
        public Receipt ById(long Id)
        {
            Receipt model = _dbContext.Receipts.Include(t => t.ReceiptGLs).Include(t => t.ReceiptPayments).FirstOrDefault(t => t.Id == Id);
            if (model != null)
            {
                model.Dirty = false;
            }
            else
                return null;

            foreach (var item in model.ReceiptGLs)
            {
                item.Dirty = false;
            }
            foreach (var item in model.ReceiptPayments)
            {
                item.Dirty = false;
            }

            model.UpdateDBCopy();
            return model;
        }
        /// <summary>
        /// Runs ById inside a transaction scope that the context opens with ReadUncommitted
        /// isolation; an exception rolls the scope back and is rethrown.
        /// </summary>
        public Receipt ByIdWithNoLock(long id)
        {
            TransactionScope transactionScope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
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
                // The finally block runs after ById has returned, so the loaded receipt is already
                // the return value when the scope is committed.
                _dbContext.CommitTransaction(transactionScope);
            }
        }
    }
}
