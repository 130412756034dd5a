/*
 * Stages changes to Audit rows themselves through a shared IDBContext, following the same pattern
 * as the other repositories. Loads clear Dirty, Add and Delete stage an insert or a removal, and
 * Modify copies a dirty entity onto the tracked instance for its Id. When NeedToAuditTable accepts
 * the class name Audit, each write also builds a further Audit describing it. That Audit is added
 * to Audits, or for Add queued on NeedToSaveAudits. Stamps take the user from Init and the time
 * from the context, and saving is left to the caller through UnitofWork.
 */
using System.Transactions;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using System.Linq;
using System.Collections.Generic;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System;

namespace TaxDeed.Infrastructure.Repositories
{
    public class AuditRepository : IAuditRepository
    {
           private IDBContext  _dbContext;
           /// <summary>
           /// Holds the id from Init, 0 before that; Add, Modify and Delete stamp it as given
           /// without checking it.
           /// </summary>
           private long _loggedinUserId;

           public AuditRepository(IDBContext dbContext)
           {
               _dbContext = dbContext;

           }

            /// <summary>
            /// Hands out the same context, so a save through it includes both the Audit rows staged
            /// here and the audits written about them.
            /// </summary>
            public IUnitofWork UnitofWork
            {
                get { return _dbContext; }
            }
          
            public void Init(long loggedinUserId)
            {
                _loggedinUserId = loggedinUserId;
            }
            public System.DateTime GetCurrentDateTime()
            {
                return _dbContext.GetCurrentDateTime();
            }
            public List<Audit> GetAll()
            {
                // Reads the whole Audits set in one query; an empty set gives an empty list.
                List<Audit> items = _dbContext.Audits.ToList();
                foreach (var item in items)
                {
                    // Clearing Dirty means Modify ignores these rows unless a caller flags them
                    // again.
                    item.Dirty = false;
                }
                return items;
            }
                       
            public void Modify(Audit entity)
            {
                // This time stamps the new audit row; the modified entity's ModifyDate is read
                // from the clock separately.
                var currentDateTime =_dbContext.GetCurrentDateTime();

                //Check for any other changes to DB that occurred since the entity was loaded
                Audit dbVersion =entity.DBSynch;

                if (dbVersion == null)
                {
                    // When DBSynch is null, the tracked row is queried, and for an already tracked
                    // entity that is the entity object itself. A missing Id makes First throw
                    // InvalidOperationException.
                    dbVersion = _dbContext.Audits.First(t => t.Id == entity.Id);

                }
                else if (!_dbContext.Audits.Local.Any(e => e.Id == entity.Id))
                {
                  //Attach it to entity framework a new DBSynch copy of the entity was created 
                    _dbContext.Audits.Attach(dbVersion);

                }
                else if(!entity.DontResetDBSynch)
                {
                    //Get the very latest copy, something else has modified this entity while its DBSynch copy was being worked on
                    dbVersion = _dbContext.Audits.First(t => t.Id == entity.Id);
                }
                    

                // For a clean entity no stamp, audit or SetValues happens, so nothing is staged
                // for update.
                if (entity.Dirty == true)
                {
                    entity.ModifyByUserId = _loggedinUserId;
                    entity.ModifyDate = _dbContext.GetCurrentDateTime();

                    //useful for disconnected objects and other issue   
                    if (entity.CreateDate == DateTime.MinValue)
                    {
                        // Example: an Audit constructed outside the context with CreateDate at
                        // DateTime.MinValue gets this ModifyDate as its creation time.
                        entity.CreateDate = entity.ModifyDate.Value;
                    }

                    if (entity.CreateByUserId == 0)
                    {
                        // A creator of 0 is taken as unset and filled with the modifier id just
                        // assigned.
                        entity.CreateByUserId = entity.ModifyByUserId.Value;
                    }

                    entity.Dirty = false;

                    // Here the audited table is Audit itself, named through GetObjectType, which
                    // maps proxy types back to the entity class.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                        {
                            // This audit describes the change to an Audit row and goes into the
                            // same Audits set as the row being modified.
                            Audit objAudit = new Audit();
                            objAudit.TableId = entity.Id;
                            objAudit.TableName =ObjectContext.GetObjectType(entity.GetType()).Name;
                            objAudit.Action = "Modified";
                            objAudit.CreateByUserId = _loggedinUserId;
                            objAudit.CreateDate = currentDateTime;
                            objAudit.ModifyByUserId = _loggedinUserId;
                            objAudit.ModifyDate = currentDateTime;
                            objAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                            // Both snapshots are taken before SetValues, so OldValue reflects the
                            // values held before this change.
                            // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                            Audit oldDbVersion = ReferenceEquals(dbVersion, entity) && entity.DBSynch != null ? entity.DBSynch : dbVersion;
                            // oldDbVersion is DBSynch only when dbVersion is the very object
                            // passed in and DBSynch exists; otherwise the separate dbVersion
                            // instance is serialized.
                            objAudit.OldValue =FastSerialize.SerializeObject(oldDbVersion,ObjectContext.GetObjectType(oldDbVersion.GetType()).Name, TypeAccessor.Create(oldDbVersion.GetType()));
                            _dbContext.Audits.Add(objAudit);


                        }

                
                        // Copies the entity's values into the tracked instance, and Entity
                        // Framework marks the differing properties as modified for the next save.
                        _dbContext.Entry(dbVersion).CurrentValues.SetValues(entity);
                    

                }
            }
            
