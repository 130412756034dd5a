/*
 * Keeps Endorsement entities in step with the shared context and, for tables the context marks as
 * audited, records an Audit entry with old and new serialized values. The user id set through Init
 * stamps the create and modify fields and every audit. ById prepares an entity for later editing
 * by clearing Dirty and calling UpdateDBCopy. Modify then uses the entity's DBSynch snapshot to
 * locate the tracked instance before copying values onto it. Nothing here calls a save; all work
 * waits in the context exposed by UnitofWork.
 */
using System; 
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;  
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
    public class EndorsementRepository : IEndorsementRepository
    {
        IDBContext _dbContext;
        /// <summary>
        /// Long defaults to 0, so without Init every stamp and audit records user 0.
        /// </summary>
        long _loggedinUserId;  

        public EndorsementRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        #region IGenericRepository Implementation

        /// <summary>
        /// The repository shares its context as the unit of work, so saving that context persists
        /// what Add, Modify and Delete queued.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get
            {
                return _dbContext;
            }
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
        /// Clears Dirty on every loaded row, but takes no DB copy the way ById does.
        /// </summary>
        public List<Endorsement> GetAll()
        {
            List<Endorsement>  list = _dbContext.Endorsements.ToList<Endorsement>();
            foreach (Endorsement t in list) t.Dirty = false;
            return list;
        }

        public void Modify(Endorsement entity)
        {
            DateTime currentDBDateTime = _dbContext.GetCurrentDateTime();
            Endorsement storedEntity = entity.DBSynch;

            // Three cases decide which instance receives the values. No snapshot means the row is
            // queried by Id, and First throws if it is absent. An untracked snapshot is attached
            // unchanged. When the Id is already tracked, the tracked instance replaces the
            // snapshot unless DontResetDBSynch is set.
            if (storedEntity == null)
            {
                storedEntity = _dbContext.Endorsements.First(t => t.Id == entity.Id);
            }
            else if (!_dbContext.Endorsements.Local.Any(e => e.Id == entity.Id))
            {
                _dbContext.Endorsements.Attach(storedEntity);
            }
            else if (!entity.DontResetDBSynch)
            {
                storedEntity = _dbContext.Endorsements.First(t => t.Id == entity.Id);
            }

            // When Dirty is false, the method only performs the lookup or attach above.
            if (entity.Dirty)
            {
                entity.ModifyByUserId = _loggedinUserId;
                // This reads the time again, apart from currentDBDateTime, so ModifyDate and the
                // audit dates may not match exactly.
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // A row never given creation data gets it now; for example, CreateByUserId 0
                // becomes the current user id.
                if (entity.CreateDate == DateTime.MinValue) entity.CreateDate = entity.ModifyDate.Value;
                if (entity.CreateByUserId == 0L) entity.CreateByUserId = entity.ModifyByUserId.Value;

                entity.Dirty = false; //need to set before serializing and saving

                // The type name is taken after GetObjectType unwraps any proxy, and that name both
                // selects auditing and fills TableName.
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = currentDBDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = currentDBDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // The old value must be serialized before SetValues below overwrites
                    // storedEntity with the new values.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Endorsement oldStoredEntity = ReferenceEquals(storedEntity, entity) && entity.DBSynch != null ? entity.DBSynch : storedEntity;
                    audit.OldValue = FastSerialize.SerializeObject(oldStoredEntity, ObjectContext.GetObjectType(oldStoredEntity.GetType()).Name, TypeAccessor.Create(oldStoredEntity.GetType()));
                    _dbContext.Audits.Add(audit);
                }

                // The tracked instance takes on the entity's values, and only the properties that
                // differ become modified.
                _dbContext.Entry(storedEntity).CurrentValues.SetValues(entity);
            }
        }

        public void Delete(Endorsement entity)
        {
            // The tracked row found by Id is removed instead of the argument; First throws if no
            // row has that Id.
            var entityToDel = _dbContext.Endorsements.First(t => t.Id == entity.Id);
            _dbContext.Endorsements.Remove(entityToDel);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                DateTime currentDBDateTime = _dbContext.GetCurrentDateTime();    
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDBDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDBDateTime;
                // OldValue is serialized from the argument, so it reflects the caller's copy
                // rather than the loaded row.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        public void Add(Endorsement entity)
        {
            // The single time read makes CreateDate, ModifyDate and both audit dates identical.
            DateTime currentDBDateTime = _dbContext.GetCurrentDateTime();
            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = currentDBDateTime;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;
            _dbContext.Endorsements.Add(entity);

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                // This audit goes to NeedToSaveAudits rather than Audits and holds the entity
                // itself; TableId takes the entity's Id as it is at this point.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = currentDBDateTime;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = currentDBDateTime;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        public Endorsement ById(long Id)
        {
            Endorsement entity = _dbContext.Endorsements
                                              .Where(t => t.Id == Id)
                                              .FirstOrDefault();
            // When no row matches, null is returned before any flag or copy is changed.
            if (entity != null)
            {
                entity.Dirty = false;
            }
            else return null;

            // Dirty is already false here, so any copy made records a clean state.
            entity.UpdateDBCopy();
            return entity;
        }

        public Endorsement ByIdWithNoLock(long id)
        {
            // ReadUncommitted allows dirty reads, so the returned row may include changes from
            // uncommitted transactions.
            TransactionScope tran = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);
            try
            {
                return ById(id);
            }
            catch (Exception)
            {
                _dbContext.RollBackTransaction(tran);
                throw;
            }
            finally
            {
                _dbContext.CommitTransaction(tran);
            }
        }

        #endregion
    }
}
