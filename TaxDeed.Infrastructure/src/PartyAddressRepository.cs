using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
    public class PartyAddressRepository : IPartyAddressRepository
    {
        private IDBContext _dbContext;
        private long _loggedinUserId;



        public PartyAddressRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }


        public IUnitofWork UnitofWork
        {
            get
            {
                return this._dbContext;
            }
        }


        /// <summary>
        /// Must be called before Add, Modify or Delete; until then the stamped user id is 0, and
        /// Modify treats a CreateByUserId of 0 as unset.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Every row is marked clean, so Modify skips them until a property change marks them dirty
        /// again.
        /// </summary>
        public List<PartyAddress> GetAll()
        {
            var result = _dbContext.PartyAddresses.ToList<PartyAddress>();

            foreach (var item in result)
            {
                item.Dirty = false;
            }

            return result;
        } // End of the method


        public void Modify(PartyAddress entity)
        {
            // Audit rows use this single time, while ModifyDate below reads the clock again, so
            // the two values can differ slightly.
            DateTime now = _dbContext.GetCurrentDateTime();

            // DBSynch to use for update the modified entity. Used in this method.
            PartyAddress currentCopy = entity.DBSynch;
            PartyAddress trackedCopy = null;



            // DBSynch property block. Block to ensure a valid DBSynch reference.
            // Check first whether this entity is being tracked and need to
            // create an DBSynch reference.
            if (currentCopy == null)
            {
                // Entity has NOT been tracked.
                // Fetch this entity from database
                currentCopy = _dbContext.PartyAddresses.First<PartyAddress>(t => t.Id == entity.Id);
            }
            else
            {
                // Entity is being tracked already.
                // Check whether the local context contains this entity.
                if (
                    !(from e in this._dbContext.PartyAddresses.Local
                     where e.Id == entity.Id
                     select e
                    ).Any()
                )
                {
                    // Local context does not contain entity. Attach the DBSynch copy to the context.
                    _dbContext.PartyAddresses.Attach(currentCopy);
                }
                else
                {
                    // Local context contains this entity.
                    // Reload it from the database unless resetting the DBSynch copy is suppressed.
                    if (entity.DontResetDBSynch == false)
                    {
                        // Reloading replaces the DBSynch snapshot, so the audit's old value comes
                        // from this fresh query rather than the entity's stored copy, while
                        // SetValues targets the instance the context already tracks.
                        trackedCopy = this._dbContext.PartyAddresses.Local.First(e => e.Id == entity.Id);
                        currentCopy = _dbContext.PartyAddresses.AsNoTracking().First<PartyAddress>(t => t.Id == entity.Id);
                    }


                }
            }



            //Checking to see if anything has changed
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // An entity that never had its create fields set takes them from this
                // modification, so CreateDate is never left at DateTime.MinValue.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                entity.Dirty = false;


                //Need to audit
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    //Add an audit record
                    Audit newAudit = new Audit();
                    newAudit.TableId = entity.Id;
                    newAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;

                    newAudit.Action = "Modified";
                    newAudit.CreateByUserId = _loggedinUserId;
                    newAudit.CreateDate = now;
                    newAudit.ModifyByUserId = _loggedinUserId;
                    newAudit.ModifyDate = now;
                    // NewValue is serialized after the stamping above, so it already holds the new
                    // ModifyDate and ModifyByUserId.
                    newAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    newAudit.OldValue = FastSerialize.SerializeObject(currentCopy, ObjectContext.GetObjectType(currentCopy.GetType()).Name, TypeAccessor.Create(currentCopy.GetType()));
                    _dbContext.Audits.Add(newAudit);
                }


                // Copies the entity's values onto the tracked copy, so the change is saved through
                // currentCopy rather than by attaching the passed entity; nothing is written
                // unless the entity was dirty.
                _dbContext.Entry(trackedCopy ?? currentCopy).CurrentValues.SetValues(entity);
            }
            return;
        }

        public void Delete(PartyAddress entity)
        {
            // Throws if no row has this Id, since First is used rather than FirstOrDefault.
            PartyAddress currentEntity = _dbContext.PartyAddresses.First<PartyAddress>(t => t.Id == entity.Id);

            _dbContext.PartyAddresses.Remove(currentEntity);


            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                //Add an audit record
                Audit newAudit = new Audit();
                newAudit.TableId = entity.Id;
                newAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                newAudit.Action = "Deleted";

                DateTime now = _dbContext.GetCurrentDateTime();

                newAudit.CreateByUserId = _loggedinUserId;
                newAudit.CreateDate = now;
                newAudit.ModifyByUserId = _loggedinUserId;
                newAudit.ModifyDate = now;
                // OldValue is serialized from the entity passed in, not from the row just fetched,
                // so it records what the caller held.
                newAudit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(newAudit);
            }

            return;
        }


        public void Add(PartyAddress entity)
        {
            DateTime now = _dbContext.GetCurrentDateTime();




            // Initialize CreateUser CreateDate fields
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.PartyAddresses.Add(entity);



            // Need to audit
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                //Add an audit record
                Audit newAudit = new Audit();

                // The audit keeps a reference to the entity because its Id is not assigned until
                // saving; it goes to NeedToSaveAudits rather than Audits so TableId can be filled
                // in later.
                newAudit.NeedToSave = entity;

                newAudit.TableId = entity.Id;
                newAudit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                newAudit.Action = "Added";
                newAudit.CreateByUserId = _loggedinUserId;
                newAudit.CreateDate = now;
                newAudit.ModifyByUserId = _loggedinUserId;
                newAudit.ModifyDate = now;
                newAudit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(newAudit);
            }


            return;
        } // End of the methods

        #region GET


        public PartyAddress ById(long Id)
        {

            PartyAddress temp = _dbContext.PartyAddresses.FirstOrDefault<PartyAddress>(t => t.Id == Id);

            if (temp != null)
            {
                temp.Dirty = false;
            }
            else
            {
                return null;
            }

            // Stores the snapshot that Modify later reads as DBSynch to audit the old values.
            temp.UpdateDBCopy();

            return temp;
        }



        public PartyAddress ByIdWithNoLock(long id)
        {
            // Read-uncommitted lets the read see rows other transactions have not yet committed.
            TransactionScope scope = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);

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
                // Runs on every exit, including after the rollback in the catch block.
                _dbContext.CommitTransaction(scope);
            }
        } // End of method ByIdWithNoLock
        #endregion

    } // End of the class
}
