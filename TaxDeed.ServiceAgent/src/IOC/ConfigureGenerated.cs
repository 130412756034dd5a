/*
 * Registers 64 repository/service pairs under one connection key; it is called from ConfigureItems
 * after the hand-written mappings for that key. Every line maps a contract interface to the class
 * with the same name minus the leading I. The keyed overload is used, so the container picks the
 * constructor arguments at resolve time. None of these contracts repeats one registered in
 * ConfigureItems, so the two sets never replace each other's entries. The class keeps no state, so
 * calling Configure again with the same key only repeats the same mappings.
 */
namespace TaxDeed.ServiceAgent.IOC
{

    using TaxDeed.Application.CRUD;
    using TaxDeed.Domain.Repositories;
    using TaxDeed.Infrastructure.Repositories;

    public class ConfigureGenerated
    {
        /// <summary>
        /// The key must be the same string used for the IDBContext registration, so that everything
        /// for one connection shares one name. Passing a different key would create a separate set
        /// with no context registered under it.
        /// </summary>
        public static void Configure(IIOCContainer ioc, string key)
        {
            // Entries come in pairs, with the repository first and then the service, and the pairs
            // are sorted by entity name. Adding an entity means adding both lines with the same
            // key, kept in that order to match the rest of the list.
            ioc.Register<IAccountingLinkRepository, AccountingLinkRepository>(key);
            ioc.Register<IAccountingLinkService, AccountingLinkService>(key);
            ioc.Register<IActionDetailRepository, ActionDetailRepository>(key);
            ioc.Register<IActionDetailService, ActionDetailService>(key);
            ioc.Register<IActionHeaderRepository, ActionHeaderRepository>(key);
            ioc.Register<IActionHeaderService, ActionHeaderService>(key);
            ioc.Register<IApprovalLevelRepository, ApprovalLevelRepository>(key);
            ioc.Register<IApprovalLevelService, ApprovalLevelService>(key);
            ioc.Register<IAuctionDateRepository, AuctionDateRepository>(key);
            ioc.Register<IAuctionDateService, AuctionDateService>(key);
            ioc.Register<IAuditRepository, AuditRepository>(key);
            ioc.Register<IAuditService, AuditService>(key);
            // The Case pairs run from Case through CaseReceiptFee. Each of the link entities, such
            // as CaseAuctionDate or CaseReceiptFee, is registered on its own, independent of the
            // pairs for AuctionDate, Receipt or Fee further down.
            ioc.Register<ICaseRepository, CaseRepository>(key);
            ioc.Register<ICaseService, CaseService>(key);
            ioc.Register<ICaseAuctionDateRepository, CaseAuctionDateRepository>(key);
            ioc.Register<ICaseAuctionDateService, CaseAuctionDateService>(key);
            ioc.Register<ICaseCheckRequestRepository, CaseCheckRequestRepository>(key);
            ioc.Register<ICaseCheckRequestService, CaseCheckRequestService>(key);
            ioc.Register<ICaseCheckRequestFeeRepository, CaseCheckRequestFeeRepository>(key);
            ioc.Register<ICaseCheckRequestFeeService, CaseCheckRequestFeeService>(key);
            ioc.Register<ICaseFeeRepository, CaseFeeRepository>(key);
            ioc.Register<ICaseFeeService, CaseFeeService>(key);
            ioc.Register<ICaseFeeDisbursementRepository, CaseFeeDisbursementRepository>(key);
            ioc.Register<ICaseFeeDisbursementService, CaseFeeDisbursementService>(key);
            ioc.Register<ICaseReceiptRepository, CaseReceiptRepository>(key);
            ioc.Register<ICaseReceiptService, CaseReceiptService>(key);
            ioc.Register<ICaseReceiptFeeRepository, CaseReceiptFeeRepository>(key);
            ioc.Register<ICaseReceiptFeeService, CaseReceiptFeeService>(key);
            // The CheckRequest pairs cover the request, its queue, the queue approval, the type
            // and the type fee. Together with the two CaseCheckRequest pairs above, that makes
            // seven check-request pairs for each key.
            ioc.Register<ICheckRequestRepository, CheckRequestRepository>(key);
            ioc.Register<ICheckRequestService, CheckRequestService>(key);
            ioc.Register<ICheckRequestQueueRepository, CheckRequestQueueRepository>(key);
            ioc.Register<ICheckRequestQueueService, CheckRequestQueueService>(key);
            ioc.Register<ICheckRequestQueueApprovalRepository, CheckRequestQueueApprovalRepository>(key);
            ioc.Register<ICheckRequestQueueApprovalService, CheckRequestQueueApprovalService>(key);
            ioc.Register<ICheckRequestTypeRepository, CheckRequestTypeRepository>(key);
            ioc.Register<ICheckRequestTypeService, CheckRequestTypeService>(key);
            ioc.Register<ICheckRequestTypeFeeRepository, CheckRequestTypeFeeRepository>(key);
            ioc.Register<ICheckRequestTypeFeeService, CheckRequestTypeFeeService>(key);
            ioc.Register<IClaimRepository, ClaimRepository>(key);
            ioc.Register<IClaimService, ClaimService>(key);
            ioc.Register<IClaimStatusRepository, ClaimStatusRepository>(key);
            ioc.Register<IClaimStatusService, ClaimStatusService>(key);
            ioc.Register<ICloseOutRepository, CloseOutRepository>(key);
            ioc.Register<ICloseOutService, CloseOutService>(key);
            // Document, DocumentImage and DocumentType follow the same repository-then-service
            // pattern, with no injected values.
            ioc.Register<IDocumentRepository, DocumentRepository>(key);
            ioc.Register<IDocumentService, DocumentService>(key);
            ioc.Register<IDocumentImageRepository, DocumentImageRepository>(key);
            ioc.Register<IDocumentImageService, DocumentImageService>(key);
            ioc.Register<IDocumentTypeRepository, DocumentTypeRepository>(key);
            ioc.Register<IDocumentTypeService, DocumentTypeService>(key);
            ioc.Register<IEndorsementRepository, EndorsementRepository>(key);
            ioc.Register<IEndorsementService, EndorsementService>(key);
            // ERecord is a separate contract from the hand-written IERecordManagementRepository
            // and IERecordManagementService, so both exist side by side under the same key.
            ioc.Register<IERecordRepository, ERecordRepository>(key);
            ioc.Register<IERecordService, ERecordService>(key);
            // Fee and FeeDisbursement are the general fee tables. The case-level CaseFee and
            // CaseFeeDisbursement pairs above are registered separately.
            ioc.Register<IFeeRepository, FeeRepository>(key);
            ioc.Register<IFeeService, FeeService>(key);
            ioc.Register<IFeeDisbursementRepository, FeeDisbursementRepository>(key);
            ioc.Register<IFeeDisbursementService, FeeDisbursementService>(key);
            ioc.Register<IGLNumberRepository, GLNumberRepository>(key);
            ioc.Register<IGLNumberService, GLNumberService>(key);
            ioc.Register<ILogInfoRepository, LogInfoRepository>(key);
            ioc.Register<ILogInfoService, LogInfoService>(key);
            ioc.Register<ILookupListRepository, LookupListRepository>(key);
            ioc.Register<ILookupListService, LookupListService>(key);
            ioc.Register<IMailNumberRepository, MailNumberRepository>(key);
            ioc.Register<IMailNumberService, MailNumberService>(key);
            ioc.Register<INoteRepository, NoteRepository>(key);
            ioc.Register<INoteService, NoteService>(key);
            ioc.Register<INoteTypeRepository, NoteTypeRepository>(key);
            ioc.Register<INoteTypeService, NoteTypeService>(key);
            // The four Party pairs sit alongside the hand-written IPartyManagementRepository and
            // IPartyManagementService, which are different contracts, so each key resolves both
            // kinds.
            ioc.Register<IPartyRepository, PartyRepository>(key);
            ioc.Register<IPartyService, PartyService>(key);
            ioc.Register<IPartyAddressRepository, PartyAddressRepository>(key);
            ioc.Register<IPartyAddressService, PartyAddressService>(key);
            ioc.Register<IPartyLookupRepository, PartyLookupRepository>(key);
            ioc.Register<IPartyLookupService, PartyLookupService>(key);
            ioc.Register<IPartyTypeRepository, PartyTypeRepository>(key);
            ioc.Register<IPartyTypeService, PartyTypeService>(key);
            ioc.Register<IPaymentTypeRepository, PaymentTypeRepository>(key);
            ioc.Register<IPaymentTypeService, PaymentTypeService>(key);
            // Receipt, ReceiptGL, ReceiptPayment, ReceiptType and ReceiptTypeFee make up five
            // consecutive pairs.
            ioc.Register<IReceiptRepository, ReceiptRepository>(key);
            ioc.Register<IReceiptService, ReceiptService>(key);
            ioc.Register<IReceiptGLRepository, ReceiptGLRepository>(key);
            ioc.Register<IReceiptGLService, ReceiptGLService>(key);
            ioc.Register<IReceiptPaymentRepository, ReceiptPaymentRepository>(key);
            ioc.Register<IReceiptPaymentService, ReceiptPaymentService>(key);
            ioc.Register<IReceiptTypeRepository, ReceiptTypeRepository>(key);
            ioc.Register<IReceiptTypeService, ReceiptTypeService>(key);
            ioc.Register<IReceiptTypeFeeRepository, ReceiptTypeFeeRepository>(key);
            ioc.Register<IReceiptTypeFeeService, ReceiptTypeFeeService>(key);
            // Redact is distinct from the hand-written RedactionManagement contracts registered in
            // ConfigureItems.
            ioc.Register<IRedactRepository, RedactRepository>(key);
            ioc.Register<IRedactService, RedactService>(key);
            ioc.Register<IReportRepository, ReportRepository>(key);
            ioc.Register<IReportService, ReportService>(key);
            ioc.Register<IReportParameterRepository, ReportParameterRepository>(key);
            ioc.Register<IReportParameterService, ReportParameterService>(key);
            // Right, Role, RoleRight and RoleUser are each registered as an ordinary pair. The
            // link entities need no ordering relative to Role or Right, because nothing is
            // constructed here.
            ioc.Register<IRightRepository, RightRepository>(key);
            ioc.Register<IRightService, RightService>(key);
            ioc.Register<IRoleRepository, RoleRepository>(key);
            ioc.Register<IRoleService, RoleService>(key);
            ioc.Register<IRoleRightRepository, RoleRightRepository>(key);
            ioc.Register<IRoleRightService, RoleRightService>(key);
            ioc.Register<IRoleUserRepository, RoleUserRepository>(key);
            ioc.Register<IRoleUserService, RoleUserService>(key);
            ioc.Register<ISequenceNumberRepository, SequenceNumberRepository>(key);
            ioc.Register<ISequenceNumberService, SequenceNumberService>(key);
            ioc.Register<ISettingRepository, SettingRepository>(key);
            ioc.Register<ISettingService, SettingService>(key);
            ioc.Register<ISheriffRepository, SheriffRepository>(key);
            ioc.Register<ISheriffService, SheriffService>(key);
            ioc.Register<IStatusRepository, StatusRepository>(key);
            ioc.Register<IStatusService, StatusService>(key);
            ioc.Register<ITaskRepository, TaskRepository>(key);
            ioc.Register<ITaskService, TaskService>(key);
            ioc.Register<ITaskTypeRepository, TaskTypeRepository>(key);
            ioc.Register<ITaskTypeService, TaskTypeService>(key);
            // TaxCollector is distinct from the hand-written TaxCollectorSystem contracts, just as
            // UserPreference below is distinct from UserPreferenceManagement.
            ioc.Register<ITaxCollectorRepository, TaxCollectorRepository>(key);
            ioc.Register<ITaxCollectorService, TaxCollectorService>(key);
            ioc.Register<IUserRepository, UserRepository>(key);
            ioc.Register<IUserService, UserService>(key);
            ioc.Register<IUserPreferenceRepository, UserPreferenceRepository>(key);
            ioc.Register<IUserPreferenceService, UserPreferenceService>(key);
            ioc.Register<IVersionInfoRepository, VersionInfoRepository>(key);
            ioc.Register<IVersionInfoService, VersionInfoService>(key);
            ioc.Register<IWorkStationRepository, WorkStationRepository>(key);
            ioc.Register<IWorkStationService, WorkStationService>(key);
            // ZipCode is the last of the 64 pairs. After this call, ConfigureItems returns and
            // Configure moves on to the next connection.
            ioc.Register<IZipCodeRepository, ZipCodeRepository>(key);
            ioc.Register<IZipCodeService, ZipCodeService>(key);
        }
    }
}
