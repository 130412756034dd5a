/*
 * Manages AuctionDate rows through a shared IDBContext. GetAll and ById load rows with the Dirty
 * flag cleared, Add and Delete stage inserts and removals, and Modify copies a dirty entity's
 * values onto whichever instance the context tracks for its Id. Each write also stages an Audit
 * row when NeedToAuditTable accepts the AuctionDate class name, with values serialized through
 * FastSerialize and a FastMember TypeAccessor. Stamps use the id passed to Init and the context's
 * clock, and the caller saves the staged changes through UnitofWork.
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
    public class AuctionDateRepository : IAuctionDateRepository
    {
           private IDBContext  _dbContext;
           /// <summary>
           /// Zero until Init is called; it is copied into CreateByUserId and ModifyByUserId on
           /// entities and audits.
           /// </summary>
           private long _loggedinUserId;

           public AuctionDateRepository(IDBContext dbContext)
           {
               _dbContext = dbContext;

           }

            /// <summary>
            /// The context doubles as the unit of work, so whoever saves it commits what this
            /// repository staged.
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
            public List<AuctionDate> GetAll()
            {
                List<AuctionDate> items = _dbContext.AuctionDates.ToList();
                foreach (var item in items)
                {
                    // Loaded rows start clean, so only entities later flagged Dirty are written by
                    // Modify.
                    item.Dirty = false;
                }
                return items;
            }
                       
            public void Modify(AuctionDate entity)
            {
                // Used for the audit's dates; the entity's ModifyDate is read from the clock again
                // further down.
                var currentDateTime =_dbContext.GetCurrentDateTime();

                //Check for any other changes to DB that occurred since the entity was loaded
                AuctionDate dbVersion =entity.DBSynch;

                if (dbVersion == null)
                {
                    // With no DBSynch copy, the row is queried. If the entity is already tracked,
                    // Entity Framework returns that same instance, so dbVersion and entity can be
                    // one object. First throws InvalidOperationException when the Id has no row.
                    dbVersion = _dbContext.AuctionDates.First(t => t.Id == entity.Id);

                }
                else if (!_dbContext.AuctionDates.Local.Any(e => e.Id == entity.Id))
                {
                  //Attach it to entity framework a new DBSynch copy of the entity was created 
                    _dbContext.AuctionDates.Attach(dbVersion);

                }
                else if(!entity.DontResetDBSynch)
                {
                    //Get the very latest copy, something else has modified this entity while its DBSynch copy was being worked on
                    dbVersion = _dbContext.AuctionDates.First(t => t.Id == entity.Id);
                }
                    

                // Only a dirty entity is stamped, audited and copied; otherwise the call ends
                // here, having at most attached DBSynch.
                if (entity.Dirty == true)
                {
                    entity.ModifyByUserId = _loggedinUserId;
                    entity.ModifyDate = _dbContext.GetCurrentDateTime();

                    //useful for disconnected objects and other issue   
                    if (entity.CreateDate == DateTime.MinValue)
                    {
                        // Example: a detached AuctionDate whose CreateDate is still
                        // DateTime.MinValue takes the new ModifyDate as its create date.
                        entity.CreateDate = entity.ModifyDate.Value;
                    }

                    if (entity.CreateByUserId == 0)
                    {
                        // A CreateByUserId of 0 is treated as missing and filled with the current
                        // modifier.
                        entity.CreateByUserId = entity.ModifyByUserId.Value;
                    }

                    entity.Dirty = false;

                    // GetObjectType strips an Entity Framework proxy type down to the entity
                    // class, so the audit check and TableName see the class name.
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
                            objAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                            // dbVersion is serialized before SetValues below. Moving SetValues
                            // above this line would make OldValue equal NewValue.
                            // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                            AuctionDate oldDbVersion = ReferenceEquals(dbVersion, entity) && entity.DBSynch != null ? entity.DBSynch : dbVersion;
                            // Example: an entity loaded by ById is tracked and has DBSynch, so
                            // unless DontResetDBSynch is set, Modify takes the third branch. The
                            // re-query returns the tracked entity itself, so ReferenceEquals is
                            // true and OldValue is built from DBSynch.
                            objAudit.OldValue =FastSerialize.SerializeObject(oldDbVersion,ObjectContext.GetObjectType(oldDbVersion.GetType()).Name, TypeAccessor.Create(oldDbVersion.GetType()));
                            _dbContext.Audits.Add(objAudit);


                        }

                
                        // Puts the entity's values into the tracked row's current values, so the
                        // next save updates the properties that changed.
                        _dbContext.Entry(dbVersion).CurrentValues.SetValues(entity);
                    

                }
            }
            
            public void Delete(AuctionDate entity)
            {
                // Removal needs the tracked instance, so the row is fetched by Id first; a missing
                // Id throws before any audit exists.
                var  dbVersion=  _dbContext.AuctionDates.First(t => t.Id == entity.Id);

                _dbContext.AuctionDates.Remove(dbVersion);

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
                    // The deleted values come from the caller's entity, which can differ from the
                    // stored row if the caller edited it.
                    objAudit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));


                    _dbContext.Audits.Add(objAudit);
                }
             }
            
            public void Add(AuctionDate entity)
            {
                var currentDateTime =_dbContext.GetCurrentDateTime();
                // Caller-supplied stamps are replaced, and both dates get the single time read
                // above.
                entity.CreateByUserId = _loggedinUserId;
                entity.CreateDate = currentDateTime;
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = entity.CreateDate;
                entity.Dirty = false;
                _dbContext.AuctionDates.Add(entity);
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit objAudit = new Audit();
                    // NeedToSave points the audit at the new entity, and the audit waits on
                    // NeedToSaveAudits instead of Audits; TableId is entity.Id as read before
                    // saving.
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
            
            public AuctionDate ById(long Id)
            {
                // A missing Id gives null; a found row is marked clean and has UpdateDBCopy called
                // on it before it is returned.
                var result = _dbContext.AuctionDates.Where(t => t.Id == Id).FirstOrDefault();
                if (result != null)
                    result.Dirty = false;
                else
                    return null;
                result.UpdateDBCopy();
                return result;
            }

            public AuctionDate ByIdWithNoLock(long id)
            {
                // Wraps ById in a ReadUncommitted transaction, so it can return a row that another
                // transaction has written but not committed.
                TransactionScope transaction = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
                try
                {

                    return ById(id);

                }
                catch (System.Exception)
                {
                    // On failure the transaction is rolled back and the same exception is rethrown
                    // unchanged.
                    _dbContext.RollBackTransaction(transaction);
                    throw;
                }
                finally
                {
                    // CommitTransaction runs from finally, after ById has produced the value being
                    // returned.
                    _dbContext.CommitTransaction(transaction);
                }
            }
             
        }
}
