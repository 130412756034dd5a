/*
 * Keeps Right entities in the shared context and writes an audit record for each add, modify and
 * delete when the context says the Right table needs auditing. None of these methods saves; they
 * only change what the context tracks. Init must run first, because the user id it stores is
 * stamped on entities and audits. GetAll and ById clear Dirty on what they return, and Modify
 * writes only entities whose Dirty flag is set again. ById also calls UpdateDBCopy, and Modify
 * uses DBSynch as the row to update when it is present.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using System.Transactions;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
    public class RightRepository : IRightRepository
    {
        IDBContext _dbContext;
        /// <summary>
        /// Stamped into create/modify user fields and audits; 0 until Init is called.
        /// </summary>
        private long _loggedinUserId;

        public RightRepository(IDBContext dbContext)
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

		/// <summary>
		/// Time comes from the context rather than the local clock.
		/// </summary>
		public DateTime GetCurrentDateTime()
		{
			return _dbContext.GetCurrentDateTime();
		}
		
        /// <summary>
        /// Clears Dirty on each loaded entity so later Modify calls skip unchanged rows.
        /// </summary>
        public List<Right> GetAll()
        {
            List<Right> rights = _dbContext.Rights.ToList();
            foreach (Right entity in rights)
            { entity.Dirty = false; }
            return rights;
        }

        /// <summary>
        /// When we are modifying a record, we want to be able to track if the passed entity has changed
        /// So we have to manually attach
        /// Modifies the right into persistence..
        /// </summary>
        /// <param name="entity">The entity to modify</param>
        public void Modify(Right entity)
        {
            DateTime now = _dbContext.GetCurrentDateTime();
            // Chooses the tracked row that receives the new values. Without DBSynch it is loaded
            // by id; with DBSynch and no local entity of that id, DBSynch is attached. Otherwise
            // the row is reloaded unless DontResetDBSynch is set, in which case DBSynch is kept.
            Right dbCopy = entity.DBSynch;
             if (dbCopy == null)
             {
                // First throws if no Right with this id exists.
                dbCopy = _dbContext.Rights.First(t => t.Id == entity.Id);
             }
             else if (_dbContext.Rights.Local.Any(e => e.Id == entity.Id) == false)
             {
                _dbContext.Rights.Attach(dbCopy);
             }
             else if (!entity.DontResetDBSynch)
             {
                dbCopy = _dbContext.Rights.First(t => t.Id == entity.Id);
             }

            // should set ModifyDate so we can do optimistic concurrency
            if (entity.Dirty == true)
            {
                // A non-dirty entity skips this whole block, so nothing is written or audited.
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Fills missing create fields from the modify stamp, so a row never keeps a
                // default create date or user 0.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                entity.Dirty = false;

                // Saving off to Audit table
                if (_dbContext.NeedToAuditTable(System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType()).Name) == true)
                {
                    // The audit timestamps use the time read at the top of the method, so they can
                    // differ slightly from ModifyDate read just above.
                    TaxDeed.Domain.Entities.Audit audit = new TaxDeed.Domain.Entities.Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = now;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = now;
                    audit.NewValue = FastSerialize.SerializeObject(entity, audit.TableName, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Right oldDbCopy = ReferenceEquals(dbCopy, entity) && entity.DBSynch != null ? entity.DBSynch : dbCopy;
                    // Serialized before SetValues below, so OldValue still holds the tracked row's
                    // values from before this change.
                    audit.OldValue = FastSerialize.SerializeObject(oldDbCopy, audit.TableName, TypeAccessor.Create(oldDbCopy.GetType()));
                    _dbContext.Audits.Add(audit);
                }
                // Copies the entity's scalar values onto the tracked row, which is what the
                // context will persist.
                _dbContext.Entry(dbCopy).CurrentValues.SetValues(entity);
            }
        }
		
        /// <summary>
        /// Deletes the specified right from persistence
        /// </summary>
        public void Delete(Right entity)
        {
            // Throws if the id does not exist; the tracked copy is removed, but the audit below
            // serializes the passed entity.
            Right dbCopy = _dbContext.Rights.First(t => t.Id == entity.Id);
            _dbContext.Rights.Remove(dbCopy);
            if (_dbContext.NeedToAuditTable(System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType()).Name) == true)
            {
                TaxDeed.Domain.Entities.Audit audit = new TaxDeed.Domain.Entities.Audit();
                audit.TableId = entity.Id;
                audit.TableName = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime now = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                audit.OldValue = FastSerialize.SerializeObject(entity, audit.TableName, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }  
        }

        /// <summary>
        /// Adds the specificed right to persistence
        /// </summary>
        /// <param name="entity"></param>
        public void Add(Right entity)
        {
            DateTime now = _dbContext.GetCurrentDateTime();
            // Create and modify stamps share one time, so a new row starts with ModifyDate equal
            // to CreateDate.
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.Rights.Add(entity);
            if (_dbContext.NeedToAuditTable(System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType()).Name) == true)
            {
                TaxDeed.Domain.Entities.Audit audit = new TaxDeed.Domain.Entities.Audit();
                // The audit keeps a reference to the entity in NeedToSave and goes to
                // NeedToSaveAudits instead of Audits.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                audit.NewValue = FastSerialize.SerializeObject(entity, audit.TableName, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
             }
        }
		
        /// <summary>
        /// Gets the right with the matching id
        /// </summary>
        /// <param name="Id">long id</param>
        /// <returns>Right</returns>
        public Right ById(long Id)
        {
            // Returns null when no row has this id.
            Right entity = _dbContext.Rights.FirstOrDefault(t => t.Id == Id);
            if (entity != null)
            {
                entity.Dirty = false;
            }
            else
			{
				return null;
			}
            entity.UpdateDBCopy();
            return entity;
		}
		
        /// <summary>
        /// Right with no Lock
        /// </summary>
        /// <param name="id">long id</param>
        /// <returns>Right</returns>
        public Right ByIdWithNoLock(long id)
        {
            // Reads under ReadUncommitted isolation.
            TransactionScope scope = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
				// On failure the scope is rolled back and the exception rethrown; the finally
				// block calls CommitTransaction on both the success and failure paths.
				_dbContext.RollBackTransaction(scope);
                throw;
            }
            finally
            { _dbContext.CommitTransaction(scope); }
        }
    }
}
