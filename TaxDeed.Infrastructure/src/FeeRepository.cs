/*
 * Manages Fee rows together with their FeeDisbursements children, which are always loaded through
 * Include, and stamps and audits each written row. Modify updates the fee as
 * FeeDisbursementRepository does, then reconciles the children by Id against the stored ones. A
 * matched child that is dirty is updated, a stored child with no match is removed, and a child
 * with an unknown Id is added to the tracked fee. Add stamps and audits every child before adding
 * the fee. Init must run first so that stamps and audits carry the user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Validation;
using System.Transactions;
using System.Data.Entity;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System.Data.Entity.Migrations;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
namespace TaxDeed.Infrastructure.Repositories
{
    public class FeeRepository: IFeeRepository
    {
        IDBContext _dbContext;
        /// <summary>
        /// The user id written into every stamp and audit on fees and their children; it stays 0
        /// until Init is called.
        /// </summary>
        long _loggedinUserId; 
        public FeeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
            
        }
        
        /// <summary>
        /// The context itself is the unit of work, so the caller commits the staged fee and child
        /// changes through this property.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId= loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();

        }
        
       
        
        /// <summary>
        /// Dirty is cleared on each fee and on each of its disbursements, so only edits made
        /// afterwards mark anything for Modify.
        /// </summary>
        public List<Fee> GetAll() 
        {
            var list = _dbContext.Fees.Include("FeeDisbursements").ToList();
            foreach(var  item in list)
            {
                item.Dirty = false;
                foreach(var FeeDisbursements in item.FeeDisbursements)
                {
                    FeeDisbursements.Dirty = false;
                }
                
            }
            return list;
        }

        
        
        
		
        /// <summary>
        /// The tracked fee is chosen in the same three cases as in
        /// FeeDisbursementRepository.Modify, but here it is always loaded with its children. Those
        /// loaded children are the stored set that the child reconciliation below compares against.
        /// </summary>
        public void Modify(Fee entity) 
        {
			var currentDateTime = _dbContext.GetCurrentDateTime();
            Fee dbVersionOfentityStay = entity.DBSynch;
            if (dbVersionOfentityStay == null)
            {
                // First throws when no stored fee has entity.Id.
                dbVersionOfentityStay = _dbContext.Fees.Include("FeeDisbursements").First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.Fees.Local.Any(e => e.Id == entity.Id))
            {
                // Attaching the DBSynch snapshot makes it the tracked fee, so its FeeDisbursements
                // become the stored set used below.
                _dbContext.Fees.Attach(dbVersionOfentityStay);
            }
            else if (!entity.DontResetDBSynch)
            {
                dbVersionOfentityStay = _dbContext.Fees.Include("FeeDisbursements").First(t => t.Id == entity.Id);
            }
			
			
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Create stamps are filled only when missing. For example, a CreateByUserId of 0
                // takes the ModifyByUserId just set.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                entity.Dirty = false;

                // GetObjectType strips any EF proxy type, so the audit check and TableName use the
                // entity's name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())); ;
                    // Serialized before SetValues below, while this copy still holds the stored
                    // values.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Fee oldDbVersionOfentityStay = ReferenceEquals(dbVersionOfentityStay, entity) && entity.DBSynch != null ? entity.DBSynch : dbVersionOfentityStay;
                    audit.OldValue = FastSerialize.SerializeObject(oldDbVersionOfentityStay, ObjectContext.GetObjectType(oldDbVersionOfentityStay.GetType()).Name, TypeAccessor.Create(oldDbVersionOfentityStay.GetType())); ;
                    _dbContext.Audits.Add(audit);
                }                

                // Only the fee's scalar values are copied here; the FeeDisbursements collection is
                // reconciled separately below.
                _dbContext.Entry(dbVersionOfentityStay).CurrentValues.SetValues(entity);
            }	
            
			// The stored children are copied into a list first, because Remove and Add below
			// change dbVersionOfentityStay.FeeDisbursements, and changing a collection while it is
			// being enumerated throws. The second loop also uses this list to spot new children.
			var dbfeedisbursements = dbVersionOfentityStay.FeeDisbursements.ToList();
			 // This runs whether or not the fee itself is dirty, so edits to children are staged
			 // even when the fee is unchanged.
			 foreach (var FeeDisbursementInDB in dbfeedisbursements)
            {
                // Children are matched by Id. SingleOrDefault throws if entity holds two children
                // with the same Id.
                var FeeDisbursements = entity.FeeDisbursements.SingleOrDefault(i => i.Id == FeeDisbursementInDB.Id);

                if (FeeDisbursements != null)
                {
                   
                    if (FeeDisbursements.Dirty)
                    {
                        FeeDisbursements.ModifyByUserId = _loggedinUserId;
                        FeeDisbursements.ModifyDate = currentDateTime;
                        // Create stamps are filled only when missing, just as for the fee.
                        if (FeeDisbursements.CreateDate == DateTime.MinValue)
                        {
                            FeeDisbursements.CreateDate = FeeDisbursements.ModifyDate.Value;
                        }
                        if (FeeDisbursements.CreateByUserId == 0)
                        {
                            FeeDisbursements.CreateByUserId = FeeDisbursements.ModifyByUserId.Value;
                        }
                        FeeDisbursements.Dirty = false;
                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(FeeDisbursements.GetType()).Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = FeeDisbursements.Id;
                            audit.TableName = ObjectContext.GetObjectType(FeeDisbursements.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = currentDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = currentDateTime;
                            audit.NewValue = FastSerialize.SerializeObject(FeeDisbursements, ObjectContext.GetObjectType(FeeDisbursements.GetType()).Name, TypeAccessor.Create(FeeDisbursements.GetType())); ;
                            // The stored child is serialized before SetValues overwrites it below.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            FeeDisbursement oldFeeDisbursementInDB = ReferenceEquals(FeeDisbursementInDB, FeeDisbursements) && _dbContext.Entry(FeeDisbursementInDB).State != EntityState.Added ? (FeeDisbursement)_dbContext.Entry(FeeDisbursementInDB).OriginalValues.ToObject() : FeeDisbursementInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldFeeDisbursementInDB, ObjectContext.GetObjectType(oldFeeDisbursementInDB.GetType()).Name, TypeAccessor.Create(oldFeeDisbursementInDB.GetType())); ;
                            _dbContext.Audits.Add(audit);
                        }          
                        // Only dirty matches are copied. A matched child whose Dirty is false
                        // keeps its stored values, even if its properties differ.
                        _dbContext.Entry(FeeDisbursementInDB).CurrentValues.SetValues(FeeDisbursements);
                    }
                }
                else
                {
                    
                    // A stored child that has no match by Id in entity.FeeDisbursements is deleted
                    // from the context.
                    _dbContext.FeeDisbursements.Remove(FeeDisbursementInDB);
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(FeeDisbursementInDB.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = FeeDisbursementInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(FeeDisbursementInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.OldValue = FastSerialize.SerializeObject(FeeDisbursementInDB, ObjectContext.GetObjectType(FeeDisbursementInDB.GetType()).Name, TypeAccessor.Create(FeeDisbursementInDB.GetType())); ;
                        _dbContext.Audits.Add(audit);
                    }  
                }
            }			
            // Every child in entity whose Id is not among the stored ones is treated as new. For
            // example, a child with Id 9 when the stored Ids are 5 and 7 is stamped and added.
            foreach (var FeeDisbursement in entity.FeeDisbursements)
            {
                if (!dbfeedisbursements.Any(i => i.Id == FeeDisbursement.Id))
                {                
                    FeeDisbursement.ModifyByUserId = _loggedinUserId;
                    FeeDisbursement.ModifyDate = currentDateTime;
                    // For new children the create stamps are always overwritten, whereas matched
                    // children keep theirs.
                    FeeDisbursement.CreateDate = FeeDisbursement.ModifyDate.Value;
                    FeeDisbursement.CreateByUserId= FeeDisbursement.ModifyByUserId.Value;
                    FeeDisbursement.Dirty=false;
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(FeeDisbursement.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        // The audit keeps a reference to the new child and goes to
                        // NeedToSaveAudits, like the audits of added rows elsewhere.
                        audit.NeedToSave = FeeDisbursement;
                        audit.TableId = FeeDisbursement.Id;
                        audit.TableName = ObjectContext.GetObjectType(FeeDisbursement.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = currentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = currentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(FeeDisbursement, ObjectContext.GetObjectType(FeeDisbursement.GetType()).Name, TypeAccessor.Create(FeeDisbursement.GetType())); ;
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }            
                    // Adding the child to the tracked fee's collection is how the context picks it
                    // up as a new row under this fee.
                    dbVersionOfentityStay.FeeDisbursements.Add(FeeDisbursement);
                }
            }
        }

		
        /// <summary>
        /// Loads the fee with its children before removing it. Only the fee gets an audit, and its
        /// OldValue comes from the passed instance rather than the loaded one.
        /// </summary>
        public void Delete(Fee entity)
        {
            Fee entityToRemove = _dbContext.Fees.Include("FeeDisbursements").First(t => t.Id == entity.Id);
            _dbContext.Fees.Remove(entityToRemove);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var currentDateTime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())); ;
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Each child is stamped and audited before the fee, all with one currentDateTime. Adding
        /// the fee to the set then also brings in the children it references.
        /// </summary>
        public void Add(Fee entity)
        {
			var currentDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
			entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty=false;
            
            foreach(var i in entity.FeeDisbursements)
            {
                
                i.ModifyByUserId = _loggedinUserId;
                i.ModifyDate = currentDateTime;
                // Create and modify stamps of each child are set to the same time and user,
                // replacing any earlier values.
                i.CreateDate = i.ModifyDate.Value;
			    i.CreateByUserId = i.ModifyByUserId.Value;
                i.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(i.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = i;
                    audit.TableId = i.Id;
                    audit.TableName = ObjectContext.GetObjectType(i.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(i, ObjectContext.GetObjectType(i.GetType()).Name, TypeAccessor.Create(i.GetType())); ;
                    _dbContext.NeedToSaveAudits.Add(audit);
                }            
               
            }
            
            // Adding the fee to the set also adds the children reachable from it, so they are not
            // added one by one.
            _dbContext.Fees.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // As with the children, the fee's audit holds the entity and is queued in
                // NeedToSaveAudits.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())); ;
                _dbContext.NeedToSaveAudits.Add(audit);
            }  
                                  
        }
		
       
        /// <summary>
        /// Returns null when no fee matches. Otherwise Dirty is cleared on the fee and on each
        /// child before UpdateDBCopy is called on the fee.
        /// </summary>
        public Fee ById(long Id)
        {
            var entity = _dbContext.Fees.Include("FeeDisbursements").FirstOrDefault(t=>t.Id == Id);
			if (entity != null)
			{
				entity.Dirty=false;
			}else{
				return null;
			}
			foreach(var FeeDisbursements in entity.FeeDisbursements)
            {
                FeeDisbursements.Dirty = false;
            }
			
            entity.UpdateDBCopy();
             
            
            return entity;
        }
		
		 /// <summary>
		 /// ById runs inside a ReadUncommitted transaction from the context, so the fee and its
		 /// children can include changes that are not yet committed.
		 /// </summary>
		 public Fee ByIdWithNoLock(long id)
        {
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
                _dbContext.CommitTransaction(scope);
            }  
          
        }

        
    }
}
