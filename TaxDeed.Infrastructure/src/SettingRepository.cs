/*
 * Manages Setting rows through the shared database context and pairs each insert, update or
 * removal with an Audit row when the context marks the table as audited. Init supplies the user id
 * used for every create, modify and audit stamp, and the database clock supplies every date.
 * Modify applies edits onto a tracked row, which is taken from the entity's DBSynch snapshot when
 * ById has prepared one, or queried otherwise. All changes stay pending in the context until a
 * commit through UnitofWork.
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
    public class SettingRepository : ISettingRepository
	{
        private IDBContext _dbContext;
		/// <summary>
		/// Read by Add, Modify and Delete for stamps and audit rows; it defaults to 0 when Init has
		/// not been called.
		/// </summary>
		private long _loggedinUserId;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dbContext"></param>
		public SettingRepository(IDBContext dbContext)
		{
			_dbContext = dbContext;
		}
		
		/// <summary>
		/// Implementation Unit of work property (Only have getter). We can commit a transaction now. 
		///  ctx.SettingRepo.UnitofWork.Commit();
		/// </summary>
		public IUnitofWork UnitofWork
		{
			get
			{
				// Hands back the same context that holds the pending rows and audits, so a commit
				// through it covers what these methods queued.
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
		/// Get all Setting
		/// </summary>
		/// <returns></returns>
		public List<Setting> GetAll()
		{
			// Loads every Setting and clears Dirty on each one; unlike ById, it does not call
			// UpdateDBCopy.
			var list = _dbContext.Settings.ToList();
			foreach (Setting item in list)
			{
				item.Dirty = false;
			}
			return list;
		}

		/// <summary>
		/// Modify Setting object
		/// </summary>
		/// <param name="entity"></param>
		public void Modify(Setting entity)
		{
			// Used for the audit stamps; the entity's own ModifyDate comes from a separate clock
			// call further down.
			DateTime date = _dbContext.GetCurrentDateTime();

			// Target choice: without a snapshot, the row is queried, and First throws if the Id is
			// missing. With a snapshot that the context does not yet track by this Id, the
			// snapshot is attached. With a tracked row of that Id, the row is queried again,
			// unless DontResetDBSynch keeps the snapshot.
			Setting dbEntity = entity.DBSynch;
			if (dbEntity == null)
				dbEntity = _dbContext.Settings.First(t => t.Id == entity.Id);
			else
			{
				bool isExist = _dbContext.Settings.Local.Any(e => e.Id == entity.Id);

				if (!isExist)
					_dbContext.Settings.Attach(dbEntity);
				else
				{
					if (!entity.DontResetDBSynch)
						dbEntity = _dbContext.Settings.First(t => t.Id == entity.Id);
				}
			}

			// When Dirty is false, Modify changes no stamps, writes no audit and copies no values.
			if (entity.Dirty)
			{
				entity.ModifyByUserId = _loggedinUserId;
				entity.ModifyDate = _dbContext.GetCurrentDateTime();

				// Fills create fields still at their defaults, e.g. CreateDate of
				// DateTime.MinValue and CreateByUserId 0 under user 7 become this ModifyDate and
				// 7.
				if (entity.CreateDate == DateTime.MinValue)
					entity.CreateDate = entity.ModifyDate.Value;
				if (entity.CreateByUserId == 0)
					entity.CreateByUserId = entity.ModifyByUserId.Value;

				entity.Dirty = false;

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
					// Serialized before SetValues, while dbEntity still holds the old values.
					// When the tracked row is the entity itself, its pre-change values live in DBSynch.
					Setting oldDbEntity = ReferenceEquals(dbEntity, entity) && entity.DBSynch != null ? entity.DBSynch : dbEntity;
					audit.OldValue = FastSerialize.SerializeObject(oldDbEntity, ObjectContext.GetObjectType(oldDbEntity.GetType()).Name, TypeAccessor.Create(oldDbEntity.GetType()));

					_dbContext.Audits.Add(audit);
				}

				// Copies all current values of the edited entity onto the chosen tracked row.
				_dbContext.Entry(dbEntity).CurrentValues.SetValues(entity);
			}
		}

        /// <summary>
        /// Delete Setting object
        /// </summary>
        /// <param name="entity"></param>
        public void Delete(Setting entity)
        {
            // First throws when no row has this Id; the removal is only marked and takes effect
            // when the context is saved.
            Setting Setting = _dbContext.Settings.First(t => t.Id == entity.Id);
            _dbContext.Settings.Remove(Setting);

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

				// The deleted state recorded is taken from the passed-in entity, not from the row
				// loaded above.
				audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

				_dbContext.Audits.Add(audit);
			}
        }

        /// <summary>
        /// Add Setting
        /// </summary>
        /// <param name="entity"></param>
        public void Add(Setting entity)
        {
            DateTime date = _dbContext.GetCurrentDateTime();

			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = date;
			entity.ModifyByUserId = _loggedinUserId;
			entity.ModifyDate = entity.CreateDate;
			// One clock reading stamps both the new row and its audit, and Dirty starts cleared
			// for the fresh row.
			entity.Dirty = false;

			_dbContext.Settings.Add(entity);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				Audit audit = new Audit();

				// The audit is kept in NeedToSaveAudits with its entity attached through
				// NeedToSave, while other actions use Audits; TableId here holds whatever Id the
				// entity carries before any save.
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
        /// Get Setting By id
        /// </summary>
		/// <param name="id"></param>
        /// <returns></returns>
        public Setting ById(long Id)
        {
            // Returns null for an unknown id without touching anything; a found row has Dirty
            // cleared and gets UpdateDBCopy before being returned.
            Setting Setting = _dbContext.Settings.FirstOrDefault(t => t.Id == Id);

            if (Setting != null)
                Setting.Dirty = false;
            else
                return null;

            Setting.UpdateDBCopy();

            return Setting;
        }


        /// <summary>
        /// Get Setting By id (No Lock)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Setting ByIdWithNoLock(long id)
        {
            // Wraps ById in a transaction opened at ReadUncommitted, so the lookup may read
            // uncommitted rows.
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
