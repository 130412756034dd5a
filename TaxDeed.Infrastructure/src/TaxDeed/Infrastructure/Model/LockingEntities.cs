/*
 * Entity Framework context over a SQL Server connection that also acts as the unit of work. It
 * exposes the entity sets, runs raw SQL, reads the server clock and wraps work in TransactionScope
 * transactions. Save writes tracked changes first, then writes the queued Audit rows, because each
 * audit's TableId comes from an entity id that exists only after that first write. Read-only users
 * write nothing: Save and both SQL runners return early. Callers fill NeedToSaveAudits before
 * calling Save.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Infrastructure.DBContext;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Transactions;

namespace TaxDeed.Infrastructure.Model
{
    public class LockingEntities : DbContext, IDBContext, IUnitofWork
    {
        public LockingEntities(string connection)
            : base(connection)
        {
            // set the next two properties to turn off Lazy Loading and navigation properties to be created for all tables.
            this.Configuration.ProxyCreationEnabled = false;
            this.Configuration.LazyLoadingEnabled = false;

            // Reading SqlProviderServices.Instance makes this assembly depend on
            // EntityFramework.SqlServer, so the provider is present at run time.
            System.Data.Entity.SqlServer.SqlProviderServices instance = System.Data.Entity.SqlServer.SqlProviderServices.Instance;

            // The audit queue starts empty. Save still checks for null because the property can be
            // set.
            this.NeedToSaveAudits = new List<Audit>();


        }
        #region transactional capacity
        /// <summary>
        /// Required joins an ambient transaction if one exists. An inner scope whose isolation
        /// level differs from the outer one makes TransactionScope throw ArgumentException. The
        /// timeout is the machine-wide maximum.
        /// </summary>
        public TransactionScope BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.Serializable)
        {
            var options = new TransactionOptions();
            options.IsolationLevel = isolationLevel;
            options.Timeout = TransactionManager.MaximumTimeout;


            return new TransactionScope(TransactionScopeOption.Required, options);
        }

        /// <summary>
        /// Complete marks the scope to commit, and Dispose carries it out. After this call the
        /// scope cannot be reused.
        /// </summary>
        public void CommitTransaction(TransactionScope trans)
        {
            trans.Complete();
            trans.Dispose();

        }
        /// <summary>
        /// Disposing without calling Complete rolls back the scope, or the ambient transaction it
        /// joined.
        /// </summary>
        public void RollBackTransaction(TransactionScope trans)
        {

            trans.Dispose();

        }
        #endregion
        /// <summary>
        /// The model must come from mapping metadata in the connection string. Building a model
        /// from these classes stops here with an exception.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
        public void Save()
        {
            // For read-only users, changes stay tracked, nothing is written and the audit queue
            // keeps its contents.
            if (TaxDeedConnection.ReadOnlyUser)
            {
                return;
            }

            try
            {

                // This first write gives new entities their database-generated ids, which the
                // audit rows then read.
                this.SaveChanges();


                // Audits are stored in a second SaveChanges. Example: a new Case has Id 0 before
                // the first save and 57 after it, so its audit gets TableId 57.
                if (!TaxDeedConnection.SkipAudit && this.NeedToSaveAudits != null && this.NeedToSaveAudits.Count > 0)
                {
                    foreach (var audit in this.NeedToSaveAudits)
                    {
                        audit.TableId = audit.NeedToSave.Id;
                    }

                    this.Audits.AddRange(this.NeedToSaveAudits);
                    this.SaveChanges();
                    // The queue is cleared only after both saves succeed, so audits survive a
                    // failed save and are written by the next Save.
                    this.NeedToSaveAudits.Clear();

                }

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                // Validation errors are joined one message per line, and the original exception is
                // kept as the inner exception. Other exceptions pass through unchanged.
                string s = "";
                foreach (var eve in e.EntityValidationErrors)
                {

                    foreach (var ve in eve.ValidationErrors)
                    {

                        s += ve.ErrorMessage + "\r\n";
                    }
                }
                throw new Exception(s, e);
            }
        }

        public System.DateTime GetCurrentDateTime()
        {


            // Uses the database server's clock, not the local machine's. If no row comes back,
            // FirstOrDefault yields DateTime.MinValue.
            return this.DataBase.SqlQuery<DateTime>("select getdate()").FirstOrDefault<System.DateTime>();
        }

        /// <summary>
        /// Static, so one value is shared by every context in the process.
        /// </summary>
        public static string TablesToAudit { get; set; }

        public string TablesToAuditCheck
        {
            get
            {

                // Spaces are removed and the list is wrapped in commas, so a name can be matched
                // as ",name," without partial hits. Example: "Case, Party" becomes ",Case,Party,".
                return "," + TablesToAudit.CompareValue().Replace(" ", "") + ",";

            }
        }

        /// <summary>
        /// Returns true for every table name except "audit" and "loginfo", after
        /// NullSafeTrimToLower. TablesToAuditCheck is not consulted here.
        /// </summary>
        public bool NeedToAuditTable(string tableName)
        {
            if (TaxDeedConnection.SkipAudit)
                return false;
            var tname = tableName.NullSafeTrimToLower();
            if (tname == "audit" || tname == "loginfo")
                return false;

            return true;
        }

        public List<Audit> NeedToSaveAudits { get; set; }

        /// <summary>
        /// A read-only user gets 0, which looks the same as a command that affected no rows. The
        /// 360-second timeout stays on the shared Database object for later commands on this
        /// context.
        /// </summary>
        public int ExecuteSQL(string sql)
        {
            if (TaxDeedConnection.ReadOnlyUser)
            {
                return 0;
            }
            DataBase.CommandTimeout = 360;
            return this.DataBase.ExecuteSqlCommand(sql);
        }
        /// <summary>
        /// Same rules as ExecuteSQL, with an 1800-second timeout. That timeout also stays in effect
        /// for later commands.
        /// </summary>
        public int ExecuteLongSQL(string sql)
        {
            if (TaxDeedConnection.ReadOnlyUser)
            {
                return 0;
            }
            DataBase.CommandTimeout = 1800;  //30 minutes not seconds
            return this.DataBase.ExecuteSqlCommand(sql);
        }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<Case> Cases { get; set; }
        public DbSet<Party> Parties { get; set; }
        public DbSet<User> Users { get; set; }
      
    
        public DbSet<Document> Documents { get; set; }
        public DbSet<Note> Notes { get; set; }
        public DbSet<Task> Tasks { get; set; }
        public DbSet<LogInfo> LogInfoes { get; set; }
        public DbSet<WorkStation> WorkStations { get; set; }
        public DbSet<VersionInfo> VersionInfoes { get; set; }
     
        public DbSet<FeeDisbursement> FeeDisbursements { get; set; }
       
        public DbSet<DocumentType> DocumentTypes { get; set; }
      
        public DbSet<GLNumber> GLNumbers { get; set; }
      
        public DbSet<Report> Reports { get; set; }
     
        public DbSet<ReportParameter> ReportParameters { get; set; }
       
        public DbSet<PartyType> PartyTypes { get; set; }
        public DbSet<PaymentType> PaymentTypes { get; set; }
      
        public DbSet<Right> Rights { get; set; }
        public DbSet<Role> Roles { get; set; }
       
        public DbSet<RoleRight> RoleRights { get; set; }
     
        public DbSet<SequenceNumber> SequenceNumbers { get; set; }
       
        public DbSet<Status> Status { get; set; }
    
        public DbSet<Sheriff> Sheriffs { get; set; }
       
        public DbSet<RoleUser> RoleUsers { get; set; }
 
        public DbSet<Audit> Audits { get; set; }
     
        public DbSet<CloseOut> CloseOuts { get; set; }
      
        public DbSet<CaseFeeDisbursement> CaseFeeDisbursements { get; set; }
       
        public DbSet<DocumentImage> DocumentImages { get; set; }
       
        public DbSet<ERecord> ERecords { get; set; }
        public DbSet<Receipt> Receipts { get; set; }
       
        public DbSet<ReceiptGL> ReceiptGLs { get; set; }
        public DbSet<ReceiptPayment> ReceiptPayments { get; set; }
      
        public DbSet<UserPreference> UserPreferences { get; set; }
      
        public DbSet<TaskType> TaskTypes { get; set; }
        public DbSet<AuctionDate> AuctionDates { get; set; }
       
        public DbSet<PartyAddress> PartyAddresses { get; set; }
       
        public DbSet<Fee> Fees { get; set; }
      
        public DbSet<CaseFee> CaseFees { get; set; }
        public DbSet<ActionDetail> ActionDetails { get; set; }
      
        public DbSet<ActionHeader> ActionHeaders { get; set; }
     
        public DbSet<PartyLookup> PartyLookups { get; set; }
       
        public DbSet<CaseAuctionDate> CaseAuctionDates { get; set; }
       
        public DbSet<CaseReceipt> CaseReceipts { get; set; }
     
        public DbSet<CaseCheckRequest> CaseCheckRequests { get; set; }
        public DbSet<CheckRequest> CheckRequests { get; set; }
     
        public DbSet<CaseCheckRequestFee> CaseCheckRequestFees { get; set; }
        public DbSet<CaseReceiptFee> CaseReceiptFees { get; set; }
     
        public DbSet<ReceiptType> ReceiptTypes { get; set; }
        public DbSet<ReceiptTypeFee> ReceiptTypeFees { get; set; }
       
        public DbSet<CheckRequestType> CheckRequestTypes { get; set; }
        public DbSet<CheckRequestTypeFee> CheckRequestTypeFees { get; set; }
       
        public DbSet<MailNumber> MailNumbers { get; set; }
    
        public DbSet<TaxCollector> TaxCollectors { get; set; }
       
        public DbSet<ZipCode> ZipCodes { get; set; }
      
        public   DbSet<LookupList> LookupLists { get; set; }
     
        public DbSet<Redact> Redacts { get; set; }
      
        public DbSet<NoteType> NoteTypes { get; set; }
      
        public DbSet<Endorsement> Endorsements { get; set; }
       
        public DbSet<ApprovalLevel> ApprovalLevels { get; set; }
       
        public DbSet<CheckRequestQueue> CheckRequestQueues { get; set; }
       
        public DbSet<CheckRequestQueueApproval> CheckRequestQueueApprovals { get; set; }
       
        public DbSet<Claim> Claims { get; set; }

        public DbSet<ClaimStatus> ClaimStatus { get; set; }
        public DbSet<AccountingLink> AccountingLinks { get; set; }
       
        /// <summary>
        /// The explicit interface implementation forwards to DbContext.Entry, so IDBContext callers
        /// get the same change-tracking entry.
        /// </summary>
        System.Data.Entity.Infrastructure.DbEntityEntry IDBContext.Entry(object entity)
        {
            return this.Entry(entity);
        }

        /// <summary>
        /// Exposes the base Database object under this name. ExecuteSQL and GetCurrentDateTime go
        /// through it.
        /// </summary>
        public Database DataBase
        {
            get
            {
                return base.Database;
            }
        }

    }

}
