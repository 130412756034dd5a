/*
 * Saves ActionDetail rows through the shared IDBContext. It stamps creator and modifier ids and
 * times, and for tables the context marks as audited it records an Audit with serialized old and
 * new copies of the row. The acting user is set by Init, and Add, Modify and Delete read that
 * stored id. Reads clear each entity's Dirty flag, so a later Modify writes only rows marked
 * changed after loading. Modify and Delete find the tracked row by Id and act on that row, not on
 * the caller's instance. UnitofWork returns the same context the changes are staged in.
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
    public class ActionDetailRepository : IActionDetailRepository
	{
        private IDBContext _dbContext;
        /// <summary>
        /// User id written into Create/Modify fields and audits; it stays 0 until Init is called.
        /// </summary>
        long _loggedinUserId;
        public ActionDetailRepository(IDBContext dbContext)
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

		public List<ActionDetail> GetAll()
		{
            // Rows come back with Dirty cleared, so Modify skips them until a caller marks a
            // change.
            List<ActionDetail> list = _dbContext.ActionDetails.ToList();
            foreach (var item in list)
                item.Dirty = false;

            return list;
        }

		public void Modify(ActionDetail entity)
		{
            // Now stamps the audit row, while the entity's ModifyDate below takes its own reading
            // from the context clock.
            var Now = _dbContext.GetCurrentDateTime();
            // DBsync becomes the tracked row that receives the new values. With no snapshot it is
            // loaded by Id, and First throws if the row is gone. An untracked snapshot is
            // attached. If the Id is already tracked, the tracked row is fetched instead, unless
            // DontResetDBSynch keeps the snapshot.
            ActionDetail DBsync = entity.DBSynch;
            if (DBsync == null)
            {
                DBsync = _dbContext.ActionDetails.First(t => t.Id == entity.Id);
            }
            else
            {
                if (!_dbContext.ActionDetails.Local.Any(e=>e.Id == entity.Id))
                {
                    _dbContext.ActionDetails.Attach(DBsync);
                }
                else
                {
                    if (!entity.DontResetDBSynch)
                    {
                        DBsync = _dbContext.ActionDetails.First(t => t.Id == entity.Id);
                    }
                }
            }

			// A clean entity gets no stamps, no audit and no copied values.
			if (entity.Dirty)
			{
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();

                // Creation stamps are backfilled only when unset: a CreateDate of
                // DateTime.MinValue or a CreateByUserId of 0 takes the modify values just
                // assigned.
                if (entity.CreateDate == DateTime.MinValue)
                    entity.CreateDate = entity.ModifyDate.Value;

                if (entity.CreateByUserId == 0)
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                
                entity.Dirty = false;

                // ObjectContext.GetObjectType unwraps EF proxy types, so the audited table name is
                // the entity class name.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ActionDetail oldDBsync = ReferenceEquals(DBsync, entity) && entity.DBSynch != null ? entity.DBSynch : DBsync;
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

                // Copies the caller's scalar values onto the tracked row after the audit has
                // serialized both versions.
                _dbContext.Entry(DBsync).CurrentValues.SetValues(entity);
            }

        }
		public void Delete(ActionDetail entity)
		{
            // First throws if the Id no longer exists; the removal targets the tracked row, while
            // the audit's OldValue serializes the caller's instance.
            ActionDetail deleteit = _dbContext.ActionDetails.First(t => t.Id == entity.Id);
			_dbContext.ActionDetails.Remove(deleteit);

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

		public void Add(ActionDetail entity)
		{
            // Any creation or modification stamps the caller set are overwritten with the current
            // user and Now.
            var Now = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = Now;

            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            
			entity.Dirty = false;
			_dbContext.ActionDetails.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                // Unlike Modify and Delete, this audit goes to NeedToSaveAudits and holds a
                // reference to the entity in NeedToSave.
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
		public ActionDetail ById(long Id)
		{
			// Returns null when no row has this Id; otherwise Dirty is cleared before UpdateDBCopy
			// runs.
			var toreturn = _dbContext.ActionDetails.FirstOrDefault(t => t.Id == Id);

			if (toreturn != null)
				toreturn.Dirty = false;
			else
				return null;
            
            toreturn.UpdateDBCopy();
			return toreturn;
		}

        public ActionDetail ByIdWithNoLock(long id)
        {
            // Runs ById inside a read-uncommitted scope from the context; the catch rolls the
            // scope back before rethrowing, and CommitTransaction is called in finally.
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
