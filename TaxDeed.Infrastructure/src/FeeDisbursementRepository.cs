/*
 * Reads, adds, modifies and deletes FeeDisbursement rows through the injected context, stamping
 * the creating and modifying user and time on each write. Init must run before any write, because
 * every stamp and audit uses the user id it stores, which is 0 until then. Reads clear Dirty, and
 * Modify acts only on entities whose Dirty flag is set again. Nothing is saved here; the staged
 * changes are committed through UnitofWork. Audits of added rows go to NeedToSaveAudits with the
 * entity attached, while audits of modifications and deletions go straight into Audits.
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
    public class FeeDisbursementRepository: IFeeDisbursementRepository
    {
        IDBContext _dbContext;
        /// <summary>
        /// User id written into every create or modify stamp and every audit; stays 0 until Init is
        /// called.
        /// </summary>
        long _loggedinUserId;
        public FeeDisbursementRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
            
        }
        
        /// <summary>
        /// The context itself serves as the unit of work, so the caller commits everything these
        /// methods stage by going through this property.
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
        /// Every row comes back with Dirty cleared, so passing an untouched row to Modify changes
        /// nothing.
        /// </summary>
        public List<FeeDisbursement> GetAll() 
        {
            var list = _dbContext.FeeDisbursements.ToList();
            foreach(var  item in list)
            {
                item.Dirty = false;
            }
            return list;
        }

        
        
       
        /// <summary>
        /// First chooses the tracked copy that will receive the new values, then stamps, audits and
        /// copies only when entity.Dirty is set. With no DBSynch the row is loaded from the store.
        /// A DBSynch whose Id is not in Local is attached as the baseline. If the Id is already
        /// tracked, the row is reloaded unless DontResetDBSynch is set, in which case DBSynch is
        /// used as it is.
        /// </summary>
        public void Modify(FeeDisbursement entity) 
        {
			var currentDateTime = _dbContext.GetCurrentDateTime();
            FeeDisbursement dbVersionOfentityStay = entity.DBSynch;
            if (dbVersionOfentityStay == null)
            {
                // First throws when no stored row has entity.Id.
                dbVersionOfentityStay = _dbContext.FeeDisbursements.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.FeeDisbursements.Local.Any(e => e.Id == entity.Id))
            {
                // Attaching puts the snapshot into the context as an existing row, so the
                // SetValues call below updates it rather than inserting it.
                _dbContext.FeeDisbursements.Attach(dbVersionOfentityStay);
            }
            else if (!entity.DontResetDBSynch)
            {
                dbVersionOfentityStay = _dbContext.FeeDisbursements.First(t => t.Id == entity.Id);
            }
			
			
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Create stamps are filled only when missing. For example, a CreateDate of
                // DateTime.MinValue becomes the new ModifyDate, while any existing create stamp is
                // kept.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                // With Dirty cleared, a second Modify call made without new edits leaves the row
                // alone.
                entity.Dirty = false;

                // GetObjectType maps an EF proxy type back to the entity type, so the name checked
                // here is the table's entity name.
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
                    // The old values must be serialized before SetValues below; after it, this
                    // copy would already hold the new values.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    FeeDisbursement oldDbVersionOfentityStay = ReferenceEquals(dbVersionOfentityStay, entity) && entity.DBSynch != null ? entity.DBSynch : dbVersionOfentityStay;
                    audit.OldValue = FastSerialize.SerializeObject(oldDbVersionOfentityStay, ObjectContext.GetObjectType(oldDbVersionOfentityStay.GetType()).Name, TypeAccessor.Create(oldDbVersionOfentityStay.GetType())); ;
                    _dbContext.Audits.Add(audit);
                }                

                // The entity's scalar values are copied onto the tracked copy, and that copy is
                // what the context will write.
                _dbContext.Entry(dbVersionOfentityStay).CurrentValues.SetValues(entity);
            }	
            					
        }

		
        /// <summary>
        /// Removes the stored row with the same Id; First throws if there is none. The audit's
        /// OldValue is serialized from the passed instance, not from the loaded one.
        /// </summary>
        public void Delete(FeeDisbursement entity)
        {
            FeeDisbursement entityToRemove = _dbContext.FeeDisbursements.First(t => t.Id == entity.Id);
            _dbContext.FeeDisbursements.Remove(entityToRemove);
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
        /// One time value is used for every stamp, so CreateDate and ModifyDate start out equal.
        /// </summary>
        public void Add(FeeDisbursement entity)
        {
			var currentDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
			entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty=false;
            
            _dbContext.FeeDisbursements.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // The audit keeps a reference to the added entity and goes to NeedToSaveAudits,
                // not to Audits as in Modify and Delete.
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
        /// Returns null when no row matches. Otherwise it clears Dirty and calls UpdateDBCopy
        /// before returning the tracked entity.
        /// </summary>
        public FeeDisbursement ById(long Id)
        {
            var entity = _dbContext.FeeDisbursements.FirstOrDefault(t=>t.Id == Id);
			if (entity != null)
			{
				entity.Dirty=false;
			}else{
				return null;
			}
			
            entity.UpdateDBCopy();
                        
            return entity;
        }
		
		 /// <summary>
		 /// Runs ById inside a ReadUncommitted transaction from the context, so the read can see
		 /// rows that other transactions have not yet committed.
		 /// </summary>
		 public FeeDisbursement ByIdWithNoLock(long id)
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