            public void Delete(Audit entity)
            {
                // The tracked row is fetched and marked for deletion; First throws when the Id no
                // longer exists, so no audit is staged in that case.
                var  dbVersion=  _dbContext.Audits.First(t => t.Id == entity.Id);

                _dbContext.Audits.Remove(dbVersion);

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit objAudit = new Audit();
                    objAudit.TableId = entity.Id;
                    objAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    objAudit.Action = "Deleted";
                    var currentDateTime =_dbContext.GetCurrentDateTime();
                    objAudit.CreateByUserId = _loggedinUserId;
                    objAudit.CreateDate = currentDateTime;
                    objAudit.ModifyByUserId = _loggedinUserId;
                    objAudit.ModifyDate = currentDateTime;
                    // The deleted values are taken from the passed entity, not from the row
                    // fetched above.
                    objAudit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));


                    _dbContext.Audits.Add(objAudit);
                }
             }
            
            public void Add(Audit entity)
            {
                var currentDateTime =_dbContext.GetCurrentDateTime();
                // The caller's stamps are discarded in favour of the Init user and a single
                // context time for both dates.
                entity.CreateByUserId = _loggedinUserId;
                entity.CreateDate = currentDateTime;
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = entity.CreateDate;
                entity.Dirty = false;
                _dbContext.Audits.Add(entity);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit objAudit = new Audit();
                    // The audit of the new row keeps it in NeedToSave and is queued on
                    // NeedToSaveAudits, with TableId read from entity.Id before any save.
                    objAudit.NeedToSave = entity;

                    objAudit.TableId = entity.Id;
                    objAudit.TableName =ObjectContext.GetObjectType(entity.GetType()).Name;
                    objAudit.Action = "Added";
                    
                    objAudit.CreateByUserId =  _loggedinUserId;
                    objAudit.CreateDate = currentDateTime;
                    objAudit.ModifyByUserId = _loggedinUserId;
                    objAudit.ModifyDate = currentDateTime;
                    objAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    _dbContext.NeedToSaveAudits.Add(objAudit);

                }
            }
            
            public Audit ById(long Id)
            {
                // Returns null for an unknown Id; otherwise the row is marked clean and
                // UpdateDBCopy is called before it is returned.
                var result = _dbContext.Audits.Where(t => t.Id == Id).FirstOrDefault();
                if (result != null)
                    result.Dirty = false;
                else
                    return null;
                result.UpdateDBCopy();
                return result;
            }

            public Audit ByIdWithNoLock(long id)
            {
                // The ReadUncommitted transaction lets ById return data from transactions that are
                // still open.
                TransactionScope transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {

                    return ById(id);

                }
                catch (System.Exception)
                {
                    // The rollback happens before the rethrow, and the caller receives the
                    // original exception.
                    _dbContext.RollBackTransaction(transaction);
                    throw;
                }
                finally
                {
                    // CommitTransaction is reached through finally once ById has returned.
                    _dbContext.CommitTransaction(transaction);
                }
            }
             
        }
}
