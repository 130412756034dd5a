/*
 * Reads and writes Party rows and their PartyAddresses children through an IDBContext, stamping
 * creator and modifier ids and times and queuing audit rows. Init must run first, because every
 * stamp and audit uses the user id it stores. Read methods clear Dirty flags so that only later
 * edits count. Modify finds the tracked row to update, copies dirty values onto it and reconciles
 * the address list by Id, deleting, updating or adding children. Audits for updates and deletes go
 * into Audits, while audits for added rows go into NeedToSaveAudits with the row attached; no
 * method here saves, and the caller commits through UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

using System.Linq.Expressions;

#pragma warning disable CS0168
#pragma warning disable CS0578

namespace TaxDeed.Infrastructure.Repositories
{
    public class PartyRepository : IPartyRepository
    {
        #region Private/Protected Fields
        private IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init is called. Every CreateByUserId, ModifyByUserId and audit user id
        /// written by this class comes from it.
        /// </summary>
        private long _loggedinUserId;

        #endregion Private/Protected Fields

        #region Public Constructors

        public PartyRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
            
        }
        #endregion Public Constructors

        #region Public Properties 
        /// <summary>
        /// Returns the context itself as the unit of work, so the caller commits the changes and
        /// audits queued here through the same context this repository writes to.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }
        #endregion Public Properties


        #region Public Methods

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Include loads each party's addresses in the same query. Dirty is then cleared on parents
        /// and children so that freshly loaded rows are not taken as edits by a later Modify.
        /// </summary>
        public List<Party> GetAll()
        {
            List<Party> Parties = _dbContext.Parties.Include("PartyAddresses").ToList();
            foreach (var Party in Parties)
            {
                Party.Dirty = false;
                foreach (var PartyAddress in Party.PartyAddresses)
                {
                    PartyAddress.Dirty = false;
                }
            }
            return Parties;
        }

        public void Modify(Party entity)
        {
            var CurrentDateTime = _dbContext.GetCurrentDateTime();
            // Picks the tracked row that receives the values. With DBSynch null it loads the row
            // with its addresses, and First throws if the Id is missing. With DBSynch set but no
            // party of that Id in Local, it attaches DBSynch as Unchanged and uses it. With
            // DBSynch already in Local and DontResetDBSynch false, it queries again, and EF hands
            // back the instance already tracked for that key. With DontResetDBSynch true, DBSynch
            // itself is used.
            var currentDBEntity = entity.DBSynch;
            if (currentDBEntity == null)
            {
                currentDBEntity = _dbContext.Parties.Include("PartyAddresses").First(t => t.Id == entity.Id);
            }
            else if (_dbContext.Parties.Local.Any(e => e.Id == entity.Id) == false)
            {
                // this is where object is loaded into dbContext
                _dbContext.Parties.Attach(currentDBEntity);
            } 
            else if (entity.DontResetDBSynch == false)
            {
                currentDBEntity = _dbContext.Parties.Include("PartyAddresses").First(t => t.Id == entity.Id);
            }

            // Only a Dirty parent is stamped, audited and copied; a clean parent still goes
            // through the child reconciliation below.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Creation stamps that are already set are kept. Only an unset CreateDate
                // (MinValue) or a CreateByUserId of 0 is filled from the modify stamp, so a party
                // with CreateByUserId 0 edited by user 7 ends up created by 7.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                // reset the dirty flag on every parent object 
                entity.Dirty = false;

                // The audit is built before SetValues so that OldValue serializes the tracked row
                // while it still holds its stored values.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // create an audit object here 
                    var audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Party oldCurrentDBEntity = ReferenceEquals(currentDBEntity, entity) && entity.DBSynch != null ? entity.DBSynch : currentDBEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldCurrentDBEntity, ObjectContext.GetObjectType(oldCurrentDBEntity.GetType()).Name, TypeAccessor.Create(oldCurrentDBEntity.GetType()));
                    _dbContext.Audits.Add(audit);
                }

                // need to update the parent object
                _dbContext.Entry(currentDBEntity).CurrentValues.SetValues(entity);
            } // need to update the parent object


			 // @@@ Start of Child Update @@@  
					var currentDBEntityPartyAddresses = currentDBEntity.PartyAddresses.ToList(); 
					// Loops over a ToList copy of the tracked addresses, so removals do not touch
					// the list being enumerated, and the new-child check below still compares
					// against the addresses that existed before this call. SetValues on the parent
					// copies scalar properties, not navigation collections, which is why addresses
					// are matched here by Id.
					foreach(var PartyAddressInDB in currentDBEntityPartyAddresses)
					{
						// If the edited list holds two addresses with the same stored Id,
						// SingleOrDefault throws InvalidOperationException.
						var PartyAddress = entity.PartyAddresses.SingleOrDefault(i => i.Id == PartyAddressInDB.Id);
						if (PartyAddress != null)
						{
							// A matched address that is not Dirty is left untouched.
							if(PartyAddress.Dirty)
							{
								PartyAddress.ModifyByUserId = _loggedinUserId;
								PartyAddress.ModifyDate = CurrentDateTime;
								if (PartyAddress.CreateDate == DateTime.MinValue)
								{
									PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;
								}
								if (PartyAddress.CreateByUserId == 0)
								{
									PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
								}

								// reset the dirty flag on every child object 
								PartyAddress.Dirty = false;
								
								if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
								{
									// create an audit object here 
									var audit = new Audit();
									audit.TableId = PartyAddress.Id;
									audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
									audit.Action = "Modified";
									audit.CreateByUserId = _loggedinUserId;
									audit.CreateDate = CurrentDateTime;
									audit.ModifyByUserId = _loggedinUserId;
									audit.ModifyDate = CurrentDateTime;
									audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name, TypeAccessor.Create(PartyAddress.GetType()));
									// When the tracked row is the edited instance itself, its stored values come from the entry.
									PartyAddress oldPartyAddressInDB = ReferenceEquals(PartyAddressInDB, PartyAddress) && _dbContext.Entry(PartyAddressInDB).State != EntityState.Added ? (PartyAddress)_dbContext.Entry(PartyAddressInDB).OriginalValues.ToObject() : PartyAddressInDB;
									// OriginalValues.ToObject builds a separate, untracked object
									// from the values the entry recorded, so OldValue is read from
									// those values rather than from the edited instance.
									audit.OldValue = FastSerialize.SerializeObject(oldPartyAddressInDB, ObjectContext.GetObjectType(oldPartyAddressInDB.GetType()).Name, TypeAccessor.Create(oldPartyAddressInDB.GetType()));
									_dbContext.Audits.Add(audit);
								}
								
								// need to update the child object
								_dbContext.Entry(PartyAddressInDB).CurrentValues.SetValues(PartyAddress);
								
							} // PartyAddress Dirty Check
						} //PartyAddress != null	
						else
						{
		                    // A stored address with no Id match in the edited list is treated as
		                    // deleted. For example, stored Ids 1 and 2 against an edited list
		                    // holding 1 and a new address give an update check for 1, a removal
		                    // and a Deleted audit for 2, and an add for the new one in the next
		                    // loop.
		                    _dbContext.PartyAddresses.Remove(PartyAddressInDB);
							
							if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name))
							{
								// create an audit object here 
								var audit = new Audit();
								audit.TableId = PartyAddressInDB.Id;
								audit.TableName = ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name;
								audit.Action = "Deleted";
								audit.CreateByUserId = _loggedinUserId;
								audit.CreateDate = CurrentDateTime;
								audit.ModifyByUserId = _loggedinUserId;
								audit.ModifyDate = CurrentDateTime;
								audit.OldValue = FastSerialize.SerializeObject(PartyAddressInDB, ObjectContext.GetObjectType(PartyAddressInDB.GetType()).Name, TypeAccessor.Create(PartyAddressInDB.GetType()));
								_dbContext.Audits.Add(audit);
							}
						}
					}
                    
                    // This condition tells me the child is new 
                    foreach (var PartyAddress in entity.PartyAddresses)
                    {
                        // An address counts as new when its Id is absent from the snapshot taken
                        // before removals. Its creation stamps are overwritten, unlike those of
                        // updated addresses.
                        var PartyAddressInDB = currentDBEntityPartyAddresses.Any(i => i.Id == PartyAddress.Id);
                        if (PartyAddressInDB == false)
                        {
                            PartyAddress.ModifyByUserId = _loggedinUserId;
                            PartyAddress.ModifyDate = CurrentDateTime;
                            PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;
                            PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
                            
                            // need to reset dirty flag on every object because it might be part of later operations
                            PartyAddress.Dirty = false;

							if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
							{
									// create an audit object here 
									var audit = new Audit();
                                    // TableId takes the Id the address holds now, before any save,
                                    // and NeedToSave keeps the address itself on the audit.
                                    audit.NeedToSave = PartyAddress;
									audit.TableId = PartyAddress.Id;
									audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
									audit.Action = "Added";
									audit.CreateByUserId = _loggedinUserId;
									audit.CreateDate = CurrentDateTime;
									audit.ModifyByUserId = _loggedinUserId;
									audit.ModifyDate = CurrentDateTime;
									audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name, TypeAccessor.Create(PartyAddress.GetType()));
                                    // need to setup so that Audit's TableId is updated.
                                    _dbContext.NeedToSaveAudits.Add(audit);
							}
                            
                            // Looks like we have a new child now update the parent 
                            // Basically adding the child into the parent's list of children
                            
                            currentDBEntity.PartyAddresses.Add(PartyAddress);
                        }
                    }   
					// @@@ End of Child Update @@@ 
        }


        /// <summary>
        /// Loads the tracked party with its addresses; First throws when no row has the Id. The
        /// Deleted audit's OldValue serializes the caller's entity, not the loaded row, so it
        /// records the values the caller passed in.
        /// </summary>
        public void Delete(Party entity)
        {
            var dbEntity = _dbContext.Parties.Include("PartyAddresses").First(t => t.Id == entity.Id);
            _dbContext.Parties.Remove(dbEntity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                // create an audit object here 
                var audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var currentDatetime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDatetime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDatetime;
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Stamps the party and every address with the same time and user, overwriting any creation
        /// stamps they carry, and queues Added audits for the addresses before the party's own.
        /// DbSet.Add marks the party and the untracked addresses reachable from it as Added, so the
        /// children need no separate Add call.
        /// </summary>
        public void Add(Party entity)
        {
            var CurrentDateTime = _dbContext.GetCurrentDateTime();
			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = CurrentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            // It might be dirty if it is added in same request.
            entity.Dirty = false;

			// Add the childs
				foreach(var PartyAddress in entity.PartyAddresses)
				{
					PartyAddress.ModifyByUserId = _loggedinUserId;
					PartyAddress.ModifyDate =  CurrentDateTime;
					PartyAddress.CreateDate = PartyAddress.ModifyDate.Value;                    
					PartyAddress.CreateByUserId = PartyAddress.ModifyByUserId.Value;
                    PartyAddress.Dirty = false;
					
					if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(PartyAddress.GetType()).Name))
					{
							// create an audit object here 
							var audit = new Audit();
                            audit.NeedToSave = PartyAddress;
							audit.TableId = PartyAddress.Id;
							audit.TableName = ObjectContext.GetObjectType(PartyAddress.GetType()).Name;
							audit.Action = "Added";
							audit.CreateByUserId = _loggedinUserId;
							audit.CreateDate = CurrentDateTime;
							audit.ModifyByUserId = _loggedinUserId;
							audit.ModifyDate = CurrentDateTime;
							audit.NewValue = FastSerialize.SerializeObject(PartyAddress, ObjectContext.GetObjectType(PartyAddress.GetType()).Name, TypeAccessor.Create(PartyAddress.GetType()));
                            // need to setup so that Audit's TableId is updated.
                            _dbContext.NeedToSaveAudits.Add(audit);
					}
					
				}
            _dbContext.Parties.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                // create an audit object here 
                var audit = new Audit();
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = CurrentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = CurrentDateTime;
                // NewValue is serialized from the already stamped entity, so it includes both
                // stamps and the Id as it stands before saving.
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            } 
        }      

        /// <summary>
        /// Returns null when no party has the Id. Otherwise it clears Dirty on the party and its
        /// addresses before UpdateDBCopy runs, and it returns the instance tracked by the context,
        /// which is what Modify later looks for in Local.
        /// </summary>
        public Party ById(long Id)
        {
            var entity = _dbContext.Parties.Include("PartyAddresses").FirstOrDefault(t => t.Id == Id);
            if (entity != null)
            {
                // It is possible that fetch also compared it. let's reset
                entity.Dirty = false;
            }
            else
            {
                return null;
            }
            foreach (var iPartyAddress in entity.PartyAddresses)
            {
               iPartyAddress.Dirty = false;
            }
            entity.UpdateDBCopy();
            return entity;
        }
        /// <summary>
        /// Runs ById inside a ReadUncommitted transaction, so the read can see rows that other
        /// transactions have not committed. On an exception the transaction is rolled back, and
        /// throw; rethrows the exception with its original stack.
        /// </summary>
        public Party ByIdWithNoLock(long id)
        {
            var dbscop = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception ex)
            {
                _dbContext.RollBackTransaction(dbscop);
                throw;                
            }
            finally
            {
                _dbContext.CommitTransaction(dbscop);
            }
        }
        #endregion Public Methods
    }
}
