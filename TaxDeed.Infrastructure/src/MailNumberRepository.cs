/*
 * Stages create, update and delete changes for MailNumber rows on a shared database context, and
 * adds audit rows when the context marks the table as audited. Init supplies the user id that gets
 * stamped onto rows and audits; until Init is called it is 0. Modify writes an edit back only when
 * the entity's Dirty flag is true, and the read methods clear that flag. No method here saves;
 * every change stays queued on the context that UnitofWork exposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Transactions;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

namespace TaxDeed.Infrastructure.Repositories
{
	public class MailNumberRepository : IMailNumberRepository
	{
		IDBContext _dbContext;
		long _loggedinUserId;
		public MailNumberRepository(IDBContext dbContext)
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
		public List<MailNumber> GetAll()
		{
			List<MailNumber> objs = _dbContext.MailNumbers.ToList();
			foreach (MailNumber obj in objs)
				obj.Dirty = false;

			return objs;
		}

		public void Modify(MailNumber entity)
		{
			var now = _dbContext.GetCurrentDateTime();
			// Picks the tracked row that will receive the edit. With no DBSynch copy, the row is
			// loaded by Id. A DBSynch copy that is not in the context's Local set is attached and
			// used. If the row is already tracked, the copy is swapped for the tracked row unless
			// DontResetDBSynch is true.
			var item = entity.DBSynch;

			if (item == null)
			{
				// First throws if no row has this Id.
				item = _dbContext.MailNumbers.First(t => t.Id == entity.Id);
			}
			else if (_dbContext.MailNumbers.Local.Any(e => e.Id == entity.Id) == false)
			{
				_dbContext.MailNumbers.Attach(item);
			}
			else if (entity.DontResetDBSynch != true)
			{
				item = _dbContext.MailNumbers.First(t => t.Id == entity.Id);
			}
			if (entity.Dirty == true)
			{//edit item

				entity.ModifyByUserId = _loggedinUserId;
				entity.ModifyDate = _dbContext.GetCurrentDateTime();

				// Fills in create fields still at their defaults. With user 42 logged in,
				// CreateByUserId 0 becomes 42, and a CreateDate of DateTime.MinValue becomes the
				// ModifyDate just set.
				if (entity.CreateDate == DateTime.MinValue) entity.CreateDate = entity.ModifyDate.Value;
				if (entity.CreateByUserId == 0) entity.CreateByUserId = entity.ModifyByUserId.Value;

				entity.Dirty = false;

				if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
				{
					// When the tracked row is the entity itself, its pre-change values live in DBSynch.
					MailNumber oldItem = ReferenceEquals(item, entity) && entity.DBSynch != null ? entity.DBSynch : item;
					var auditTrail = new Audit
					{
						TableId = entity.Id,
						TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
						Action = "Modified",
						CreateByUserId = _loggedinUserId,
						CreateDate = now,
						ModifyByUserId = _loggedinUserId,
						ModifyDate = now,
						NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType())),
						OldValue = FastSerialize.SerializeObject(oldItem, ObjectContext.GetObjectType(oldItem.GetType()).Name, TypeAccessor.Create(oldItem.GetType()))
					};
					_dbContext.Audits.Add(auditTrail);
				}

				// Copies the entity's values onto the tracked row, so the context records the edit
				// against the instance it tracks.
				_dbContext.Entry(item).CurrentValues.SetValues(entity);
			}
		}
		public void Delete(MailNumber entity)
		{
			var item = _dbContext.MailNumbers.First(t => t.Id == entity.Id);

			_dbContext.MailNumbers.Remove(item);

			// The audit's OldValue is serialized from the entity passed in, not from the row just
			// loaded.
			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				var userId = _loggedinUserId;
				var now = _dbContext.GetCurrentDateTime();

				var auditTrail = new Audit
				{
					TableId = entity.Id,
					TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
					Action = "Deleted",
					CreateByUserId = userId,
					CreateDate = now,
					ModifyByUserId = userId,
					ModifyDate = now,
					OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()))
				};
				_dbContext.Audits.Add(auditTrail);
			}
		}

		public void Add(MailNumber entity)
		{
			var now = _dbContext.GetCurrentDateTime();

			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = now;
			entity.ModifyByUserId = _loggedinUserId;
			entity.ModifyDate = entity.CreateDate;
			entity.Dirty = false;

			_dbContext.MailNumbers.Add(entity);

			if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
			{
				// Unlike Modify and Delete, this audit goes into NeedToSaveAudits and keeps the
				// entity itself in NeedToSave. TableId is read from the entity before any save
				// happens.
				var auditTrail = new Audit
				{
					NeedToSave = entity,
					TableId = entity.Id,
					TableName = ObjectContext.GetObjectType(entity.GetType()).Name,
					Action = "Added",
					CreateByUserId = _loggedinUserId,
					CreateDate = now,
					ModifyByUserId = _loggedinUserId,
					ModifyDate = now,
					NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()))
				};
				_dbContext.NeedToSaveAudits.Add(auditTrail);
			}
		}

		public MailNumber ById(long Id)
		{
			var item = _dbContext.MailNumbers.FirstOrDefault(t => t.Id == Id);
			if (item != null)
				item.Dirty = false;
			else
				return null;
			item.UpdateDBCopy();
			return item;
		}

		public MailNumber ByIdWithNoLock(long id)
		{
			// Runs ById inside a ReadUncommitted transaction from the context. On an exception the
			// scope is rolled back and the exception is rethrown. The finally block calls
			// CommitTransaction on the scope whether or not an exception occurred.
			var scope = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
			try
			{
				return this.ById(id);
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
