/*
 * Reads and writes PartyType rows through an IDBContext, stamping creator and modifier ids and
 * times and queuing audit rows. Init must be called first, since every stamp and audit uses the
 * user id it stores. Reads clear Dirty so that only later edits count; Modify finds the tracked
 * row, audits it and copies the dirty values onto it. Update and delete audits go to Audits and
 * add audits go to NeedToSaveAudits with the row attached; nothing here saves, and the caller
 * commits through UnitofWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;

using System.Linq.Expressions;

#pragma warning disable CS0168
#pragma warning disable CS0578

namespace TaxDeed.Infrastructure.Repositories
{
    public class PartyTypeRepository : IPartyTypeRepository
    {
        #region Private/Protected Fields
        private IDBContext _dbContext;
        /// <summary>
        /// Stays 0 until Init runs, and 0 is then the user id in every stamp and audit written
        /// here.
        /// </summary>
        private long _loggedinUserId;

        #endregion Private/Protected Fields

        #region Public Constructors

        public PartyTypeRepository(IDBContext dbContext)
        {
            this._dbContext = dbContext;
            
        }
        #endregion Public Constructors

        #region Public Properties 
        /// <summary>
        /// Exposes the context itself, so committing through it writes the changes and audits
        /// queued by this repository.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }
        #endregion Public Properties


        #region Public Methods

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        public DateTime GetCurrentDateTime()
        {
            return _dbContext.GetCurrentDateTime();
        }

        /// <summary>
        /// Each row's Dirty flag is cleared so that a later Modify does not treat freshly read rows
        /// as edits.
        /// </summary>
        public List<PartyType> GetAll()
        {
            List<PartyType> PartyTypes = _dbContext.PartyTypes.ToList();
            foreach (var PartyType in PartyTypes)
            {
                PartyType.Dirty = false;
            }
            return PartyTypes;
        }

        public void Modify(PartyType entity)
        {
            var CurrentDateTime = _dbContext.GetCurrentDateTime();
            // Chooses the target row. With no DBSynch it loads the row, and First throws for an
            // unknown Id. With DBSynch not yet in Local, it attaches DBSynch as Unchanged.
            // Otherwise, unless DontResetDBSynch is set, it queries again, and EF returns the
            // instance already tracked for that Id.
            var currentDBEntity = entity.DBSynch;
            if (currentDBEntity == null)
            {
                currentDBEntity = _dbContext.PartyTypes.First(t => t.Id == entity.Id);
            }
            else if (_dbContext.PartyTypes.Local.Any(e => e.Id == entity.Id) == false)
            {
                // this is where object is loaded into dbContext
                _dbContext.PartyTypes.Attach(currentDBEntity);
            } 
            else if (entity.DontResetDBSynch == false)
            {
                currentDBEntity = _dbContext.PartyTypes.First(t => t.Id == entity.Id);
            }

            // A clean entity leaves Modify with nothing done beyond the target lookup, which may
            // still have attached DBSynch.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // Existing creation stamps survive; only a MinValue date or a user id of 0 is
                // filled from the modify stamp.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = entity.ModifyDate.Value;
                }
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = entity.ModifyByUserId.Value;
                }

                // reset the dirty flag on every parent object 
                entity.Dirty = false;

                // Auditing comes before SetValues so that OldValue captures the tracked row before
                // its values are overwritten.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // create an audit object here 
                    var audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = CurrentDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = CurrentDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    PartyType oldCurrentDBEntity = ReferenceEquals(currentDBEntity, entity) && entity.DBSynch != null ? entity.DBSynch : currentDBEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldCurrentDBEntity, ObjectContext.GetObjectType(oldCurrentDBEntity.GetType()).Name, TypeAccessor.Create(oldCurrentDBEntity.GetType()));
                    _dbContext.Audits.Add(audit);
                }

                // need to update the parent object
                _dbContext.Entry(currentDBEntity).CurrentValues.SetValues(entity);
            } // need to update the parent object

        }


        /// <summary>
        /// First throws if no row has the Id. The audit's OldValue serializes the caller's entity
        /// rather than the loaded row.
        /// </summary>
        public void Delete(PartyType entity)
        {
            var dbEntity = _dbContext.PartyTypes.First(t => t.Id == entity.Id);
            _dbContext.PartyTypes.Remove(dbEntity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                // create an audit object here 
                var audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var currentDatetime = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDatetime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDatetime;
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Every stamp is overwritten, so any creation data the caller set is replaced with the
        /// current user and time.
        /// </summary>
        public void Add(PartyType entity)
        {
            var CurrentDateTime = _dbContext.GetCurrentDateTime();
			entity.CreateByUserId = _loggedinUserId;
			entity.CreateDate = CurrentDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            // It might be dirty if it is added in same request.
            entity.Dirty = false;

            _dbContext.PartyTypes.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                // create an audit object here 
                var audit = new Audit();
                audit.NeedToSave = entity;
                // TableId holds the Id the entity has before any save, and NeedToSave keeps the
                // entity itself on the audit.
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = CurrentDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = CurrentDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            } 
        }      

        /// <summary>
        /// Returns null for an unknown Id. Otherwise it clears Dirty before UpdateDBCopy runs and
        /// returns the tracked instance, which Modify looks for in Local.
        /// </summary>
        public PartyType ById(long Id)
        {
            var entity = _dbContext.PartyTypes.FirstOrDefault(t => t.Id == Id);
            if (entity != null)
            {
                // It is possible that fetch also compared it. let's reset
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
        /// Wraps ById in a ReadUncommitted transaction, so it can return rows that other
        /// transactions have not committed. On failure it rolls back and rethrows the exception
        /// unchanged.
        /// </summary>
        public PartyType ByIdWithNoLock(long id)
        {
            var dbscop = _dbContext.BeginTransaction(System.Transactions.IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception ex)
            {
                _dbContext.RollBackTransaction(dbscop);
                throw;                
            }
            finally
            {
                _dbContext.CommitTransaction(dbscop);
            }
        }
        #endregion Public Methods
    }
}
