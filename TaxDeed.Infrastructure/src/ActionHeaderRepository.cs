/*
 * Saves ActionHeader rows with their ActionDetail children through the shared IDBContext. It
 * stamps user ids and times and adds Audit rows for tables the context marks as audited. Reads
 * load ActionDetails eagerly and clear Dirty on the header and on every child, so a later Modify
 * writes only what the caller then marks changed. Modify first copies the header's own values onto
 * the tracked row. It then matches the child collection by Id against the stored children: matched
 * dirty children are updated, stored children missing from the entity are removed, and children
 * with unmatched Ids are added. Init must set the acting user before any write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using System.Transactions;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ActionHeaderRepository : IActionHeaderRepository
	{
        private IDBContext _dbContext;
        /// <summary>
        /// Acting user for stamps and audits; it stays 0 until Init runs.
        /// </summary>
        long _loggedinUserId;
        public ActionHeaderRepository(IDBContext dbContext)
		{
			_dbContext = dbContext;
		}

        public IUnitofWork UnitofWork { get { return _dbContext; } }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

		public List<ActionHeader> GetAll()
		{
            // Include loads each header's children in the same query, so the loop can reset their
            // Dirty flags as well.
            List<ActionHeader> list = _dbContext.ActionHeaders.Include("ActionDetails").ToList();
            foreach (var item in list)
            {
                item.Dirty = false;
                foreach (var list_i in item.ActionDetails)
                    list_i.Dirty = false;
            }

            return list;
        }

		public void Modify(ActionHeader entity)
		{
            var Now = _dbContext.GetCurrentDateTime();
            // Picks the tracked header. With no snapshot it is loaded with its children by Id, and
            // First throws if the Id is gone. An untracked snapshot is attached. An already
            // tracked Id is reloaded, unless DontResetDBSynch is set.
            ActionHeader DBsync = entity.DBSynch;
            if (DBsync == null)
            {
                DBsync = _dbContext.ActionHeaders.Include("ActionDetails").First(t => t.Id == entity.Id);
            }
            else
            {
                if (!_dbContext.ActionHeaders.Local.Any(e=>e.Id == entity.Id))
                {
                    _dbContext.ActionHeaders.Attach(DBsync);
                }
                else
                {
                    if (!entity.DontResetDBSynch)
                    {
                        DBsync = _dbContext.ActionHeaders.Include("ActionDetails").First(t => t.Id == entity.Id);
                    }
                }
            }

			// Header values are copied only when the header is dirty, but the child matching below
			// runs either way.
			if (entity.Dirty)
			{
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();

                // Creation stamps are backfilled only when unset, e.g. a CreateDate of
                // DateTime.MinValue takes the ModifyDate just assigned.
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;

                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                
                entity.Dirty = false;

                // GetObjectType unwraps EF proxy types, so the audited table name is the entity
                // class name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ActionHeader oldDBsync = ReferenceEquals(DBsync, entity) && entity.DBSynch != null ? entity.DBSynch : DBsync;
                    Audit Audit = new Audit() { TableId = entity.Id,
                        TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                        Action = "Modified",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = Now,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = Now,
                        NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
                        OldValue = FastSerialize.SerializeObject(oldDBsync, ObjectContext.GetObjectType(oldDBsync.GetType()).Name, TypeAccessor.Create(oldDBsync.GetType())) };

                    _dbContext.Audits.Add(Audit);
                }

                // SetValues copies scalar properties only, which is why the children are matched
                // separately below.
                _dbContext.Entry(DBsync).CurrentValues.SetValues(entity);
            }
            // The stored children are copied to a list so that removing one inside the loop does
            // not change the collection being enumerated. Example: stored Ids {1, 2} and entity
            // Ids {2, 5} remove 1 with a Deleted audit, update 2 if it is Dirty, and add 5 in the
            // second loop.
            List<ActionDetail> listActionDetail = DBsync.ActionDetails.ToList();
            foreach (var ActionDetailInDB in listActionDetail)
            {
                // SingleOrDefault throws if the entity holds two children with this stored child's
                // Id.
                var ActionDetail = entity.ActionDetails.SingleOrDefault(i => i.Id == ActionDetailInDB.Id);
                if (ActionDetail != null)
                {
                    // A matched child that is not Dirty keeps its stored values.
                    if (ActionDetail.Dirty)
                    {
                        ActionDetail.ModifyByUserId = _loggedinUserId;
                        // Every child is stamped with the single Now reading taken at the start.
                        ActionDetail.ModifyDate = Now;

                        if (ActionDetail.CreateDate == DateTime.MinValue)
                            ActionDetail.CreateDate = ActionDetail.ModifyDate.Value;

                        if (ActionDetail.CreateByUserId == 0)
                            ActionDetail.CreateByUserId = ActionDetail.ModifyByUserId.Value;
                        
                        ActionDetail.Dirty = false;

                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ActionDetail.GetType()).Name))
                        {
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            ActionDetail oldActionDetailInDB = ReferenceEquals(ActionDetailInDB, ActionDetail) && _dbContext.Entry(ActionDetailInDB).State != EntityState.Added ? (ActionDetail)_dbContext.Entry(ActionDetailInDB).OriginalValues.ToObject() : ActionDetailInDB;
                            Audit Audit = new Audit() { TableId = ActionDetail.Id,
                                TableName = ObjectContext.GetObjectType(ActionDetail.GetType()).Name,
                                Action = "Modified",
                                CreateByUserId = _loggedinUserId,
                                CreateDate = Now,
                                ModifyByUserId = _loggedinUserId,
                                ModifyDate = Now,
                                NewValue = FastSerialize.SerializeObject(ActionDetail, ObjectContext.GetObjectType(ActionDetail.GetType()).Name, TypeAccessor.Create(ActionDetail.GetType())),
                                OldValue = FastSerialize.SerializeObject(oldActionDetailInDB, ObjectContext.GetObjectType(oldActionDetailInDB.GetType()).Name, TypeAccessor.Create(oldActionDetailInDB.GetType())) };

                            _dbContext.Audits.Add(Audit);
                        }

                        // The edited child's values are copied onto the tracked child after the
                        // audit has captured the old ones.
                        _dbContext.Entry(ActionDetailInDB).CurrentValues.SetValues(ActionDetail);
                    }
                }
                else
                {
                    // A stored child missing from the entity's collection is removed from the
                    // context and audited as Deleted, using its stored values.
                    _dbContext.ActionDetails.Remove(ActionDetailInDB);

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ActionDetailInDB.GetType()).Name))
                    {
                        Audit Audit = new Audit() { TableId = ActionDetailInDB.Id,
                            TableName = ObjectContext.GetObjectType(ActionDetailInDB.GetType()).Name,
                            Action = "Deleted",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = Now,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = Now,
                            OldValue = FastSerialize.SerializeObject(ActionDetailInDB, ObjectContext.GetObjectType(ActionDetailInDB.GetType()).Name, TypeAccessor.Create(ActionDetailInDB.GetType())) };

                        _dbContext.Audits.Add(Audit);
                    }
                }
            }
            // Any entity child whose Id matched no stored child counts as new; its creation stamps
            // are overwritten rather than backfilled.
            foreach (var ActionDetail in entity.ActionDetails)
            {
                if (!listActionDetail.Any(i => i.Id == ActionDetail.Id))
                {
                    ActionDetail.ModifyByUserId = _loggedinUserId;
                    ActionDetail.ModifyDate = Now;
                    ActionDetail.CreateDate = ActionDetail.ModifyDate.Value;
                    ActionDetail.CreateByUserId = ActionDetail.ModifyByUserId.Value;
                    
                    ActionDetail.Dirty = false;

                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ActionDetail.GetType()).Name))
                    {
                        // As in Add, Added audits go to NeedToSaveAudits with the child referenced
                        // in NeedToSave.
                        Audit Audit = new Audit() { NeedToSave = ActionDetail, TableId = ActionDetail.Id,
                            TableName = ObjectContext.GetObjectType(ActionDetail.GetType()).Name,
                            Action = "Added",
                            CreateByUserId = _loggedinUserId,
                            CreateDate = Now,
                            ModifyByUserId = _loggedinUserId,
                            ModifyDate = Now,
                            NewValue = FastSerialize.SerializeObject(ActionDetail, ObjectContext.GetObjectType(ActionDetail.GetType()).Name, TypeAccessor.Create(ActionDetail.GetType())) };

                        _dbContext.NeedToSaveAudits.Add(Audit);
                    }

                    // The new child is added to the tracked header's own collection, which ties it
                    // to that header.
                    DBsync.ActionDetails.Add(ActionDetail);
                }
            }
        }
		public void Delete(ActionHeader entity)
		{
            // The header is loaded with its children before removal; only the header gets an audit
            // here, and its OldValue serializes the caller's instance.
            ActionHeader deleteit = _dbContext.ActionHeaders.Include("ActionDetails").First(t => t.Id == entity.Id);
			_dbContext.ActionHeaders.Remove(deleteit);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var Now = _dbContext.GetCurrentDateTime();
                Audit Audit = new Audit() { TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name, 
                    Action = "Deleted",
                    CreateByUserId = _loggedinUserId,
                    ModifyDate = Now,
                    ModifyByUserId = _loggedinUserId,
                    CreateDate = Now,
                    OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())) };

                _dbContext.Audits.Add(Audit);
            }
        }

		public void Add(ActionHeader entity)
		{
            // The header and each child get the same Now and acting user, replacing any stamps the
            // caller set.
            var Now = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = Now;

            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            
			entity.Dirty = false;
            // Children are stamped and audited before the header is added to the context; their
            // audits and the header's all go to NeedToSaveAudits.
            foreach(var list_i in entity.ActionDetails)
            {
                list_i.ModifyByUserId = _loggedinUserId;
                list_i.ModifyDate = Now;
                list_i.CreateDate = list_i.ModifyDate.Value;
                list_i.CreateByUserId = list_i.ModifyByUserId.Value;
                    
                list_i.Dirty = false;

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(list_i.GetType()).Name))
                {
                    Audit Audit = new Audit() { NeedToSave = list_i, TableId = list_i.Id,
                        TableName = ObjectContext.GetObjectType(list_i.GetType()).Name,
                        Action = "Added",
                        CreateByUserId = _loggedinUserId,
                        CreateDate = Now,
                        ModifyByUserId = _loggedinUserId,
                        ModifyDate = Now,
                        NewValue = FastSerialize.SerializeObject(list_i, ObjectContext.GetObjectType(list_i.GetType()).Name, TypeAccessor.Create(list_i.GetType())) };

                    _dbContext.NeedToSaveAudits.Add(Audit);
                }

            }

			// Adding the header also brings the children in its ActionDetails into the context as
			// added.
			_dbContext.ActionHeaders.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit Audit = new Audit() { NeedToSave = entity, TableId = entity.Id,
                    TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
                    Action = "Added",
                    CreateByUserId = _loggedinUserId,
                    CreateDate = Now,
                    ModifyByUserId = _loggedinUserId,
                    ModifyDate = Now,
                    NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())) };

                _dbContext.NeedToSaveAudits.Add(Audit);
            }

        }
		public ActionHeader ById(long Id)
		{
			// Returns null when no header has this Id; otherwise the header and each loaded child
			// have Dirty cleared before UpdateDBCopy runs.
			var toreturn = _dbContext.ActionHeaders.Include("ActionDetails").FirstOrDefault(t => t.Id == Id);

			if (toreturn != null)
				toreturn.Dirty = false;
			else
				return null;
            
            foreach(var toreturnList_i in toreturn.ActionDetails)
                toreturnList_i.Dirty = false;
            
            toreturn.UpdateDBCopy();
			return toreturn;
		}

        public ActionHeader ByIdWithNoLock(long id)
        {
            // Runs ById inside a read-uncommitted scope; the catch rolls back and rethrows, and
            // CommitTransaction is called in finally.
            TransactionScope ts = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(ts);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(ts);
            }
        }
    }
}
