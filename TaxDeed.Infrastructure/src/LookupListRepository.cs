/*
 * Stores and loads LookupList rows through a shared IDBContext, stamping who changed a row and
 * when. For tables the context marks for auditing, it also adds an Audit record holding serialized
 * old and new values. Init supplies the user id that every stamp and audit uses, so it should run
 * before Add, Modify or Delete. Reads clear the Dirty flag, and Modify writes only when Dirty is
 * set again, copying the caller's values onto a tracked row chosen from DBSynch and the context's
 * local cache. Nothing is saved here: changes wait in the context, which callers reach through
 * UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class LookupListRepository : ILookupListRepository
    {
        /// <summary>
        /// Shared context; Add, Modify and Delete only queue changes and audits in it, and none of
        /// them saves.
        /// </summary>
        private IDBContext _dbContext;
        /// <summary>
        /// Zero until Init is called; this value is written into the user fields of entities and
        /// audits.
        /// </summary>
        private long _loggedinUserId;

        //Constructor
        public LookupListRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
        }

        /// <summary>
        /// Exposes the same context as the unit of work, so a caller commits this repository's
        /// queued changes by saving through it.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId)
        {
            this._loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Loads every row into memory and clears Dirty on each, so a later Modify on one does
        /// nothing until the caller sets Dirty.
        /// </summary>
        public List<LookupList> GetAll()
        {
            List<LookupList> list =  _dbContext.LookupLists.ToList();
            foreach (var l in list)
            {
                l.Dirty = false;
            }
            return list;
        }

        public void Modify(LookupList entity)
        {
            //who changed it and when
            DateTime currentdate = _dbContext.GetCurrentDateTime();

            LookupList _dbEntity;

            // Picks the tracked instance whose values will be overwritten. With no DBSynch
            // snapshot, the row is loaded by Id, and First throws if no row has that Id.
            if (entity.DBSynch == null)
            {
                _dbEntity = _dbContext.LookupLists.First(t => t.Id == entity.Id);
            }
            else
            {
                // Local holds only instances the context already tracks, so the snapshot is
                // attached only when no tracked copy with this Id exists.
                if (_dbContext.LookupLists.Local.Any(e => e.Id == entity.Id))
                {
                    // With DontResetDBSynch set, the snapshot itself becomes the target instead of
                    // the row the context tracks.
                    if (!entity.DontResetDBSynch)
                    {
                        _dbEntity = _dbContext.LookupLists.First(t => t.Id == entity.Id);
                    }
                    else
                    {
                        _dbEntity = entity.DBSynch;
                    }
                }
                else
                {
                    // Attach adds the snapshot as unchanged, so SetValues below marks as modified
                    // only the properties whose values differ from it.
                    _dbEntity = entity.DBSynch;
                    _dbContext.LookupLists.Attach(_dbEntity);
                }
            }

            // A clean entity gets no stamps, no audit and no value copy.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();

                // Backfills creation fields left at defaults. For example, an entity with
                // CreateDate MinValue and CreateByUserId 0 takes the date and user of this
                // modification.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                entity.Dirty = false;
                // GetObjectType maps an EF proxy type back to its entity type, so the audit check
                // and TableName use the entity name rather than the proxy's.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    //record changes in log
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentdate;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentdate;

                    // NewValue is serialized after the stamps above, so it already includes the
                    // new ModifyDate and ModifyByUserId.
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    LookupList oldDbEntity = ReferenceEquals(_dbEntity, entity) && entity.DBSynch != null ? entity.DBSynch : _dbEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldDbEntity, ObjectContext.GetObjectType(oldDbEntity.GetType()).Name, TypeAccessor.Create(oldDbEntity.GetType()));

                    _dbContext.Audits.Add(audit);
                }
                // Copies the mapped property values from the caller's entity onto the tracked
                // instance; when both are the same object, no value changes.
                _dbContext.Entry(_dbEntity).CurrentValues.SetValues(entity);
            }

        }

        /// <summary>
        /// Loads the tracked row by Id and marks it for removal. First throws
        /// InvalidOperationException when no row has that Id, before any audit is made.
        /// </summary>
        public void Delete(LookupList entity)
        {
            var _entity = _dbContext.LookupLists.First(t => t.Id == entity.Id);
            _dbContext.LookupLists.Remove(_entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                //record changes in log
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var currentdate = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentdate;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentdate;
                // OldValue is serialized from the caller's entity, not from the row loaded above,
                // so it records whatever values the caller holds.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Overwrites any creation and modification fields the caller set, so both pairs get the
        /// current user and the same timestamp.
        /// </summary>
        public void Add(LookupList entity)
        {

            //who changed it and when
            DateTime currentdate = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentdate;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;

            entity.Dirty = false;

            _dbContext.LookupLists.Add(entity);

            // Unlike Modify and Delete, this audit goes to NeedToSaveAudits with NeedToSave
            // pointing at the new entity, and TableId takes whatever Id the entity holds before
            // any save.
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentdate;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentdate;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        /// <summary>
        /// Returns null when no row matches, before UpdateDBCopy is reached. A found entity comes
        /// back with Dirty cleared, so Modify ignores it until Dirty is set.
        /// </summary>
        public LookupList ById(long Id)
        {
            LookupList entity =  _dbContext.LookupLists.FirstOrDefault(t => t.Id == Id);
            if (entity != null)
            {
                entity.Dirty = false;
            }
            else {
                return null;
            }
            entity.UpdateDBCopy();

            return entity;
        }

        /// <summary>
        /// This method sets transaction isolatin level to readuncommitted
        /// It doesn't use optimistic locking like ById
        /// Very performant
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public LookupList ByIdWithNoLock(long id)
        {
            // ById runs inside a read-uncommitted transaction opened here, so it can read rows
            // that other transactions have not yet committed.
            var transaction = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                // On failure the transaction is rolled back and the exception is rethrown with its
                // stack intact.
                _dbContext.RollBackTransaction(transaction);
                throw;
            }
            finally
            {
                // The finally block runs on every exit from the try, including after the catch.
                _dbContext.CommitTransaction(transaction);
            }
        }

    }
}
