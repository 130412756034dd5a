/*
 * Stores Report aggregates and their ReportParameter children through an IDBContext. Every read
 * loads the children with Include and clears Dirty on the parent and on each child. Modify stamps
 * and audits the parent, then reconciles the children. Each stored child is matched by Id to the
 * caller's list and updated if Dirty, or deleted if missing. The caller's children that match no
 * stored child are added. Audits for modified and deleted rows go to Audits, and audits for added
 * rows go to NeedToSaveAudits. Nothing here saves; the caller commits through UnitofWork after
 * calling Init.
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
    public class ReportRepository : IReportRepository
    {
        private IDBContext _dbContext;
        /// <summary>
        /// Written into every stamp and audit row; it stays 0 until Init runs.
        /// </summary>
        private long _loggedinUserId = 0;

        public ReportRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// The context is the unit of work, so callers commit the staged changes through this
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

        public List<Report> GetAll()
        {
            // Include loads each report's ReportParameters in the same query, so the loop below
            // can clear Dirty on the children too.
            var all = _dbContext.Reports.Include(p => p.ReportParameters).ToList<Report>();
            foreach (var e in all)
            {
                e.Dirty = false;
                foreach (var child in e.ReportParameters)
                {
                    child.Dirty = false;
                }
            }

            return all;
        }

        public void Modify(Report entity)
        {
            var updatedDateTime = _dbContext.GetCurrentDateTime();

            //--- in every case, entity in database has to be retrieved (for comparing the diff for Audits record ).
            //and compare with the entity
            Report ReportInDB;


            // Without a DBSynch snapshot the report and its children are queried by Id, and First
            // throws when the Id is absent.
            if (entity.DBSynch == null)
            {
                ReportInDB = _dbContext.Reports.Include(p => p.ReportParameters).First<Report>(t => t.Id == entity.Id);
            }
            else
            {
                ReportInDB = entity.DBSynch;
                //-- if not already attached
                if (!_dbContext.Reports.Local.Any(e => e.Id == entity.Id))
                {
                    // The snapshot is attached only when no Report with this Id is tracked yet;
                    // its ReportParameters then serve as the stored children for the
                    // reconciliation below.
                    _dbContext.Reports.Attach(entity.DBSynch);
                }
                //-- it is attached and its DBSynch may be reset, therefore retrieve it from database
                else if (!entity.DontResetDBSynch)
                {
                    // Already tracked, so the query resolves to the context's instance, which may
                    // be the entity itself; the ReferenceEquals check in the audit handles that
                    // case.
                    ReportInDB = _dbContext.Reports.Include(p => p.ReportParameters).First<Report>(t => t.Id == entity.Id);
                }
            }


            // Only the parent's stamps, audit and value copy depend on its Dirty flag. The child
            // reconciliation below runs either way.
            if (entity.Dirty)
            {
                //--change needs to be saved to database
                //---- every updated change will update the information for ModifyByUserId and ModifyDate
                //alwasy record the createbyuserid and createdate
                entity.ModifyByUserId = _loggedinUserId;
                entity.ModifyDate = _dbContext.GetCurrentDateTime();
                // An unset CreateDate of MinValue takes the ModifyDate just stamped.
                if (entity.CreateDate == DateTime.MinValue)
                {
                    entity.CreateDate = (DateTime)entity.ModifyDate;
                }
                //if CreateByUserId is not provided in report, then created by current logged in user
                if (entity.CreateByUserId == 0)
                {
                    entity.CreateByUserId = (long)entity.ModifyByUserId;
                }

                //--Change the Dirty for following records to false.

                entity.Dirty = false;

                //--Create Audit record

                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
                {
                    // NewValue is the stamped entity, and OldValue is the snapshot or the tracked
                    // row before SetValues.
                    Audit audit = new Audit();
                    audit.TableId = entity.Id;
                    audit.TableName = ObjectContext.GetObjectType(entity.GetType()).Name;
                    audit.Action = "Modified";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = updatedDateTime;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = updatedDateTime;
                    audit.NewValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                    // Serialized before SetValues, so OldValue keeps the pre-change state.
                    // When the tracked row is the entity itself, its pre-change values live in DBSynch.
                    Report oldReportInDB = ReferenceEquals(ReportInDB, entity) && entity.DBSynch != null ? entity.DBSynch : ReportInDB;
                    audit.OldValue = FastSerialize.SerializeObject(oldReportInDB, ObjectContext.GetObjectType(oldReportInDB.GetType()).Name, TypeAccessor.Create(oldReportInDB.GetType()));
                    _dbContext.Audits.Add(audit);
                }

                //--Save changed simple properties to database

                _dbContext.Entry(ReportInDB).CurrentValues.SetValues(entity);

            }

            // The stored children are copied into a fixed list before any child is removed or
            // added. The add loop then compares against the children that existed before this
            // call, not ones it adds itself.
            List<ReportParameter> AllReportParameterInDB = ReportInDB.ReportParameters.ToList();
            //--Save ReportParameters each ReportParameters countains insert, update, stay, delete
            foreach (ReportParameter ReportParameterInDB in AllReportParameterInDB)
            {

                // The match is by Id in the caller's collection. SingleOrDefault throws when that
                // collection holds two children with the same Id.
                ReportParameter ReportParameter = entity.ReportParameters.SingleOrDefault(i => i.Id == ReportParameterInDB.Id);
                // A stored child with no match in the caller's list is deleted in the else branch.
                if (ReportParameter != null)
                {
                    // Matched children that are not Dirty are left untouched and get no audit.
                    if (ReportParameter.Dirty)
                    {
                        //--change needs to be saved to database
                        //---- every updated change will update the information for ModifyByUserId and ModifyDate
                        //alwasy record the createbyuserid and createdate
                        ReportParameter.ModifyByUserId = _loggedinUserId;
                        // Every child uses the single updatedDateTime taken at the start. The
                        // parent's ModifyDate comes from its own GetCurrentDateTime call.
                        ReportParameter.ModifyDate = updatedDateTime;
                        // As with the parent, a MinValue CreateDate or a CreateByUserId of 0
                        // counts as unset and takes the new modify values.
                        if (ReportParameter.CreateDate == DateTime.MinValue)
                        {
                            ReportParameter.CreateDate = (DateTime)ReportParameter.ModifyDate;
                        }
                        //if CreateByUserId is not provided in reportParameter, then created by current logged in user
                        if (ReportParameter.CreateByUserId == 0)
                        {
                            ReportParameter.CreateByUserId = (long)ReportParameter.ModifyByUserId;
                        }

                        //--Change the Dirty for following records to false.
                        ReportParameter.Dirty = false;

                        //--Create Audit record

                        if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReportParameter.GetType()).Name))
                        {
                            // Built before the child's values are copied onto the tracked row, so
                            // the old state is still readable.
                            Audit audit = new Audit();
                            audit.TableId = ReportParameter.Id;
                            audit.TableName = ObjectContext.GetObjectType(ReportParameter.GetType()).Name;
                            audit.Action = "Modified";
                            audit.CreateByUserId = _loggedinUserId;
                            audit.CreateDate = updatedDateTime;
                            audit.ModifyByUserId = _loggedinUserId;
                            audit.ModifyDate = updatedDateTime;
                            audit.NewValue = FastSerialize.SerializeObject(ReportParameter, ObjectContext.GetObjectType(ReportParameter.GetType()).Name, TypeAccessor.Create(ReportParameter.GetType()));
                            // OldValue comes from the stored child before SetValues below
                            // overwrites it.
                            // When the tracked row is the edited instance itself, its stored values come from the entry.
                            ReportParameter oldReportParameterInDB = ReferenceEquals(ReportParameterInDB, ReportParameter) && _dbContext.Entry(ReportParameterInDB).State != EntityState.Added ? (ReportParameter)_dbContext.Entry(ReportParameterInDB).OriginalValues.ToObject() : ReportParameterInDB;
                            audit.OldValue = FastSerialize.SerializeObject(oldReportParameterInDB, ObjectContext.GetObjectType(oldReportParameterInDB.GetType()).Name, TypeAccessor.Create(oldReportParameterInDB.GetType()));
                            _dbContext.Audits.Add(audit);
                        }

                        //--Save changed simple properties to database

                        _dbContext.Entry(ReportParameterInDB).CurrentValues.SetValues(ReportParameter);

                    }

                }
                else
                {
                    //--delete
                    _dbContext.ReportParameters.Remove(ReportParameterInDB);
                    //--Audit
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReportParameterInDB.GetType()).Name))
                    {
                        // The deleted child's OldValue comes from the stored row, because the
                        // caller's list no longer holds it.
                        Audit audit = new Audit();
                        audit.TableId = ReportParameterInDB.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReportParameterInDB.GetType()).Name;
                        audit.Action = "Deleted";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = updatedDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = updatedDateTime;
                        audit.OldValue = FastSerialize.SerializeObject(ReportParameterInDB, ObjectContext.GetObjectType(ReportParameterInDB.GetType()).Name, TypeAccessor.Create(ReportParameterInDB.GetType()));
                        _dbContext.Audits.Add(audit);
                    }
                }

            }

            //--Add new
            foreach (ReportParameter ReportParameter in entity.ReportParameters)
            {

                // A child is new when its Id is not in the pre-call list. For example, with stored
                // Ids {5, 7} and caller Ids {5, 0}, 5 was handled above, 7 was deleted, and 0 is
                // added here.
                if (!AllReportParameterInDB.Any(i => i.Id == ReportParameter.Id))
                {
                    ReportParameter.ModifyByUserId = _loggedinUserId;
                    ReportParameter.ModifyDate = updatedDateTime;
                    // Unlike the update branch, the creator fields of new children are overwritten
                    // unconditionally.
                    ReportParameter.CreateDate = (DateTime)ReportParameter.ModifyDate;
                    ReportParameter.CreateByUserId = (long)ReportParameter.ModifyByUserId;

                    ReportParameter.Dirty = false;
                    //--Create Audit record
                    if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReportParameter.GetType()).Name))
                    {
                        Audit audit = new Audit();
                        // NeedToSave links the queued audit to the child, whose final Id is known
                        // only after SaveChanges.
                        audit.NeedToSave = ReportParameter;
                        audit.TableId = ReportParameter.Id;
                        audit.TableName = ObjectContext.GetObjectType(ReportParameter.GetType()).Name;
                        audit.Action = "Added";
                        audit.CreateByUserId = _loggedinUserId;
                        audit.CreateDate = updatedDateTime;
                        audit.ModifyByUserId = _loggedinUserId;
                        audit.ModifyDate = updatedDateTime;
                        audit.NewValue = FastSerialize.SerializeObject(ReportParameter, ObjectContext.GetObjectType(ReportParameter.GetType()).Name, TypeAccessor.Create(ReportParameter.GetType()));
                        //--for entity to be updated after SaveChanges is called
                        _dbContext.NeedToSaveAudits.Add(audit);
                    }

                    // The child is added to the tracked parent's collection, so EF treats it as a
                    // new row under this report when it detects changes.
                    ReportInDB.ReportParameters.Add(ReportParameter);
                }
            }

        }

        /// <summary>
        /// Children are loaded with the report, but only the Report itself gets a Deleted audit
        /// here.
        /// </summary>
        public void Delete(Report entity)
        {
            Report ReportInDB = _dbContext.Reports.Include(p => p.ReportParameters).First<Report>(t => t.Id == entity.Id);

            // This marks the report deleted in the context; the database delete happens when the
            // caller saves.
            _dbContext.Reports.Remove(ReportInDB);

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
                // OldValue is serialized from the caller's entity, not from the row fetched above.
                audit.OldValue = FastSerialize.SerializeObject(entity, ObjectContext.GetObjectType(entity.GetType()).Name, TypeAccessor.Create(entity.GetType()));
                _dbContext.Audits.Add(audit);
            }
        }

        /// <summary>
        /// Children are stamped and their audits queued before the parent, all with the same
        /// createOn time.
        /// </summary>
        public void Add(Report entity)
        {
            var createOn = _dbContext.GetCurrentDateTime();

            entity.CreateByUserId = _loggedinUserId;
            entity.CreateDate = createOn;
            entity.ModifyByUserId = _loggedinUserId;
            entity.ModifyDate = entity.CreateDate;
            entity.Dirty = false;

            // The loop overwrites each child's creator and modifier fields, whatever the caller
            // set.
            foreach (var ReportParameter in entity.ReportParameters)
            {
                ReportParameter.ModifyByUserId = _loggedinUserId;
                ReportParameter.ModifyDate = createOn;
                ReportParameter.CreateDate = (DateTime)ReportParameter.ModifyDate;
                ReportParameter.CreateByUserId = (long)ReportParameter.ModifyByUserId;

                ReportParameter.Dirty = false;
                if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(ReportParameter.GetType()).Name))
                {
                    Audit audit = new Audit();
                    audit.NeedToSave = ReportParameter;
                    audit.TableId = ReportParameter.Id;
                    audit.TableName = ObjectContext.GetObjectType(ReportParameter.GetType()).Name;
                    audit.Action = "Added";
                    audit.CreateByUserId = _loggedinUserId;
                    audit.CreateDate = createOn;
                    audit.ModifyByUserId = _loggedinUserId;
                    audit.ModifyDate = createOn;
                    audit.NewValue = FastSerialize.SerializeObject(ReportParameter, ObjectContext.GetObjectType(ReportParameter.GetType()).Name, TypeAccessor.Create(ReportParameter.GetType()));
                    _dbContext.NeedToSaveAudits.Add(audit);
                }
            }

            // DbSet.Add adds the whole untracked graph, so the children stamped above are inserted
            // with the report.
            _dbContext.Reports.Add(entity);


            //--------------Audit

            if (_dbContext.NeedToAuditTable(ObjectContext.GetObjectType(entity.GetType()).Name))
            {
                //-- Table Audit
                Audit audit = new Audit();
                // The parent's audit is queued with NeedToSave, like the children's, so it can be
                // completed after SaveChanges assigns keys.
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
        /// Include brings the children along. Dirty is cleared on the report and on each child, and
        /// UpdateDBCopy is called before return. The method returns null when no report has the Id.
        /// </summary>
        public Report ById(Int64 Id)
        {
            Report entity = _dbContext.Reports.Include(p => p.ReportParameters).FirstOrDefault(t => t.Id == Id);
            if (entity != null)
            {
                entity.Dirty = false;
            }
            else
            {
                return null;
            }

            foreach (var child in entity.ReportParameters)
            {
                child.Dirty = false;
            }

            entity.UpdateDBCopy();
            return entity;
        }

        public Report ByIdWithNoLock(long id)
        {
            // ById runs under a ReadUncommitted scope from the context, so the report and its
            // children may include uncommitted data.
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
