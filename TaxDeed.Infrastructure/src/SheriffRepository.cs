/*
 * Handles Sheriff rows in the shared database context, recording an Audit row for each add, change
 * or delete when the context reports the table as audited. Init must be called first, since the
 * stored user id feeds every create, modify and audit stamp, and the dates come from the database
 * clock. Modify writes edits onto a tracked row taken from DBSynch or queried by Id. Unlike the
 * other repositories, Modify picks the old-value instance for the audit before its Dirty check.
 * The context holds all changes until the caller commits through UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System.Transactions;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Data.Entity.Core.Objects;

namespace TaxDeed.Infrastructure.Repositories
{
    public class SheriffRepository : ISheriffRepository
	{
        private IDBContext _dbContext;
		/// <summary>
		/// Starts at 0 and is set only by Init; every user stamp written by Add, Modify, Delete and
		/// their audits comes from here.
		/// </summary>
		private long _loggedinUserId;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dbContext"></param>
		public SheriffRepository(IDBContext dbContext)
		{
			_dbContext = dbContext;
		}
		
		/// <summary>
		/// Implementation Unit of work property (Only have getter). We can commit a transaction now. 
		///  ctx.SheriffRepo.UnitofWork.Commit();
		/// </summary>
		public IUnitofWork UnitofWork
		{
			get
			{
				// Exposes the context itself, so committing here saves what these methods left
				// pending in it.
				return this._dbContext;
			}
		}

		/// <summary>
		/// Need to initialize this first, so audit table will have the correct user id.
		/// </summary>
		/// <param name="loggedinUserId"></param>
		public void Init(long loggedinUserId)
		{
		   _loggedinUserId = loggedinUserId;
		}

		/// <summary>
		/// This function will return database datetime.
		/// </summary>
		/// <returns></returns>
		public DateTime GetCurrentDateTime()
		{
		   return _dbContext.GetCurrentDateTime();
		}

		/// <summary>
		/// Get all Sheriff
		/// </summary>
		/// <returns></returns>
		public List<Sheriff> GetAll()
		{
			// Clears Dirty on every loaded Sheriff without calling UpdateDBCopy, which only ById
			// does.
			var list = _dbContext.Sheriffs.ToList();
			foreach (Sheriff item in list)
			{
				item.Dirty = false;
			}
			return list;
		}

		/// <summary>
		/// Modify Sheriff object
		/// </summary>
		/// <param name="entity"></param>
		public void Modify(Sheriff entity)
		{
			// Stamps the audit row; entity.ModifyDate is read from the clock again below and may
			// not match.
			DateTime date = _dbContext.GetCurrentDateTime();

			// With no snapshot, the row is queried, and First throws for an unknown Id. An
			// untracked snapshot gets attached and is used as the target. When a row with that Id
			// is already tracked, the row is queried again, unless DontResetDBSynch leaves the
			// snapshot in place.
			Sheriff dbEntity = entity.DBSynch;
			if (dbEntity == null)
				dbEntity = _dbContext.Sheriffs.First(t => t.Id == entity.Id);
			else
			{
				bool isExist = _dbContext.Sheriffs.Local.Any(e => e.Id == entity.Id);

				if (!isExist)
					_dbContext.Sheriffs.Attach(dbEntity);
				else
				{
					if (!entity.DontResetDBSynch)
						dbEntity = _dbContext.Sheriffs.First(t => t.Id == entity.Id);
				}
			}

			// When the tracked row is the edited instance itself, the snapshot holds the old values.
			Sheriff oldEntity = (dbEntity == entity && entity.DBSynch != null) ? entity.DBSynch : dbEntity;

			// oldEntity is chosen even for a clean entity but is read only inside the audit
			// branch; a clean entity gets no stamps, audit or SetValues.
			if (entity.Dirty)
			{
				entity.ModifyByUserId = _loggedinUserId;
				entity.ModifyDate = _dbContext.GetCurrentDateTime();

				// Create fields still at their defaults take the modify values: CreateDate of
				// DateTime.MinValue becomes ModifyDate, and CreateByUserId 0 becomes the current
				// user, e.g. 15.
				if (entity.CreateDate == DateTime.MinValue)
					entity.CreateDate = entity.ModifyDate.Value;
				if (entity.CreateByUserId == 0)
					entity.CreateByUserId = entity.ModifyByUserId.Value;

				entity.Dirty = false;

				// GetObjectType resolves an Entity Framework proxy to its entity type, so the
				// audit check and TableName see the entity name.
				if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
				{
					Audit audit = new Audit();

					audit.TableId = entity.Id;
					audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
					audit.Action = "Modified";

					audit.CreateByUserId = _loggedinUserId;
					audit.CreateDate = date;
					audit.ModifyByUserId = _loggedinUserId;
					audit.ModifyDate = date;

					audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
					// Serialized before SetValues, while oldEntity still holds the old values.
					audit.OldValue = FastSerialize.SerializeObject(oldEntity, ObjectContext.GetObjectType(oldEntity.GetType()).Name, TypeAccessor.Create(oldEntity.GetType()));

					_dbContext.Audits.Add(audit);
				}

				// Runs after both audit values are serialized, moving the edited values onto the
				// tracked row.
				_dbContext.Entry(dbEntity).CurrentValues.SetValues(entity);
			}
		}

        /// <summary>
        /// Delete Sheriff object
        /// </summary>
        /// <param name="entity"></param>
        public void Delete(Sheriff entity)
        {
            // First throws if the Id is unknown; Remove only marks the row for deletion at the
            // next save.
            Sheriff Sheriff = _dbContext.Sheriffs.First(t => t.Id == entity.Id);
            _dbContext.Sheriffs.Remove(Sheriff);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				Audit audit = new Audit();

				audit.TableId = entity.Id;
				audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
				audit.Action = "Deleted";

				DateTime date = _dbContext.GetCurrentDateTime();
				audit.CreateByUserId = _loggedinUserId;
				audit.CreateDate = date;
				audit.ModifyByUserId = _loggedinUserId;
				audit.ModifyDate = date;

				// Records the state of the instance passed in, which may differ from the row
				// loaded above.
				audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

				_dbContext.Audits.Add(audit);
			}
        }

        /// <summary>
        /// Add Sheriff
        /// </summary>
        /// <param name="entity"></param>
        public void Add(Sheriff entity)
        {
            DateTime date = _dbContext.GetCurrentDateTime();

			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = date;
			entity.ModifyByUserId = _loggedinUserId;
			entity.ModifyDate = entity.CreateDate;
			// Dirty starts cleared, and the single clock reading is shared by the row's stamps and
			// its audit.
			entity.Dirty = false;

			_dbContext.Sheriffs.Add(entity);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				Audit audit = new Audit();

				// The audit goes to NeedToSaveAudits with the entity linked through NeedToSave,
				// not to Audits, and TableId is copied before any save.
				audit.NeedToSave = entity;
				audit.TableId = entity.Id;
				audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
				audit.Action = "Added";

				audit.CreateByUserId = _loggedinUserId;
				audit.CreateDate = date;
				audit.ModifyByUserId = _loggedinUserId;
				audit.ModifyDate = date;

				audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

				_dbContext.NeedToSaveAudits.Add(audit);
			}
        }

        /// <summary>
        /// Get Sheriff By id
        /// </summary>
		/// <param name="id"></param>
        /// <returns></returns>
        public Sheriff ById(long Id)
        {
            // A missing id returns null at once; only a found Sheriff gets Dirty cleared and
            // UpdateDBCopy.
            Sheriff Sheriff = _dbContext.Sheriffs.FirstOrDefault(t => t.Id == Id);

            if (Sheriff != null)
                Sheriff.Dirty = false;
            else
                return null;

            Sheriff.UpdateDBCopy();

            return Sheriff;
        }


        /// <summary>
        /// Get Sheriff By id (No Lock)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Sheriff ByIdWithNoLock(long id)
        {
            // Opens a transaction at ReadUncommitted around ById, so the lookup can return rows
            // that are not yet committed.
            var t = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception ex)
            {
                _dbContext.RollBackTransaction(t);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(t);
            }
        }

    }
}
