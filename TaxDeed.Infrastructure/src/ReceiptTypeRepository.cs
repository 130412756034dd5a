/*
 * Loads and writes ReceiptType rows together with their ReceiptTypeFee children through a shared
 * IDBContext, and stamps written rows with the user id from Init and the context's time. Reads
 * include the fee collection and clear Dirty on the parent and every child. Modify treats the
 * passed entity as a disconnected graph: it updates the parent if it is Dirty, then matches
 * children by Id against the tracked copy. Matching dirty fees are updated, fees missing from the
 * entity are removed, and fees the tracked copy lacks are added. Audits for edits and deletes go
 * to Audits, and audits for inserts go to NeedToSaveAudits. Nothing here saves.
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
    public class ReceiptTypeRepository : IReceiptTypeRepository
    {
        /// <summary>
        /// One context per repository instance holds the tracked rows and the queued audits for
        /// every call.
        /// </summary>
        IDBContext _dbContext;
        long _loggedinUserId;
		public ReceiptTypeRepository(IDBContext dbContext)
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


        public List<ReceiptType> GetAll()
        {
            
            // Include loads each type's fees in the same query, and the nested loop clears Dirty
            // on them too. An unchanged graph passed to Modify therefore updates nothing.
            var list = _dbContext.ReceiptTypes.Include("ReceiptTypeFees").ToList();
            foreach (var item in list)
            {
                item.Dirty = false;

                foreach (var childitem in item.ReceiptTypeFees)
                {
                    childitem.Dirty = false;
                }
            }
        
            return list;
            
        }

        
        public void Modify(ReceiptType entity)
        {
            var now = _dbContext.GetCurrentDateTime();

            
            // The tracked copy is chosen as for a single fee, but the queries include
            // ReceiptTypeFees because the reconciliation below walks originalEntity's collection.
            // When the snapshot is attached instead, that collection is whatever the snapshot
            // holds.
            ReceiptType originalEntity = entity.DBSynch;

            if (originalEntity == null)
            {
                originalEntity = _dbContext.ReceiptTypes.Include("ReceiptTypeFees").First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.ReceiptTypes.Local.Any(e => e.Id == entity.Id))
            {
                _dbContext.ReceiptTypes.Attach(originalEntity);
            }
            else  if (!entity.DontResetDBSynch)
            {
                originalEntity = _dbContext.ReceiptTypes.Include("ReceiptTypeFees").First(t => t.Id == entity.Id);
            }




            // Only the parent block depends on Dirty. The child reconciliation after it runs on
            // every call, so fee edits are applied even when the parent is clean.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = this._loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Creation fields are filled only when they are still at their defaults, for
                // example DateTime.MinValue and user id 0.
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
                    ReceiptType oldOriginalEntity = ReferenceEquals(originalEntity, entity) && entity.DBSynch != null ? entity.DBSynch : originalEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldOriginalEntity, ObjectContext.GetObjectType(oldOriginalEntity.GetType()).Name, TypeAccessor.Create(oldOriginalEntity.GetType()));

                    _dbContext.Audits.Add(audit);
                }

                 // SetValues copies parent scalar values only. It leaves the ReceiptTypeFees
                 // collection alone, and that collection is reconciled by Id below.
                 _dbContext.Entry(originalEntity).CurrentValues.SetValues(entity);
             }
            
             
            //From DB Entity: Delete child items that have been removed from collection
            //loop over the DB object and find the one missing from the disconnonected one
            var childitemsinDB = originalEntity.ReceiptTypeFees.ToList();
            // The loop iterates a ToList copy because Remove below can change
            // originalEntity.ReceiptTypeFees during the loop.
            foreach (var ReceiptTypeFeeInDB in childitemsinDB)
            {
                // Are there child items we can't find in our collection
                var ReceiptTypeFee = entity.ReceiptTypeFees.SingleOrDefault(i => i.Id == ReceiptTypeFeeInDB.Id);
                // SingleOrDefault throws if the entity holds two fees with this Id. Example:
                // tracked fees 5 and 6, and entity fees 5 (Dirty) and 0. Fee 5 is stamped, audited
                // and copied, fee 6 is removed with a Deleted audit, and fee 0 is added by the
                // second loop.
                if (ReceiptTypeFee != null)
                {
                    // A matched fee that is not Dirty keeps the values of the tracked copy.
                    if (ReceiptTypeFee.Dirty)
                    {
                            // Child stamps use the time read at the start of Modify, while the
                            // parent's ModifyDate comes from a second GetCurrentDateTime call, so
                            // the two times can differ.
                            ReceiptTypeFee.ModifyByUserId = this._loggedinUserId;
                            ReceiptTypeFee.ModifyDate = now;
                            if (ReceiptTypeFee.CreateDate == DateTime.MinValue)
                            {
                                ReceiptTypeFee.CreateDate = ReceiptTypeFee.ModifyDate.Value;
                            }

                            if (ReceiptTypeFee.CreateByUserId == 0)
                            {
                                ReceiptTypeFee.CreateByUserId = ReceiptTypeFee.ModifyByUserId.Value;
                            }

                            ReceiptTypeFee.Dirty = false;



                            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name))
                            {
                                var audit = new Audit();

                                audit.TableId = ReceiptTypeFee.Id;

                                audit.TableName = ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name;
                                audit.Action = "Modified";
                                audit.CreateByUserId = _loggedinUserId;
                                audit.CreateDate = now;
                                audit.ModifyByUserId = _loggedinUserId;
                                audit.ModifyDate = now;
                                audit.NewValue = FastSerialize.SerializeObject(ReceiptTypeFee, ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name, TypeAccessor.Create(ReceiptTypeFee.GetType()));
                                // When the tracked row is the edited instance itself, its stored values come from the entry.
                                ReceiptTypeFee oldReceiptTypeFeeInDB = ReferenceEquals(ReceiptTypeFeeInDB, ReceiptTypeFee) && _dbContext.Entry(ReceiptTypeFeeInDB).State != EntityState.Added ? (ReceiptTypeFee)_dbContext.Entry(ReceiptTypeFeeInDB).OriginalValues.ToObject() : ReceiptTypeFeeInDB;
                                audit.OldValue = FastSerialize.SerializeObject(oldReceiptTypeFeeInDB, ObjectContext.GetObjectType(oldReceiptTypeFeeInDB.GetType()).Name, TypeAccessor.Create(oldReceiptTypeFeeInDB.GetType()));

                                _dbContext.Audits.Add(audit);
                            }


                            // Values go onto the tracked fee, which is the instance the context
                            // writes.
                            _dbContext.Entry(ReceiptTypeFeeInDB).CurrentValues.SetValues(ReceiptTypeFee);
                    }
                }
                else
                {
                    // Delete child
                    _dbContext.ReceiptTypeFees.Remove(ReceiptTypeFeeInDB);
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptTypeFeeInDB.GetType()).Name))
                    {
                        var audit = new Audit();
                        audit.TableId = ReceiptTypeFeeInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReceiptTypeFeeInDB.GetType()).Name;
                        audit.Action = "Deleted";

                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = now;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = now;

                        // OldValue comes from the tracked copy because the disconnected entity no
                        // longer holds this fee.
                        audit.OldValue = FastSerialize.SerializeObject(ReceiptTypeFeeInDB, ObjectContext.GetObjectType(ReceiptTypeFeeInDB.GetType()).Name, TypeAccessor.Create(ReceiptTypeFeeInDB.GetType()));

                        _dbContext.Audits.Add(audit);

                    }
                }
            }

            //From Disconnected Entity: Insert child items that are not in db

            //loop over disconnected object and find, those not found in db
            foreach (var ReceiptTypeFee in entity.ReceiptTypeFees)
            {
                // Any fee whose Id matches no tracked child counts as new, including Id 0 or an Id
                // that belongs to another parent. Its creation stamps are overwritten, not just
                // filled in.
                if (!childitemsinDB.Any(i => i.Id == ReceiptTypeFee.Id))
                {
                    ReceiptTypeFee.ModifyByUserId = this._loggedinUserId;
                    ReceiptTypeFee.ModifyDate = now;
                    ReceiptTypeFee.CreateDate = ReceiptTypeFee.ModifyDate.Value;
                    ReceiptTypeFee.CreateByUserId = ReceiptTypeFee.ModifyByUserId.Value;
                    ReceiptTypeFee.Dirty = false;

                    
                                        
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name))
                    {
                        var audit = new Audit();
                      
                        // The audit goes to NeedToSaveAudits with the fee in NeedToSave, and
                        // TableId is the fee's current Id.
                        audit.NeedToSave = ReceiptTypeFee;
                        audit.TableId = ReceiptTypeFee.Id;
                        
                        audit.TableName = ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = now;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = now;
                        audit.NewValue = FastSerialize.SerializeObject(ReceiptTypeFee, ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name, TypeAccessor.Create(ReceiptTypeFee.GetType()));

                        _dbContext.NeedToSaveAudits.Add(audit);
                    }

                    // Adding the fee to the tracked parent's collection is how it enters the
                    // context under this parent.
                    originalEntity.ReceiptTypeFees.Add(ReceiptTypeFee);
                }

            }
             
        }


        public void Delete(ReceiptType entity)
        {
            // Include loads the fees with the parent before Remove. Only the parent gets a Deleted
            // audit here, and none is written for its fees. First throws when the Id is missing.
            var entityInUnmodifiedState = _dbContext.ReceiptTypes.Include("ReceiptTypeFees").First(t => t.Id == entity.Id); 
            _dbContext.ReceiptTypes.Remove(entityInUnmodifiedState);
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
                // OldValue is serialized from the passed entity, not from the tracked row that was
                // removed.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));


                _dbContext.Audits.Add(audit);
            }
        }

        
        /// <summary>
        /// Each fee is stamped and audited before the parent is added. DbSet.Add then brings the
        /// untracked fees in the graph into the context together with the parent. As a result, fee
        /// audits come before the parent's audit in NeedToSaveAudits.
        /// </summary>
        public void Add(ReceiptType entity)
        {
            var now = _dbContext.GetCurrentDateTime();

            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = now;
            entity.Dirty = false;
             
             foreach (var ReceiptTypeFee in entity.ReceiptTypeFees)
             {
                ReceiptTypeFee.ModifyByUserId = this._loggedinUserId;
                ReceiptTypeFee.ModifyDate = now;
                // Creation stamps on child fees are overwritten unconditionally, unlike Modify's
                // fill-if-default rule.
                ReceiptTypeFee.CreateDate = ReceiptTypeFee.ModifyDate.Value;
                ReceiptTypeFee.CreateByUserId = ReceiptTypeFee.ModifyByUserId.Value;
                ReceiptTypeFee.Dirty = false;


                
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name))
                {
                    var audit = new Audit();

                        audit.NeedToSave = ReceiptTypeFee;
                        audit.TableId = ReceiptTypeFee.Id;

                        audit.TableName = ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = now;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = now;
                    audit.NewValue = FastSerialize.SerializeObject(ReceiptTypeFee, ObjectContext.GetObjectType(ReceiptTypeFee.GetType()).Name, TypeAccessor.Create(ReceiptTypeFee.GetType()));

                    _dbContext.NeedToSaveAudits.Add(audit);
                }
             }
            
            _dbContext.ReceiptTypes.Add(entity);
            
            

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit();

                // TableId is the Id the parent holds now, before any insert. The entity itself
                // rides along in NeedToSave.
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
        /// Returns null for an unknown Id. Otherwise the parent and its included fees come back
        /// with Dirty cleared.
        /// </summary>
        public ReceiptType ById(long Id)
        {
            var entity = _dbContext.ReceiptTypes.Include("ReceiptTypeFees")
                .FirstOrDefault(t => t.Id == Id);

            if (entity != null)
            {
                entity.Dirty = false;
            }
            else
            {
                return null;
            }

            // Every loaded fee is marked clean, so Modify updates only the fees the caller edits
            // afterwards.
            foreach (var item in entity.ReceiptTypeFees)
            {
                item.Dirty = false;
            }

            // UpdateDBCopy is invoked on the parent only, and the fees get no separate call here.
            entity.UpdateDBCopy(); 

            return entity;

        }

        /// <summary>
        /// Runs ById in a ReadUncommitted transaction, so uncommitted rows can be read. A failure
        /// rolls back and rethrows, and CommitTransaction in finally runs on every path, including
        /// after the rollback.
        /// </summary>
        public ReceiptType ByIdWithNoLock(long id)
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
