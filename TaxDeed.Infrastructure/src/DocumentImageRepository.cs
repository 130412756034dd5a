/*
 * Keeps DocumentImage rows in an Entity Framework context. It stamps the creating and modifying
 * user and time, and records Added, Modified or Deleted audit rows with serialized snapshots
 * whenever NeedToAuditTable accepts the resolved type name. The user id comes from Init, so writes
 * before Init carry 0. Modify picks a tracked instance, either the caller's DBSynch snapshot or a
 * row fetched by id, and copies the caller's values onto it. Nothing here calls save: changes stay
 * pending in the context that UnitofWork returns, which is the same _dbContext.
 */
using TaxDeed.Domain.Entities;
using System.Collections.Generic;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System.Linq;
using System.Transactions;
using System;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Data.Entity.Core.Objects;
namespace TaxDeed.Infrastructure.Repositories
{
    public class DocumentImageRepository: IDocumentImageRepository
    {
        private IDBContext _dbContext;
        public DocumentImageRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

		private long _loggedinUserId;
		public void Init(long loggedinUserId)
		{
			_loggedinUserId = loggedinUserId;
		}
        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }

		public DateTime GetCurrentDateTime()
		{
			return this._dbContext.GetCurrentDateTime();
		}

		/// <summary>
		/// Every loaded item has Dirty cleared, so a later Modify ignores it until it is changed
		/// again. Unlike ById, UpdateDBCopy is not called here.
		/// </summary>
		public List<DocumentImage> GetAll()
        {
            var items = _dbContext.DocumentImages.ToList();
            foreach (var item in items)
            {
               	item.Dirty = false;
                
            }
            return items;
        }


		public void Modify(DocumentImage entity)
		{
            var now = this._dbContext.GetCurrentDateTime();
            
            // Decides which instance becomes `original`, the tracked object that receives the
            // caller's values. There are three cases: no snapshot, a snapshot whose id is not
            // cached locally, and a snapshot whose id is already tracked.
            DocumentImage original = entity.DBSynch;
            if (entity.DBSynch == null)
            {
                // Without a snapshot, the row is read by id. First throws if no row has that id.
                original = _dbContext.DocumentImages.First(t => t.Id == entity.Id);
            }
            else
            {
                // Checks the Local cache first because attaching a second instance with a key that
                // is already tracked would make Entity Framework throw.
                if (!_dbContext.DocumentImages.Local.Any(e => e.Id == entity.Id))
                {
                    original = entity.DBSynch;
                    _dbContext.DocumentImages.Attach(original);
                }
                else
                {
                    // When the id is already tracked, the tracked row is read by id. If
                    // DontResetDBSynch is set, original stays the caller's DBSynch snapshot
                    // instead.
                    if (!entity.DontResetDBSynch)
                    {
                        original = _dbContext.DocumentImages.First(t => t.Id == entity.Id);
                    }
                }

            }

            // Clean entities are skipped entirely: no stamps, no audit, and no values copied.
            if (entity.Dirty)
			{
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
				// Backfills the create stamps when they were never set. For example, a CreateDate
				// of DateTime.MinValue becomes the ModifyDate just assigned, and a CreateByUserId
				// of 0 becomes the current user.
				if (entity.CreateDate == DateTime.MinValue)
				{
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                entity.Dirty = false;

                    // GetObjectType maps an Entity Framework proxy type back to the entity type,
                    // so the audit check and TableName use the entity name rather than the proxy's
                    // name.
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                    {
                        var audit = new Audit();
                        audit.TableId = entity.Id;
                        audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                        audit.Action = "Modified";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = now;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = now;
                        audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                        // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                        DocumentImage oldOriginal = ReferenceEquals(original, entity) && entity.DBSynch != null ? entity.DBSynch : original;
                        audit.OldValue = FastSerialize.SerializeObject(oldOriginal, ObjectContext.GetObjectType(oldOriginal.GetType()).Name, TypeAccessor.Create(oldOriginal.GetType()));
                        _dbContext.Audits.Add(audit);
                    }

                // Runs after the audit so OldValue is serialized from `original` before its values
                // are overwritten. Entity Framework then marks the changed properties as modified.
                _dbContext.Entry(original).CurrentValues.SetValues(entity);
			}
		}

        

		public void Delete(DocumentImage entity)
		{
            // Remove needs a tracked instance, so the row is read by id first. First throws if
            // that id does not exist.
            var DBEntity = _dbContext.DocumentImages.First(t => t.Id == entity.Id);
			_dbContext.DocumentImages.Remove(DBEntity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var deleteDate = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = deleteDate;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = deleteDate;
                // OldValue is serialized from the caller's entity, not from the row just loaded,
                // and no NewValue is set.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }

        }

		public void Add(DocumentImage entity)
		{
            var now = _dbContext.GetCurrentDateTime();

            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = now;
       
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.DocumentImages.Add(entity);


            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                var audit = new Audit();
                // Unlike Modify and Delete, this audit holds a reference to the entity and is
                // queued in NeedToSaveAudits rather than Audits. TableId is copied from entity.Id
                // at this point, before anything is saved.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = now;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = now;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }

        }
        /// <summary>
        /// Returns null as-is when no row matches. Otherwise it clears Dirty and calls UpdateDBCopy
        /// before returning the entity.
        /// </summary>
        public DocumentImage ById(long Id)
        {
            var model = _dbContext.DocumentImages.FirstOrDefault(t => t.Id == Id);
            if (model != null)
            {
                model.Dirty = false;
            }
            else
            {
                return model;
            }
            model.UpdateDBCopy();
            return model;
        }
        public DocumentImage ByIdWithNoLock(long id)
        {

            // Runs ById under ReadUncommitted isolation. On an exception it rolls the transaction
            // back and rethrows, and the finally block calls CommitTransaction after either path.
            var transaction = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {

                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(transaction);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(transaction);
            }


        }
    }
}
