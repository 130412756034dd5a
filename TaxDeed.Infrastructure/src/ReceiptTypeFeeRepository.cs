/*
 * Loads, adds, edits and removes ReceiptTypeFee rows through a shared IDBContext, and stamps each
 * written row with the user id set by Init and the context's current time. Modify and Delete queue
 * Audit rows in Audits, while Add queues them in NeedToSaveAudits, and each audit is written only
 * when NeedToAuditTable accepts the table name. Reads clear the Dirty flag, so Modify writes
 * nothing unless the caller edits the row afterwards. None of the methods saves, so changes stay
 * pending in the context. Init must run before any write, or the stamps carry the field's default
 * user id of 0.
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
    public class ReceiptTypeFeeRepository : IReceiptTypeFeeRepository
    {
        /// <summary>
        /// Every method uses this one context, so all calls on a repository instance add to the
        /// same set of tracked changes and queued audits.
        /// </summary>
        IDBContext _dbContext;
        long _loggedinUserId;
		public ReceiptTypeFeeRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        public IUnitofWork UnitofWork
        {
            get
            {
                // This is a cast with as, so it yields null when the context does not also
                // implement IUnitofWork.
                return _dbContext as IUnitofWork;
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
        /// Every fee returned has Dirty cleared, so passing one back to Modify unchanged writes no
        /// stamps and no audit.
        /// </summary>
        public List<ReceiptTypeFee> GetAll()
        {
            
            var list = _dbContext.ReceiptTypeFees.ToList();
            foreach (var item in list)
            {
                item.Dirty = false;
            }
        
            return list;
            
        }
        
        public void Modify(ReceiptTypeFee entity)
        {
            var now = _dbContext.GetCurrentDateTime();

            
            // Chooses the tracked copy that receives the new values. With no DBSynch the row is
            // queried, and First throws if the Id is missing. If the snapshot's Id is not tracked
            // yet, the snapshot itself is attached. Otherwise the tracked instance is fetched
            // again, unless DontResetDBSynch keeps the snapshot.
            ReceiptTypeFee originalEntity = entity.DBSynch;

            if (originalEntity == null)
            {
                originalEntity = _dbContext.ReceiptTypeFees.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.ReceiptTypeFees.Local.Any(e => e.Id == entity.Id))
            {
                _dbContext.ReceiptTypeFees.Attach(originalEntity);
            }
            else  if (!entity.DontResetDBSynch)
            {
                originalEntity = _dbContext.ReceiptTypeFees.First(t => t.Id == entity.Id);
            }



            // Only a Dirty entity is stamped, audited and copied, and a clean one leaves the
            // context untouched. Dirty is cleared first, so calling Modify again with the same
            // instance does nothing.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = this._loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Creation fields are filled only when left at their defaults. For example, a
                // CreateDate of DateTime.MinValue and a CreateByUserId of 0 take the modify time
                // and the modify user.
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
                    var audit = new Audit();

                    audit.TableId = entity.Id;

                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = now;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = now;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ReceiptTypeFee oldOriginalEntity = ReferenceEquals(originalEntity, entity) && entity.DBSynch != null ? entity.DBSynch : originalEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldOriginalEntity, ObjectContext.GetObjectType(oldOriginalEntity.GetType()).Name, TypeAccessor.Create(oldOriginalEntity.GetType()));

                    _dbContext.Audits.Add(audit);
                }

                 // SetValues copies the entity's scalar values onto the tracked copy, and the
                 // context later writes those values.
                 _dbContext.Entry(originalEntity).CurrentValues.SetValues(entity);
             }
            

            
        }

        public void Delete(ReceiptTypeFee entity)
        {
            // The tracked instance is removed rather than the argument, so a detached entity does
            // not need to be attached. First throws when no row has this Id.
            var entityInUnmodifiedState = _dbContext.ReceiptTypeFees.First(t => t.Id == entity.Id); 
            _dbContext.ReceiptTypeFees.Remove(entityInUnmodifiedState);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";

                var now = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                // OldValue comes from the passed entity, not from the row just removed, so it
                // records the caller's values.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));


                _dbContext.Audits.Add(audit);
            }
        }

        
        /// <summary>
        /// All four stamps are overwritten here, whatever the caller set on them.
        /// </summary>
        public void Add(ReceiptTypeFee entity)
        {
            var now = _dbContext.GetCurrentDateTime();

            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = now;
            entity.Dirty = false;
             
            _dbContext.ReceiptTypeFees.Add(entity);
            
            

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit();

                // Unlike Modify and Delete, this audit goes to NeedToSaveAudits and holds the
                // entity in NeedToSave. TableId is whatever Id the entity has at this point,
                // before any insert.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;

                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        /// <summary>
        /// Returns null for an unknown Id. Otherwise Dirty is cleared before UpdateDBCopy is called
        /// on the row.
        /// </summary>
        public ReceiptTypeFee ById(long Id)
        {
            var entity = _dbContext.ReceiptTypeFees
                .FirstOrDefault(t => t.Id == Id);

            if (entity != null)
            {
                entity.Dirty = false;
            }
            else
            {
                return null;
            }


            entity.UpdateDBCopy(); 

            return entity;

        }

        /// <summary>
        /// Runs ById inside a ReadUncommitted transaction from the context, so the read can see
        /// rows that other transactions have not committed. On an exception RollBackTransaction
        /// runs and the error is rethrown. The finally block then calls CommitTransaction on every
        /// path, whether after the return value was computed or after the rollback.
        /// </summary>
        public ReceiptTypeFee ByIdWithNoLock(long id)
        {
            TransactionScope scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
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
