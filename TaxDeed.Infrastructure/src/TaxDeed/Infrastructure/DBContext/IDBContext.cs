/*
 * Defines the data-access contract for the infrastructure layer. On top of the unit-of-work
 * contract it inherits, it adds explicit transaction scopes, change-tracking entries, the Entity
 * Framework Database object, raw SQL execution and a typed DbSet for each domain entity. A caller
 * opens a TransactionScope with BeginTransaction, works through the sets or the SQL methods, and
 * then hands that same scope to CommitTransaction or RollBackTransaction. Audit support rests on a
 * per-table check and a settable list of Audit records held on the context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Transactions;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.UnitofWork;

namespace TaxDeed.Infrastructure.DBContext
{
    public interface IDBContext : IUnitofWork
    {
        /// <summary>
        /// Returns a System.Transactions scope rather than an Entity Framework transaction. When no
        /// level is passed, the isolation is Serializable, the strictest level.
        /// </summary>
        TransactionScope BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.Serializable);
        /// <summary>
        /// Takes the scope that BeginTransaction returned. Commit and rollback are separate calls,
        /// so the caller decides the outcome and passes that same scope object to one of them.
        /// </summary>
        void CommitTransaction(TransactionScope trans);
        void RollBackTransaction(TransactionScope trans);
       

        /// <summary>
        /// Gives Entity Framework change tracking for one object, through which a caller can read
        /// or set its state and its original or current values.
        /// </summary>
        DbEntityEntry Entry(object entity);

        Database DataBase { get; }

       System.DateTime GetCurrentDateTime();

        bool NeedToAuditTable(string tableName);

        /// <summary>
        /// Both SQL methods take only a SQL string with no parameter list, so any values have to be
        /// part of the text; each returns an int.
        /// </summary>
        int ExecuteSQL(string sql);
        int ExecuteLongSQL(string sql);
        /// <summary>
        /// Settable list of Audit entities held on the context itself, apart from the Audits set
        /// below.
        /// </summary>
        List<Audit> NeedToSaveAudits { get; set; }

        /// <summary>
        /// There is one set per domain entity, and all of them go through this one context. Adds
        /// and queries on different sets therefore share its change tracking and the unit of work
        /// it inherits.
        /// </summary>
        DbSet<Setting> Settings { get; set; }
        DbSet<Case> Cases { get; set; }
        DbSet<Party> Parties { get; set; }
        DbSet<User> Users { get; set; }
        DbSet<Document> Documents { get; set; }
        DbSet<Note> Notes { get; set; }
        DbSet<Task> Tasks { get; set; }
        DbSet<LogInfo> LogInfoes { get; set; }
        DbSet<WorkStation> WorkStations { get; set; }
        DbSet<VersionInfo> VersionInfoes { get; set; }
        DbSet<FeeDisbursement> FeeDisbursements { get; set; }
        DbSet<DocumentType> DocumentTypes { get; set; }
        DbSet<GLNumber> GLNumbers { get; set; }
        DbSet<Report> Reports { get; set; }
        DbSet<ReportParameter> ReportParameters { get; set; }
        DbSet<PartyType> PartyTypes { get; set; }
        DbSet<PaymentType> PaymentTypes { get; set; }
        DbSet<Right> Rights { get; set; }
        DbSet<Role> Roles { get; set; }
        DbSet<RoleRight> RoleRights { get; set; }
        DbSet<SequenceNumber> SequenceNumbers { get; set; }
        DbSet<Status> Status { get; set; }
        DbSet<Sheriff> Sheriffs { get; set; }
        DbSet<RoleUser> RoleUsers { get; set; }
        DbSet<Audit> Audits { get; set; }
        DbSet<CloseOut> CloseOuts { get; set; }
        DbSet<CaseFeeDisbursement> CaseFeeDisbursements { get; set; }
        DbSet<DocumentImage> DocumentImages { get; set; }
        DbSet<ERecord> ERecords { get; set; }
        DbSet<Receipt> Receipts { get; set; }
        DbSet<ReceiptGL> ReceiptGLs { get; set; }
        DbSet<ReceiptPayment> ReceiptPayments { get; set; }
        DbSet<UserPreference> UserPreferences { get; set; }
        DbSet<TaskType> TaskTypes { get; set; }
        DbSet<AuctionDate> AuctionDates { get; set; }
        DbSet<PartyAddress> PartyAddresses { get; set; }
        DbSet<Fee> Fees { get; set; }
        DbSet<CaseFee> CaseFees { get; set; }
        DbSet<ActionDetail> ActionDetails { get; set; }
        DbSet<ActionHeader> ActionHeaders { get; set; }
        DbSet<PartyLookup> PartyLookups { get; set; }
        DbSet<CaseAuctionDate> CaseAuctionDates { get; set; }
        DbSet<CaseReceipt> CaseReceipts { get; set; }
        DbSet<CaseCheckRequest> CaseCheckRequests { get; set; }
        DbSet<CheckRequest> CheckRequests { get; set; }
        DbSet<CaseCheckRequestFee> CaseCheckRequestFees { get; set; }
        DbSet<CaseReceiptFee> CaseReceiptFees { get; set; }
        DbSet<ReceiptType> ReceiptTypes { get; set; }
        DbSet<ReceiptTypeFee> ReceiptTypeFees { get; set; }
        DbSet<CheckRequestType> CheckRequestTypes { get; set; }
        DbSet<CheckRequestTypeFee> CheckRequestTypeFees { get; set; }
        DbSet<MailNumber> MailNumbers { get; set; }
        DbSet<TaxCollector> TaxCollectors { get; set; }
        DbSet<ZipCode> ZipCodes { get; set; }
        DbSet<LookupList> LookupLists { get; set; }
        DbSet<Redact> Redacts { get; set; }
        DbSet<NoteType> NoteTypes { get; set; }
        DbSet<Endorsement> Endorsements { get; set; }
        DbSet<ApprovalLevel> ApprovalLevels { get; set; }
        DbSet<CheckRequestQueue> CheckRequestQueues { get; set; }
        DbSet<CheckRequestQueueApproval> CheckRequestQueueApprovals { get; set; }
        DbSet<Claim> Claims { get; set; }
        DbSet<ClaimStatus> ClaimStatus { get; set; }
        DbSet<AccountingLink> AccountingLinks { get; set; }
    }
}
