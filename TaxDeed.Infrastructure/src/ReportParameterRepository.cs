/*
 * Stores ReportParameter rows through an IDBContext and writes an audit entry for every change
 * that NeedToAuditTable approves. Reads clear Dirty. Add, Modify and Delete only stage changes in
 * the context and never save them. Changes, the Audits rows and the audits queued in
 * NeedToSaveAudits for new rows are persisted when the caller commits through UnitofWork. Call
 * Init first: until then every stamp and audit carries user id 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.CrossCutting.Utilities.FastMember;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Transactions;
using System.Data.Entity;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ReportParameterRepository : IReportParameterRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Written into CreateByUserId, ModifyByUserId and each audit row; it stays 0 until Init
        /// runs.
        /// </summary>
        private long _loggedinUserId = 0;

        public ReportParameterRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// The context is the unit of work, so callers save the changes staged here through this
        /// property.
        /// </summary>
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

        public List<ReportParameter> GetAll()
        {
            // Loads the whole table and clears Dirty on each row, so rows the caller leaves
            // untouched get no stamps or audit in Modify.
            var all = _dbContext.ReportParameters.ToList<ReportParameter>();
            foreach (var e in all)
            {
                e.Dirty = false;
            }

            return all;
        }

        public void Modify(ReportParameter entity)
        {
            // Used for the audit row's dates; entity.ModifyDate below comes from a separate
            // GetCurrentDateTime call.
            var updatedDateTime = _dbContext.GetCurrentDateTime();

            //--- in every case, entity in database has to be retrieved (for comparing the diff for Audits record ).
            //and compare with the entity
            ReportParameter ReportParameterInDB;


            // Without a DBSynch snapshot the tracked row is queried by Id; First throws
            // InvalidOperationException when no row has that Id.
            if (entity.DBSynch == null)
            {
                ReportParameterInDB = _dbContext.ReportParameters.First<ReportParameter>(t => t.Id == entity.Id);
            }
            else
            {
                // The snapshot is attached only when the context tracks no ReportParameter with
                // this Id, and it then becomes the row that receives the new values.
                ReportParameterInDB = entity.DBSynch;
                //-- if not already attached
                if (!_dbContext.ReportParameters.Local.Any(e => e.Id == entity.Id))
                {
                    _dbContext.ReportParameters.Attach(entity.DBSynch);
                }
                //-- it is attached and its DBSynch may be reset, therefore retrieve it from database
                else if (!entity.DontResetDBSynch)
                {
                    // Already tracked, so the query resolves to the instance the context holds,
                    // which may be the entity itself; the ReferenceEquals check below handles that
                    // case.
                    ReportParameterInDB = _dbContext.ReportParameters.First<ReportParameter>(t => t.Id == entity.Id);
                }
            }


            // A clean entity gets no stamps, no audit and no copied values, though the lookup or
            // attach above has still run.
            if (entity.Dirty)
            {
                //--change needs to be saved to database
                //---- every updated change will update the information for ModifyByUserId and ModifyDate
                //alwasy record the createbyuserid and createdate
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // MinValue marks an unset CreateDate; e.g. default(DateTime) becomes the
                // ModifyDate just stamped.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    // The cast from ModifyDate is safe because ModifyDate was assigned on the
                    // previous line.
                    entity.CreateDate = (DateTime)entity.ModifyDate;
                }
                //if CreateByUserId is not provided in reportParameter, then created by current logged in user
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = (long)entity.ModifyByUserId;
                }

                //--Change the Dirty for following records to false.

                entity.Dirty = false;

                //--Create Audit record

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // NewValue is serialized after the stamps above, so it carries the new
                    // ModifyByUserId and ModifyDate.
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = updatedDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = updatedDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    ReportParameter oldReportParameterInDB = ReferenceEquals(ReportParameterInDB, entity) && entity.DBSynch != null ? entity.DBSynch : ReportParameterInDB;
                    audit.OldValue = FastSerialize.SerializeObject(oldReportParameterInDB, ObjectContext.GetObjectType(oldReportParameterInDB.GetType()).Name, TypeAccessor.Create(oldReportParameterInDB.GetType()));
                    // Added straight to Audits because the row already has its Id; new rows in Add
                    // are queued instead.
                    _dbContext.Audits.Add(audit);
                }

                //--Save changed simple properties to database

                _dbContext.Entry(ReportParameterInDB).CurrentValues.SetValues(entity);

            }
        }

        public void Delete(ReportParameter entity)
        {
            // The delete goes through the tracked row, and First throws when the Id is absent.
            ReportParameter ReportParameterInDB = _dbContext.ReportParameters.First<ReportParameter>(t => t.Id == entity.Id);

            // This only marks the row deleted; the row is removed when the context saves.
            _dbContext.ReportParameters.Remove(ReportParameterInDB);

            //--Audit
            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                Audit audit = new Audit();
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Deleted";
                var createOn = _dbContext.GetCurrentDateTime();
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = createOn;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = createOn;
                // OldValue is the caller's entity as passed in, not the row just fetched.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// The creator and modifier fields are overwritten with the logged-in user and the current
        /// time, whatever the caller set.
        /// </summary>
        public void Add(ReportParameter entity)
        {
            var createOn = _dbContext.GetCurrentDateTime();

            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = createOn;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;


            _dbContext.ReportParameters.Add(entity);


            //--------------Audit

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                //-- Table Audit
                Audit audit = new Audit();
                // NeedToSave keeps a link to the new entity, so the queued audit can be completed
                // after SaveChanges. The TableId read here is whatever Id the entity holds before
                // the insert.
                audit.NeedToSave = entity;
                audit.TableId = entity.Id;
                audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                audit.Action = "Added";
                audit.CreateByUserId = _loggedinUserId;
                audit.CreateDate = createOn;
                audit.ModifyByUserId = _loggedinUserId;
                audit.ModifyDate = createOn;
                audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));

                //--for entity to be updated after SaveChanges is called
                _dbContext.NeedToSaveAudits.Add(audit);
            }
        }

        /// <summary>
        /// Returns null when no row has the Id. A found row has Dirty cleared and UpdateDBCopy
        /// called on it before it is returned.
        /// </summary>
        public ReportParameter ById(Int64 Id)
        {
            ReportParameter entity = _dbContext.ReportParameters.FirstOrDefault(t => t.Id == Id);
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

        public ReportParameter ByIdWithNoLock(long id)
        {
            // ById runs inside a ReadUncommitted scope opened by the context, so the read can see
            // rows that other transactions have not committed.
            TransactionScope trans = _dbContext.BeginTransaction(IsolationLevel.ReadUncommitted);

            try
            {
                return ById(id);
            }
            catch (Exception)
            {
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
