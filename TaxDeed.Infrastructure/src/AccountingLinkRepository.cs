/*
 * Reads, adds, changes and removes AccountingLink rows through the shared IDBContext, stamping
 * creator and modifier with the id given to Init and the context's clock. For tables the context
 * says to audit, each change also queues an Audit row holding the row's simple values as XML from
 * FastSerialize. Nothing is saved here; the caller saves through UnitofWork, which is the same
 * context. Rows from GetAll and ById start with Dirty cleared, and Modify writes only rows whose
 * Dirty is set.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// Repository for AccountingLink rows, built like the other table repositories: stamps creator
    /// and modifier, queues audit rows, and leaves saving to the shared context (UnitofWork).
    /// </summary>
    public class AccountingLinkRepository : IAccountingLinkRepository
    {
        private IDBContext _dbContext;
        private long _loggedinUserId;

        public AccountingLinkRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }
        public IUnitofWork UnitofWork { get { return _dbContext; } }
        /// <summary>
        /// Until Init is called the user id is 0, and Add, Modify and Delete stamp that 0.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }
        public List<AccountingLink> GetAll()
        {
           List<AccountingLink> accountingLinks = _dbContext.AccountingLinks.ToList();
            // Dirty is cleared so rows just read are not taken as edited by Modify.
            foreach (AccountingLink c in accountingLinks)
            { c.Dirty = false; }
            return accountingLinks;
        }
        public void Modify(AccountingLink entity)
        {
           DateTime currentDateTime = _dbContext.GetCurrentDateTime();

            // Picks the tracked row that will receive the entity's values. With no DBSynch the row
            // is loaded by Id, and First throws if it is not there.
            AccountingLink dbCopy;
            if (entity.DBSynch == null)
            {
                dbCopy = _dbContext.AccountingLinks.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.AccountingLinks.Local.Any(e => e.Id == entity.Id))
            {
                // DBSynch is set but no row with this Id is tracked, so the DBSynch copy is
                // attached and becomes the tracked row.
                _dbContext.AccountingLinks.Attach(entity.DBSynch);
                dbCopy = entity.DBSynch;
            }
            else if (entity.DontResetDBSynch)
            {
                // The row is already tracked and DontResetDBSynch is set, so the DBSynch copy is
                // used as it is.
                dbCopy = entity.DBSynch;
            }
            else
            {
                dbCopy = _dbContext.AccountingLinks.First(t => t.Id == entity.Id);
            }

            // A clean entity is left alone: no stamps, no audit and no values copied.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // A row with no creator values (a CreateDate of DateTime.MinValue or a
                // CreateByUserId of 0) takes the modifier's values.
                if (entity.CreateDate == DateTime.MinValue)
                { entity.CreateDate = (DateTime)entity.ModifyDate; }
                if (entity.CreateByUserId == 0)
                { entity.CreateByUserId = (long)entity.ModifyByUserId; }
                entity.Dirty = false;
                // Audit names use the entity type from ObjectContext.GetObjectType, so a proxy's
                // type name is not used.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                     audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    // Audit times use the clock read at the top of Modify, not the second read
                    // used for ModifyDate.
                    audit.CreateDate = currentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    AccountingLink oldDbCopy = ReferenceEquals(dbCopy, entity) && entity.DBSynch != null ? entity.DBSynch : dbCopy;
                    audit.OldValue = FastSerialize.SerializeObject(oldDbCopy, ObjectContext.GetObjectType(oldDbCopy.GetType()).Name, TypeAccessor.Create(oldDbCopy.GetType()));
                    _dbContext.Audits.Add(audit);

                }
                // Copies the entity's current values onto the tracked row so the next save writes
                // them. This runs after the audit, so OldValue still holds the row as it was
                // before the change.
                _dbContext.Entry(dbCopy).CurrentValues.SetValues(entity);

            }

        }
        public void Delete(AccountingLink entity)
        {
            // The row removed is the tracked one found by Id, not the object passed in, and First
            // throws when no such row exists.
            var dbCopy = _dbContext.AccountingLinks.First(t => t.Id == entity.Id);
            _dbContext.AccountingLinks.Remove(dbCopy);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime currentDateTime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDateTime;
                // Only OldValue is filled, taken from the entity passed in.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                _dbContext.Audits.Add(audit);
            }

        }
        public void Add(AccountingLink entity)
        {       
            DateTime currentDateTime = _dbContext.GetCurrentDateTime();
            // Add overwrites the creator and modifier fields in every case, and ModifyDate equals
            // CreateDate.
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.AccountingLinks.Add(entity);
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // Unlike Modify and Delete, this audit goes to NeedToSaveAudits, with the entity
                // attached through NeedToSave, rather than straight into Audits.
                audit.NeedToSave = entity as ICoreLib;
               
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
         public AccountingLink ById(long Id)
         {
            // A missing Id gives null. A found row has Dirty cleared and UpdateDBCopy called
            // before it is returned.
            var accountingLink = _dbContext.AccountingLinks.FirstOrDefault(t => t.Id == Id);
            if (accountingLink != null)
                accountingLink.Dirty = false;
            else
                return null;
	         accountingLink.UpdateDBCopy();
            return accountingLink;
         }
    }

}
