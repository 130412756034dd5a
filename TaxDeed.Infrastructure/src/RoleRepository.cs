/*
 * Loads, updates, adds and deletes Role rows together with their RoleRights and RoleUsers child
 * collections through the shared database context, and writes an Audit record for each change to a
 * table that the context says needs auditing. Reads clear every Dirty flag, so only objects a
 * caller flags later are stamped and audited by Modify. Modify picks a tracked copy of the role,
 * copies the role's scalar values onto it, then matches the children by Id: matched dirty children
 * are updated, stored children missing from the entity are removed, and children with unknown Ids
 * are added. Init must run before any write, or every stamp and audit carries user id 0, the
 * default of the field. Nothing is saved here; the caller commits through UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Infrastructure.Repositories
{
    /// <summary>
    /// Holds no cache of its own: every read and change goes to the injected context, which also
    /// collects the Audit rows until the caller saves.
    /// </summary>
    public class RoleRepository : IRoleRepository
    {
        /// <summary>
        /// The same object is handed out as UnitofWork, so the entities tracked here and the audits
        /// queued here are saved by one commit.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init is called, and is copied into every CreateByUserId and ModifyByUserId
        /// set by this class.
        /// </summary>
        private long _loggedinUserId;

        public RoleRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
        }

        /// <summary>
        /// Call once per request or user before Add, Modify or Delete; reads do not use the id.
        /// </summary>
        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Every date stamp and audit date in this class comes from the context's clock, not from
        /// the local machine.
        /// </summary>
        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Both child collections are loaded eagerly, so the loops below touch no lazy loads.
        /// Unlike ById, this method does not call UpdateDBCopy on the roles it returns.
        /// </summary>
        public List<Role> GetAll()
        {
            List<Role> Rolees = _dbContext.Roles.Include("RoleRights").Include("RoleUsers").ToList();
            foreach (var item in Rolees)
            {
                // Freshly loaded rows count as unchanged; Modify stamps and audits a role or child
                // only if something sets Dirty again.
                item.Dirty = false;
                foreach (var i in item.RoleRights)
                {
                    i.Dirty = false;
                }
                foreach (var i in item.RoleUsers)
                {
                    i.Dirty = false;
                }
            }
            return Rolees;
        }

        /// <summary>
        /// Changes are only staged in the context, for example an entity with rights Ids {5, 0}
        /// against stored rights {5, 7} updates 5 if dirty, removes 7 and adds the one with Id 0.
        /// </summary>
        public void Modify(Role entity)
        {
            // One timestamp is shared by all child stamps and every audit row written by this
            // call; the role's own ModifyDate reads the clock again below.
            DateTime CurrentDateTime = _dbContext.GetCurrentDateTime();

            // RoleInDB becomes the tracked instance that receives the changes; the three branches
            // choose it by whether a snapshot exists and whether the context already tracks a role
            // with this Id.
            Role RoleInDB = entity.DBSynch;
            if (RoleInDB == null)
            {
                // With no snapshot the row is loaded with its children; First throws
                // InvalidOperationException when no role has this Id.
                RoleInDB = _dbContext.Roles.Include("RoleRights").Include("RoleUsers").First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.Roles.Local.Any(e => e.Id == entity.Id))
            {
                // Attach is reached only when no role with this key is tracked, so attaching the
                // snapshot cannot collide with another tracked instance.
                _dbContext.Roles.Attach(RoleInDB);
            }
            else if (!entity.DontResetDBSynch)
            {
                // The role is already tracked, so this query returns the tracked instance, which
                // can be the entity itself; the ReferenceEquals check below handles that case.
                // With DontResetDBSynch set, the snapshot is kept instead.
                RoleInDB = _dbContext.Roles.Include("RoleRights").Include("RoleUsers").First(t => t.Id == entity.Id);
            }

            // Only the role's scalar values depend on Dirty; the child loops below run in every
            // case.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // DateTime.MinValue and a zero user id mean the creation stamps were never set, so
                // they take the modification stamps.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }
                entity.Dirty = false;
                // Auditing is decided per table, by the name returned for the entity type.
                if (_dbContext.NeedToAuditTable(entity.GetType().GetObjectType().Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = entity.GetType().GetObjectType().Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    // NewValue is serialized after the stamps are set and Dirty is cleared, so it
                    // records the values being saved.
                    audit.NewValue = FastSerialize.SerializeObject(entity, entity.GetType().GetObjectType().Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Role oldRoleInDB = ReferenceEquals(RoleInDB, entity) && entity.DBSynch != null ? entity.DBSynch : RoleInDB;
                    audit.OldValue = FastSerialize.SerializeObject(oldRoleInDB, oldRoleInDB.GetType().GetObjectType().Name, TypeAccessor.Create(oldRoleInDB.GetType()));
                    _dbContext.Audits.Add(audit);
                }
                // SetValues copies scalar properties only; the collections are not copied, which
                // is why the children are reconciled one by one below.
                _dbContext.Entry(RoleInDB).CurrentValues.SetValues(entity);
            }

            // The stored children are copied to a list because the loop removes from and the next
            // loop adds to the tracked collection; the list also tells stored children from new
            // ones at the next loop.
            var LstRemove = RoleInDB.RoleRights.ToList();
            foreach (var RoleRightInDB in LstRemove)
            {
                // Children are matched by Id; SingleOrDefault throws if the entity holds two
                // children with the same stored Id.
                var RoleRight = entity.RoleRights.SingleOrDefault(i => i.Id == RoleRightInDB.Id);
                if (RoleRight != null)
                {
                    if (RoleRight.Dirty)
                    {
                        RoleRight.ModifyByUserId = _loggedinUserId;
                        RoleRight.ModifyDate = CurrentDateTime;
                        if (RoleRight.CreateDate == DateTime.MinValue)
                        {
                            RoleRight.CreateDate = RoleRight.ModifyDate.Value;
                        }
                        if (RoleRight.CreateByUserId == 0)
                        {
                            RoleRight.CreateByUserId = RoleRight.ModifyByUserId.Value;
                        }
                        RoleRight.Dirty = false;
                        if (_dbContext.NeedToAuditTable(RoleRight.GetType().GetObjectType().Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = RoleRight.Id;
                            audit.TableName = RoleRight.GetType().GetObjectType().Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = CurrentDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = CurrentDateTime;
                            audit.NewValue = FastSerialize.SerializeObject(RoleRight, RoleRight.GetType().GetObjectType().Name, TypeAccessor.Create(RoleRight.GetType()));
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            RoleRight oldRoleRightInDB = ReferenceEquals(RoleRightInDB, RoleRight) && _dbContext.Entry(RoleRightInDB).State != EntityState.Added ? (RoleRight)_dbContext.Entry(RoleRightInDB).OriginalValues.ToObject() : RoleRightInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldRoleRightInDB, oldRoleRightInDB.GetType().GetObjectType().Name, TypeAccessor.Create(oldRoleRightInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // The stored child takes the edited values; a matched child that is not
                        // dirty is left as stored and not audited.
                        _dbContext.Entry(RoleRightInDB).CurrentValues.SetValues(RoleRight);
                    }
                }
                else
                {
                    // A stored child absent from the entity is deleted; its audit has only
                    // OldValue, taken from the stored copy.
                    _dbContext.RoleRights.Remove(RoleRightInDB);
                    if (_dbContext.NeedToAuditTable(RoleRightInDB.GetType().GetObjectType().Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = RoleRightInDB.Id;
                        audit.TableName = RoleRightInDB.GetType().GetObjectType().Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = CurrentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = CurrentDateTime;
                        audit.OldValue = FastSerialize.SerializeObject(RoleRightInDB, RoleRightInDB.GetType().GetObjectType().Name, TypeAccessor.Create(RoleRightInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }
            }
            // Any child whose Id is not among the stored children is treated as new, and its
            // creation stamps are overwritten rather than filled only when empty.
            foreach (var RoleRight in entity.RoleRights)
            {
                if (!LstRemove.Any(i => i.Id == RoleRight.Id))
                {
                    RoleRight.ModifyByUserId = _loggedinUserId;
                    RoleRight.ModifyDate = CurrentDateTime;
                    RoleRight.CreateDate = RoleRight.ModifyDate.Value;
                    RoleRight.CreateByUserId = RoleRight.ModifyByUserId.Value;
                    RoleRight.Dirty = false;
                    if (_dbContext.NeedToAuditTable(RoleRight.GetType().GetObjectType().Name))
                    {
                        Audit audit = new Audit();
                        // New rows go to NeedToSaveAudits with the child itself attached through
                        // NeedToSave, since TableId here is the Id the child has before saving.
                        audit.NeedToSave = RoleRight;
                        audit.TableId = RoleRight.Id;
                        audit.TableName = RoleRight.GetType().GetObjectType().Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = CurrentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = CurrentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(RoleRight, RoleRight.GetType().GetObjectType().Name, TypeAccessor.Create(RoleRight.GetType()));
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                    // Adding to the tracked role's collection is what brings the new child into
                    // the context.
                    RoleInDB.RoleRights.Add(RoleRight);
                }
            }

            // The same three-way reconciliation as for rights: update matched dirty users, delete
            // stored users missing from the entity, add users with unknown Ids.
            var LsRdelete = RoleInDB.RoleUsers.ToList();
            foreach (var RoleUserInDB in LsRdelete)
            {
                // SingleOrDefault throws if two users in the entity share a stored Id.
                var RoleUser = entity.RoleUsers.SingleOrDefault(i => i.Id == RoleUserInDB.Id);
                if (RoleUser != null)
                {
                    if (RoleUser.Dirty)
                    {
                        RoleUser.ModifyByUserId = _loggedinUserId;
                        RoleUser.ModifyDate = CurrentDateTime;
                        if (RoleUser.CreateDate == DateTime.MinValue)
                        {
                            RoleUser.CreateDate = RoleUser.ModifyDate.Value;
                        }
                        if (RoleUser.CreateByUserId == 0)
                        {
                            RoleUser.CreateByUserId = RoleUser.ModifyByUserId.Value;
                        }
                        RoleUser.Dirty = false;
                        if (_dbContext.NeedToAuditTable(RoleUser.GetType().GetObjectType().Name))
                        {
                            Audit audit = new Audit();
                            audit.TableId = RoleUser.Id;
                            audit.TableName = RoleUser.GetType().GetObjectType().Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = CurrentDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = CurrentDateTime;
                            audit.NewValue = FastSerialize.SerializeObject(RoleUser, RoleUser.GetType().GetObjectType().Name, TypeAccessor.Create(RoleUser.GetType()));
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            RoleUser oldRoleUserInDB = ReferenceEquals(RoleUserInDB, RoleUser) && _dbContext.Entry(RoleUserInDB).State != EntityState.Added ? (RoleUser)_dbContext.Entry(RoleUserInDB).OriginalValues.ToObject() : RoleUserInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldRoleUserInDB, oldRoleUserInDB.GetType().GetObjectType().Name, TypeAccessor.Create(oldRoleUserInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }
                        // Only dirty matched users are copied and audited.
                        _dbContext.Entry(RoleUserInDB).CurrentValues.SetValues(RoleUser);
                    }
                }
                else
                {
                    // The audit for the removed user keeps its stored values in OldValue.
                    _dbContext.RoleUsers.Remove(RoleUserInDB);
                    if (_dbContext.NeedToAuditTable(RoleUserInDB.GetType().GetObjectType().Name))
                    {
                        Audit audit = new Audit();
                        audit.TableId = RoleUserInDB.Id;
                        audit.TableName = RoleUserInDB.GetType().GetObjectType().Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = CurrentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = CurrentDateTime;
                        audit.OldValue = FastSerialize.SerializeObject(RoleUserInDB, RoleUserInDB.GetType().GetObjectType().Name, TypeAccessor.Create(RoleUserInDB.GetType()));

                        _dbContext.Audits.Add(audit);
                    }
                }
            }
            // New users get fresh creation stamps, a pending audit and are added to the tracked
            // collection, in that order.
            foreach (var RoleUser in entity.RoleUsers)
            {
                if (!LsRdelete.Any(i => i.Id == RoleUser.Id))
                {
                    RoleUser.ModifyByUserId = _loggedinUserId;
                    RoleUser.ModifyDate = CurrentDateTime;
                    RoleUser.CreateDate = RoleUser.ModifyDate.Value;
                    RoleUser.CreateByUserId = RoleUser.ModifyByUserId.Value;
                    RoleUser.Dirty = false;
                    if (_dbContext.NeedToAuditTable(RoleUser.GetType().GetObjectType().Name))
                    {
                        Audit audit = new Audit();
                        audit.NeedToSave = RoleUser;
                        audit.TableId = RoleUser.Id;
                        audit.TableName = RoleUser.GetType().GetObjectType().Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = CurrentDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = CurrentDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(RoleUser, RoleUser.GetType().GetObjectType().Name, TypeAccessor.Create(RoleUser.GetType()));

                        _dbContext.NeedToSaveAudits.Add(audit);
                    }
                    RoleInDB.RoleUsers.Add(RoleUser);
                }
            }
        }

        /// <summary>
        /// Loads the role with both collections before removing it; First throws when the Id does
        /// not exist. The audit's OldValue is serialized from the passed entity, not from the
        /// loaded row.
        /// </summary>
        public void Delete(Role entity)
        {
            Role RoleInDB = _dbContext.Roles.Include("RoleRights").Include("RoleUsers").First(t => t.Id == entity.Id); ;
            _dbContext.Roles.Remove(RoleInDB);
            if (_dbContext.NeedToAuditTable(entity.GetType().GetObjectType().Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = entity.GetType().GetObjectType().Name;
                audit.Action = "Deleted";
                // The clock is read only when the table is audited, since nothing else in Delete
                // needs a timestamp.
                DateTime CurrentDateTime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = CurrentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = CurrentDateTime;
                audit.OldValue = FastSerialize.SerializeObject(entity, entity.GetType().GetObjectType().Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Stamps the role and every child with the same time and user, queues an Added audit for
        /// each audited child and for the role, then stages the whole graph.
        /// </summary>
        public void Add(Role entity)
        {
            DateTime CurrentDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = CurrentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            // ModifyDate reuses CreateDate so both stamps are equal on a new row.
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            foreach (var item in entity.RoleRights)
            {
                item.ModifyByUserId = _loggedinUserId;
                item.ModifyDate = CurrentDateTime;
                item.CreateDate = item.ModifyDate.Value;
                item.CreateByUserId = item.ModifyByUserId.Value;
                item.Dirty = false;
                if (_dbContext.NeedToAuditTable(item.GetType().GetObjectType().Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = item;
                    audit.TableId = item.Id;
                    audit.TableName = item.GetType().GetObjectType().Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(item, item.GetType().GetObjectType().Name, TypeAccessor.Create(item.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            foreach (var item in entity.RoleUsers)
            {
                item.ModifyByUserId = _loggedinUserId;
                item.ModifyDate = CurrentDateTime;
                item.CreateDate = item.ModifyDate.Value;
                item.CreateByUserId = item.ModifyByUserId.Value;
                item.Dirty = false;
                if (_dbContext.NeedToAuditTable(item.GetType().GetObjectType().Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = item;
                    audit.TableId = item.Id;
                    audit.TableName = item.GetType().GetObjectType().Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(item, item.GetType().GetObjectType().Name, TypeAccessor.Create(item.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }
            // DbSet.Add puts the role and the children reachable through its collections into the
            // Added state, so the children need no separate Add.
            _dbContext.Roles.Add(entity);
            if (_dbContext.NeedToAuditTable(entity.GetType().GetObjectType().Name))
            {
                Audit audit = new Audit();
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = entity.GetType().GetObjectType().Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = CurrentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = CurrentDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, entity.GetType().GetObjectType().Name, TypeAccessor.Create(entity.GetType()));
                // Like the child audits, this one waits in NeedToSaveAudits with the entity
                // attached in NeedToSave.
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        /// <summary>
        /// Returns null when the Id is not found, unlike Modify and Delete, which throw.
        /// </summary>
        public Role ById(long Id)
        {
            Role item = _dbContext.Roles.Include("RoleRights").Include("RoleUsers").FirstOrDefault(t => t.Id == Id);
            if (item != null)
            {
                item.Dirty = false;
            }
            else
            {
                return null;
            }
            foreach (var i in item.RoleRights)
            {
                i.Dirty = false;
            }
            foreach (var i in item.RoleUsers)
            {
                i.Dirty = false;
            }
            // UpdateDBCopy runs last, after all Dirty flags on the role and its children are
            // cleared.
            item.UpdateDBCopy();
            return item;
        }

        public Role ByIdWithNoLock(long id)
        {
            // ReadUncommitted lets this read see rows that other transactions have not yet
            // committed, and avoids waiting on their locks.
            TransactionScope trans = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                // The transaction is rolled back and the original exception rethrown with its
                // stack trace kept by throw.
                _dbContext.RollBackTransaction(trans);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(trans);
            }
        }
    }
}
