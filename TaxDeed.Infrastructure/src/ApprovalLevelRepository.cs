/*
 * Stages inserts, updates and deletes of ApprovalLevel rows in a shared IDBContext. When the
 * context reports the ApprovalLevel table as audited, it also stages an Audit row holding
 * serialized before and after values. GetAll and ById clear the Dirty flag on what they load, and
 * Modify acts only on entities whose Dirty flag is true again, copying their values onto a tracked
 * row taken from DBSynch, the change tracker or a fresh query. Create and modify stamps use the
 * user id given to Init and the time from the context, so Init should be called before Add, Modify
 * or Delete. None of these methods saves; the caller saves through the context exposed as
 * UnitofWork.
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
    public class ApprovalLevelRepository : IApprovalLevelRepository
    {
           private IDBContext  _dbContext;
           /// <summary>
           /// Stays 0 until Init runs; every stamp and audit written afterwards uses this value as
           /// both creator and modifier.
           /// </summary>
           private long _loggedinUserId;

           public ApprovalLevelRepository(IDBContext dbContext)
           {
               _dbContext = dbContext;

           }

            /// <summary>
            /// Returns the context itself, so a save through this unit of work covers the rows and
            /// audits staged by Add, Modify and Delete.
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
            public List<ApprovalLevel> GetAll()
            {
                List<ApprovalLevel> items = _dbContext.ApprovalLevels.ToList();
                foreach (var item in items)
                {
                    // Marks each loaded row clean, so Modify skips it until its Dirty flag is set
                    // true again.
                    item.Dirty = false;
                }
                return items;
            }
                       
            public void Modify(ApprovalLevel entity)
            {
                // Read once for the audit timestamps; ModifyDate below comes from a second call,
                // so the two can differ slightly.
                var currentDateTime =_dbContext.GetCurrentDateTime();

                //Check for any other changes to DB that occurred since the entity was loaded
                ApprovalLevel dbVersion =entity.DBSynch;
                // oldVersion supplies the audit's OldValue and starts as the DBSynch copy,
                // whichever branch below changes dbVersion.
                ApprovalLevel oldVersion = dbVersion;

                if (dbVersion == null)
                {
                    // With no DBSynch copy, this loads the row the context tracks, which receives
                    // the update. It also loads a detached AsNoTracking copy whose database values
                    // are kept for OldValue. First throws InvalidOperationException when no row
                    // has this Id.
                    dbVersion = _dbContext.ApprovalLevels.First(t => t.Id == entity.Id);
                    oldVersion = _dbContext.ApprovalLevels.AsNoTracking().First(t => t.Id == entity.Id);

                }
                else if (!_dbContext.ApprovalLevels.Local.Any(e => e.Id == entity.Id))
                {
                  //Attach it to entity framework a new DBSynch copy of the entity was created 
                    _dbContext.ApprovalLevels.Attach(dbVersion);

                }
                else if(!entity.DontResetDBSynch)
                {
                    //Get the very latest copy, something else has modified this entity while its DBSynch copy was being worked on
                    dbVersion = _dbContext.ApprovalLevels.First(t => t.Id == entity.Id);
                }
                    

                // A clean entity skips stamping, auditing and SetValues, so the call stages no
                // update, though DBSynch may already have been attached above.
                if (entity.Dirty == true)
                {
                    entity.ModifyByUserId = _loggedinUserId;
                    entity.ModifyDate = _dbContext.GetCurrentDateTime();

                    //useful for disconnected objects and other issue   
                    if (entity.CreateDate == DateTime.MinValue)
                    {
                        // Example: an ApprovalLevel built by hand with CreateDate left at
                        // DateTime.MinValue is given this ModifyDate, so its creation and
                        // modification share one time.
                        entity.CreateDate = entity.ModifyDate.Value;
                    }

                    if (entity.CreateByUserId == 0)
                    {
                        // A creator of 0 counts as unset and takes the modifier id; if Init was
                        // never called, both remain 0.
                        entity.CreateByUserId = entity.ModifyByUserId.Value;
                    }

                    entity.Dirty = false;

                    // ObjectContext.GetObjectType turns an Entity Framework proxy type into its
                    // entity class, so the check and TableName use the entity class name rather
                    // than the generated proxy name.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                        {
                            Audit objAudit = new Audit();
                            objAudit.TableId = entity.Id;
                            objAudit.TableName =ObjectContext.GetObjectType(entity.GetType()).Name;
                            objAudit.Action = "Modified";
                            objAudit.CreateByUserId = _loggedinUserId;
                            objAudit.CreateDate = currentDateTime;
                            objAudit.ModifyByUserId = _loggedinUserId;
                            objAudit.ModifyDate = currentDateTime;
                            // The new and old values are both serialized before SetValues, so
                            // OldValue still holds the values the row had before this change.
                            objAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                            // oldVersion is the DBSynch copy, or the AsNoTracking copy when
                            // DBSynch was null; the copy re-queried in the third branch does not
                            // replace it.
                            objAudit.OldValue =FastSerialize.SerializeObject(oldVersion,ObjectContext.GetObjectType(oldVersion.GetType()).Name, TypeAccessor.Create(oldVersion.GetType()));
                            _dbContext.Audits.Add(objAudit);


                        }

                
                        // Copies the entity's property values into the tracked row's current
                        // values; Entity Framework then marks the properties whose values differ
                        // as modified for the next save.
                        _dbContext.Entry(dbVersion).CurrentValues.SetValues(entity);
                    

                }
            }
            
            public void Delete(ApprovalLevel entity)
            {
                // Loads the tracked row by Id and marks it deleted; First throws
                // InvalidOperationException when the row is gone, before any audit is built.
                var  dbVersion=  _dbContext.ApprovalLevels.First(t => t.Id == entity.Id);

                _dbContext.ApprovalLevels.Remove(dbVersion);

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
                    // OldValue serializes the caller's entity, not the row just loaded, so it
                    // records the values the caller holds.
                    objAudit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));


                    _dbContext.Audits.Add(objAudit);
                }
             }
            
            public void Add(ApprovalLevel entity)
            {
                var currentDateTime =_dbContext.GetCurrentDateTime();
                // Any stamps the caller set are overwritten: creator and modifier become the Init
                // user, and both dates get the same context time.
                entity.CreateByUserId = _loggedinUserId;
                entity.CreateDate = currentDateTime;
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = entity.CreateDate;
                entity.Dirty = false;
                _dbContext.ApprovalLevels.Add(entity);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit objAudit = new Audit();
                    // The audit keeps a reference to the new entity in NeedToSave, and TableId is
                    // copied from entity.Id as it stands now, before any save.
                    objAudit.NeedToSave = entity;

                    objAudit.TableId = entity.Id;
                    objAudit.TableName =ObjectContext.GetObjectType(entity.GetType()).Name;
                    objAudit.Action = "Added";
                    
                    objAudit.CreateByUserId =  _loggedinUserId;
                    objAudit.CreateDate = currentDateTime;
                    objAudit.ModifyByUserId = _loggedinUserId;
                    objAudit.ModifyDate = currentDateTime;
                    objAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // Queued on NeedToSaveAudits rather than Audits, unlike the audits built by
                    // Modify and Delete.
                    _dbContext.NeedToSaveAudits.Add(objAudit);

                }
            }
            
            public ApprovalLevel ById(long Id)
            {
                // FirstOrDefault yields null when no row has this Id, and the method then returns
                // null without touching anything.
                var result = _dbContext.ApprovalLevels.Where(t => t.Id == Id).FirstOrDefault();
                if (result != null)
                    result.Dirty = false;
                else
                    return null;
                result.UpdateDBCopy();
                return result;
            }

            public ApprovalLevel ByIdWithNoLock(long id)
            {
                // ReadUncommitted lets this read see changes that other transactions have not
                // committed yet.
                TransactionScope transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {

                    return ById(id);

                }
                catch (System.Exception)
                {
                    // Rolls back, then the bare throw rethrows the original exception with its
                    // stack trace intact.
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
