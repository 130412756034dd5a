/*
 * Does for ZipCode what the matching repositories do for their entities: it stages adds, edits and
 * deletes in the shared IDBContext without saving them. It stamps user and time from Init and the
 * context clock, and queues serialized Audit records when NeedToAuditTable allows the type. GetAll
 * and ById reset Dirty, and ById also calls UpdateDBCopy. Modify later relies on DBSynch and
 * Dirty, so entities are expected to pass through these reads before being edited.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;
using System;
using System.Transactions;

namespace TaxDeed.Infrastructure.Repositories

{
    public class ZipCodeRepository : IZipCodeRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Zero until Init runs, and it is written into every stamp and audit.
        /// </summary>
        private long _loggedinUserId;
        
        public ZipCodeRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        	public IUnitofWork UnitofWork
		{
			get { return _dbContext; }
		}

		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
		}

		public DateTime GetCurrentDateTime()
		{
			return _dbContext.GetCurrentDateTime();
		}


		/// <summary>
		/// Entities are returned with Dirty false, so only later edits that set it are written back
		/// by Modify.
		/// </summary>
		public List<ZipCode> GetAll()
		{
			List<ZipCode> entityList = _dbContext.ZipCodes.ToList();

			foreach (ZipCode entity in entityList)
			{
				entity.Dirty = false;
			}

			return entityList;
		}

		public void Modify(ZipCode entity)
		{
            DateTime curDate = _dbContext.GetCurrentDateTime();

            // Picks the tracked target. With no DBSynch it queries the row. With a DBSynch whose
            // id is not in Local, it attaches that snapshot. When the id is tracked and
            // DontResetDBSynch is false, it queries the row again.
            ZipCode dbCopy = entity.DBSynch;
			if (dbCopy == null)
				dbCopy = _dbContext.ZipCodes.First(t => t.Id == entity.Id);
			else if (_dbContext.ZipCodes.Local.Any(e => e.Id == entity.Id) == false)
				_dbContext.ZipCodes.Attach(dbCopy);
			else if (!entity.DontResetDBSynch)
				dbCopy = _dbContext.ZipCodes.First(t => t.Id == entity.Id);

			// Entities not marked Dirty skip stamping, auditing and SetValues.
			if (entity.Dirty)
			{
				entity.ModifyByUserId = _loggedinUserId;
				entity.ModifyDate = _dbContext.GetCurrentDateTime();
				// Treats DateTime.MinValue and user id 0 as creation data that was never set.
				if (entity.CreateDate == DateTime.MinValue)
					entity.CreateDate = entity.ModifyDate.Value;
				if (entity.CreateByUserId == 0)
					entity.CreateByUserId = entity.ModifyByUserId.Value;
				entity.Dirty = false;

				// The type name comes from GetObjectType so that a proxy is audited under the
				// entity name.
				if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
				{
					var record = new Audit();
					record.TableId = entity.Id;
					record.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
					record.Action = "Modified";
					record.CreateByUserId = _loggedinUserId;
					record.CreateDate = curDate;
					record.ModifyByUserId = _loggedinUserId;
					record.ModifyDate = curDate;
					record.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
					// OldValue must be serialized before SetValues below, which overwrites dbCopy
					// with the new values.
					// When the tracked row is the entity itself, its pre-change values live in DBSynch.
					ZipCode oldDbCopy = ReferenceEquals(dbCopy, entity) && entity.DBSynch != null ? entity.DBSynch : dbCopy;
					record.OldValue = FastSerialize.SerializeObject(oldDbCopy, ObjectContext.GetObjectType(oldDbCopy.GetType()).Name, TypeAccessor.Create(oldDbCopy.GetType()));
                    _dbContext.Audits.Add(record);
				}
				
				// Pushes the entity's scalar values into the tracked row, after the audit has
				// captured the old ones.
				_dbContext.Entry(dbCopy).CurrentValues.SetValues(entity);
			}
		}

		public void Delete(ZipCode entity)
		{
			// Throws if the id is not found, so Delete needs an existing row.
			var itemToRemove = _dbContext.ZipCodes.First(t=>t.Id == entity.Id); //returns a single item.

			_dbContext.ZipCodes.Remove(itemToRemove);

			// The audit describes the passed-in entity, which may differ from the removed row.
			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				var record = new Audit();
				record.TableId = entity.Id;
				record.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
				record.Action = "Deleted";
				DateTime curDate = _dbContext.GetCurrentDateTime();
				record.CreateByUserId = _loggedinUserId;
				record.CreateDate = curDate;
				record.ModifyByUserId = _loggedinUserId;
				record.ModifyDate = curDate;
				record.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(record);
			}
		}

		/// <summary>
		/// Stamps are always reset to the current user and time, with ModifyDate equal to
		/// CreateDate.
		/// </summary>
		public void Add(ZipCode entity)
		{
			var curDate = _dbContext.GetCurrentDateTime();
			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = curDate;
			entity.ModifyByUserId = _loggedinUserId;
			entity.ModifyDate = entity.CreateDate;
			entity.Dirty = false;
			
			_dbContext.ZipCodes.Add(entity);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				var record = new Audit();
				// This record goes to NeedToSaveAudits rather than Audits and keeps a reference to
				// the entity.
				record.NeedToSave = entity;
				record.TableId = entity.Id;
				record.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
				record.Action = "Added";
				record.CreateByUserId = _loggedinUserId;
				record.CreateDate = curDate;
				record.ModifyByUserId = _loggedinUserId;
				record.ModifyDate = curDate;
				record.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(record);
			}
		}

		public ZipCode ById(long Id)
		{
			// Returns null for an unknown id; otherwise the entity is marked clean and
			// snapshotted.
			var entity = _dbContext.ZipCodes.FirstOrDefault(t => t.Id == Id);
			if (entity != null)
				entity.Dirty = false;
			else
                return null;
			entity.UpdateDBCopy();
			return entity;
		}

		public ZipCode ByIdWithNoLock(long id)
		{
            // Runs ById inside a read-uncommitted scope so the read can see rows that other
            // transactions have not committed.
            TransactionScope scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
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
