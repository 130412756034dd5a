/*
 * Stages WorkStation changes in the shared IDBContext. Add, Modify and Delete stamp the user from
 * Init and the context's clock. When NeedToAuditTable approves the type name, they also queue an
 * Audit holding serialized values. None of the methods saves; the changes remain in the context,
 * which is also exposed as UnitofWork. Reads clear Dirty, and ById calls UpdateDBCopy. Modify
 * reads entity.DBSynch as its copy of the stored row and acts only on entities marked Dirty.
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
    public class WorkStationRepository : IWorkStationRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init is called, and that value is what gets stamped on entities and
        /// audits.
        /// </summary>
        private long _loggedinUserId;
        
        public WorkStationRepository(IDBContext dbContext)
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
		/// Clearing Dirty keeps freshly loaded items from being treated as edits by Modify.
		/// </summary>
		public List<WorkStation> GetAll()
		{
			List<WorkStation> entityList = _dbContext.WorkStations.ToList();

			foreach (WorkStation entity in entityList)
			{
				entity.Dirty = false;
			}

			return entityList;
		}

		public void Modify(WorkStation entity)
		{
            DateTime curDate = _dbContext.GetCurrentDateTime();

            // Without DBSynch, the row is loaded. If no entity with this id is tracked locally,
            // the DBSynch snapshot is attached so SetValues has a tracked target. If one is
            // tracked and DontResetDBSynch is false, the tracked row is fetched instead. Otherwise
            // the snapshot is used as it is.
            WorkStation dbCopy = entity.DBSynch;
			if (dbCopy == null)
				dbCopy = _dbContext.WorkStations.First(t => t.Id == entity.Id);
			else if (_dbContext.WorkStations.Local.Any(e => e.Id == entity.Id) == false)
				_dbContext.WorkStations.Attach(dbCopy);
			else if (!entity.DontResetDBSynch)
				dbCopy = _dbContext.WorkStations.First(t => t.Id == entity.Id);

			// A clean entity is left alone, even if its fields differ from the database.
			if (entity.Dirty)
			{
				entity.ModifyByUserId = _loggedinUserId;
				entity.ModifyDate = _dbContext.GetCurrentDateTime();
				// Fills in creation stamps that were never set, using the modify values just
				// assigned.
				if (entity.CreateDate == DateTime.MinValue)
					entity.CreateDate = entity.ModifyDate.Value;
				if (entity.CreateByUserId == 0)
					entity.CreateByUserId = entity.ModifyByUserId.Value;
				entity.Dirty = false;

				// GetObjectType maps a proxy type back to the entity type, so the audit check and
				// TableName use the entity's name.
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
					WorkStation oldDbCopy = ReferenceEquals(dbCopy, entity) && entity.DBSynch != null ? entity.DBSynch : dbCopy;
					record.OldValue = FastSerialize.SerializeObject(oldDbCopy, ObjectContext.GetObjectType(oldDbCopy.GetType()).Name, TypeAccessor.Create(oldDbCopy.GetType()));
                    _dbContext.Audits.Add(record);
				}
				
				// Copies the entity's scalar values onto the tracked copy, which is what the
				// context later persists.
				_dbContext.Entry(dbCopy).CurrentValues.SetValues(entity);
			}
		}

		public void Delete(WorkStation entity)
		{
			// First throws if no row with this id exists, before anything is removed or audited.
			var itemToRemove = _dbContext.WorkStations.First(t=>t.Id == entity.Id); //returns a single item.

			_dbContext.WorkStations.Remove(itemToRemove);

			// OldValue serializes the caller's entity, not the row loaded above.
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
		/// Any create or modify stamps already on the entity are overwritten.
		/// </summary>
		public void Add(WorkStation entity)
		{
			var curDate = _dbContext.GetCurrentDateTime();
			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = curDate;
			entity.ModifyByUserId = _loggedinUserId;
			entity.ModifyDate = entity.CreateDate;
			entity.Dirty = false;
			
			_dbContext.WorkStations.Add(entity);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				var record = new Audit();
				// Unlike Modify and Delete, this audit goes to NeedToSaveAudits, with the entity
				// kept in NeedToSave.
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

		public WorkStation ById(long Id)
		{
			// A missing id returns null without calling UpdateDBCopy.
			var entity = _dbContext.WorkStations.FirstOrDefault(t => t.Id == Id);
			if (entity != null)
				entity.Dirty = false;
			else
                return null;
			entity.UpdateDBCopy();
			return entity;
		}

		public WorkStation ByIdWithNoLock(long id)
		{
            // The scope wraps ById at read-uncommitted isolation, so the lookup can read rows that
            // other transactions have not yet committed.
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
