/*
 * Keeps SequenceNumber rows in the shared database context and, when the context reports the table
 * as audited, queues an Audit row for each add, change or delete. Init must run before writes,
 * because every user stamp comes from the stored user id; every time stamp comes from the database
 * clock through the context. ById prepares a row with UpdateDBCopy, and Modify later prefers that
 * row's DBSynch as the target, falling back to a fresh query. Nothing is saved here: rows and
 * audits wait in the context until the caller commits through UnitofWork.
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
    public class SequenceNumberRepository : ISequenceNumberRepository
	{
        private IDBContext _dbContext;
		/// <summary>
		/// Stays 0 until Init sets it, and Add, Modify, Delete and their audit rows all read it, so
		/// a repository used without Init stamps user id 0.
		/// </summary>
		private long _loggedinUserId;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dbContext"></param>
		public SequenceNumberRepository(IDBContext dbContext)
		{
			_dbContext = dbContext;
		}
		
		/// <summary>
		/// Implementation Unit of work property (Only have getter). We can commit a transaction now. 
		///  ctx.SequenceNumberRepo.UnitofWork.Commit();
		/// </summary>
		public IUnitofWork UnitofWork
		{
			get
			{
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
		/// Get all SequenceNumber
		/// </summary>
		/// <returns></returns>
		public List<SequenceNumber> GetAll()
		{
			var list = _dbContext.SequenceNumbers.ToList();
			foreach (SequenceNumber item in list)
			{
				item.Dirty = false;
			}
			return list;
		}

		/// <summary>
		/// Modify SequenceNumber object
		/// </summary>
		/// <param name="entity"></param>
		public void Modify(SequenceNumber entity)
		{
			// This clock reading stamps the audit row only; the entity's ModifyDate below comes
			// from a second call, so the two values can differ.
			DateTime date = _dbContext.GetCurrentDateTime();

			// Picks the instance that receives the new values. With no DBSynch the row is queried,
			// and First throws if no row has this Id. With DBSynch and no tracked row of that Id,
			// the snapshot is attached and becomes the target. With a tracked row, the row is
			// queried again unless DontResetDBSynch keeps the snapshot.
			SequenceNumber dbEntity = entity.DBSynch;
			if (dbEntity == null)
				dbEntity = _dbContext.SequenceNumbers.First(t => t.Id == entity.Id);
			else
			{
				bool isExist = _dbContext.SequenceNumbers.Local.Any(e => e.Id == entity.Id);

				if (!isExist)
					_dbContext.SequenceNumbers.Attach(dbEntity);
				else
				{
					if (!entity.DontResetDBSynch)
						dbEntity = _dbContext.SequenceNumbers.First(t => t.Id == entity.Id);
				}
			}

			// A clean entity skips stamping, auditing and SetValues, so only the attach above can
			// have touched the context.
			if (entity.Dirty)
			{
				entity.ModifyByUserId = _loggedinUserId;
				entity.ModifyDate = _dbContext.GetCurrentDateTime();

				// Backfills create fields left at their defaults: with user 42, a CreateDate of
				// DateTime.MinValue and a CreateByUserId of 0 become the new ModifyDate and 42.
				if (entity.CreateDate == DateTime.MinValue)
					entity.CreateDate = entity.ModifyDate.Value;
				if (entity.CreateByUserId == 0)
					entity.CreateByUserId = entity.ModifyByUserId.Value;

				entity.Dirty = false;

				// GetObjectType maps an Entity Framework proxy type to its entity type, so the
				// audit check and TableName use the entity name, not the proxy's.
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
					// When the tracked row is the entity itself, its pre-change values live in DBSynch.
					SequenceNumber oldDbEntity = ReferenceEquals(dbEntity, entity) && entity.DBSynch != null ? entity.DBSynch : dbEntity;
					audit.OldValue = FastSerialize.SerializeObject(oldDbEntity, ObjectContext.GetObjectType(oldDbEntity.GetType()).Name, TypeAccessor.Create(oldDbEntity.GetType()));

					_dbContext.Audits.Add(audit);
				}

				_dbContext.Entry(dbEntity).CurrentValues.SetValues(entity);
			}
		}

        /// <summary>
        /// Delete SequenceNumber object
        /// </summary>
        /// <param name="entity"></param>
        public void Delete(SequenceNumber entity)
        {
            // Loads the row by Id, and First throws if there is none; Remove only marks the row,
            // which leaves the table when the context is saved.
            SequenceNumber SequenceNumber = _dbContext.SequenceNumbers.First(t => t.Id == entity.Id);
            _dbContext.SequenceNumbers.Remove(SequenceNumber);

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

				audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

				_dbContext.Audits.Add(audit);
			}
        }

        /// <summary>
        /// Add SequenceNumber
        /// </summary>
        /// <param name="entity"></param>
        public void Add(SequenceNumber entity)
        {
            DateTime date = _dbContext.GetCurrentDateTime();

			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = date;
			entity.ModifyByUserId = _loggedinUserId;
			entity.ModifyDate = entity.CreateDate;
			entity.Dirty = false;

			_dbContext.SequenceNumbers.Add(entity);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				Audit audit = new Audit();

				// Added audits go to NeedToSaveAudits and stay linked to the entity through
				// NeedToSave, while Modify and Delete add straight to Audits; TableId is read
				// before anything is saved here.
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
        /// Get SequenceNumber By id
        /// </summary>
		/// <param name="id"></param>
        /// <returns></returns>
        public SequenceNumber ById(long Id)
        {
            // An unknown id makes FirstOrDefault return null, which is passed straight back; only
            // a found row has Dirty cleared and gets UpdateDBCopy.
            SequenceNumber SequenceNumber = _dbContext.SequenceNumbers.FirstOrDefault(t => t.Id == Id);

            if (SequenceNumber != null)
                SequenceNumber.Dirty = false;
            else
                return null;

            SequenceNumber.UpdateDBCopy();

            return SequenceNumber;
        }


        /// <summary>
        /// Get SequenceNumber By id (No Lock)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SequenceNumber ByIdWithNoLock(long id)
        {
            // Runs ById inside a transaction begun at ReadUncommitted, so the lookup can see rows
            // that other transactions have not committed yet.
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
