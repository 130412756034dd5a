/*
 * Loads tax-deed cases with everything the screens need, and sets up the service for one logged-in
 * user. The constructor only stores the injected repositories and services. Init passes the user
 * id to each of them and fills three static lookup lists. GetCaseAndReceiptsById then fetches a
 * case and runs LoadCase, which attaches receipts and check requests, refreshes ledgers as
 * settings allow, copies lookup ids and settings onto the case, builds online auction data and
 * computes surplus when no date is recorded. Sheriff-posting changes recompute the sheriff fee and
 * add a sheriff party, and the legacy create methods all forward to CreateNewCase(string, int).
 */
using System;
using System.Linq;
using System.Configuration;
using System.Collections.Generic;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Application.CRUD;

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
        /// <summary>
        /// Dependencies are injected once through the constructor and get the user id only when
        /// Init runs, so they must not be used for user work before Init.
        /// </summary>
        private IPartyTypeRepository _partyTypeRepository;
        private IDocumentTypeRepository _documentTypeRepository;
        private IStatusRepository _statusRepository;
        private ICaseRepository _caseRepository;
        private IImageManagementService _imageManagementService;
        private IFeeRepository _feeRepository;
        private IFeeCalculationService _feeCalculationService;
        private ITaskTypeRepository _taskTypeRepository;
        private IAuctionDateManagementService _auctionDateManagementService;
        private ISettingRepository _settingRepository;
        private ISequenceNumberRepository _sequenceNumberRepository;
        private IReceiptRepository _receiptRepository;
        private ICaseReceiptRepository _caseReceiptRepository;
        private ICloseOutRepository _closeoutRepository;
        private IAccountingService _accountingService;
        private ICheckRequestRepository _checkrequestRepository;
        private IReceiptGLRepository _receiptGLRepository;
        private IAccountingRepository _accountingRepository;
        private IPaymentTypeRepository _paymentTypeRepository;
        private IPartyLookupRepository _partyLookupRepository;
        private IActionHeaderRepository _actionHeaderRepository;
        private UserPreferenceManagementService _userPreferenceService;
        private ICheckRequestTypeRepository _checkRequestTypeRepository;
        private IReceiptTypeRepository _receiptTypeRepository;
        private IReceiptPaymentRepository _receiptPaymentRepository;
        private IPartyAddressRepository _partyAddressRepository;
        private IAuctionDateRepository _auctionDateRepository;
        private IMailNumberRepository _mailNumberRepository;
        private ISheriffRepository _sheriffRepository;
        private ICaseCheckRequestRepository _caseCheckRequestRepository;
        private INoteTypeRepository _noteTypeRepository;
        private IApprovalLevelRepository _approvalLevelRepository;
        private ICheckRequestQueueRepository _checkRequestQueueRepository;
        private ICheckRequestService _checkRequestService;
        private IAccountingLinkRepository _accountingLinkRepository;
        private ILogInfoRepository _logInfoRepository;
        private ISearchService _searchService;
        private IDocumentRepository _documentRepository;
        private IReportRepository _reportRepository;
        /// <summary>
        /// Stays 0 until Init runs, so any work done before Init carries no user id.
        /// </summary>
        private long _loggedinUserId = 0;

        private List<CheckRequestType> _checkRequestTypes;
        private Setting.Retriever _retriever;
        private DocumentImageSaveProps _diProps;
        private List<DocumentType> _documentTypes;
        private List<Report> _reports;

        //properties
        // Setting is the cached retriever in CaseManagementService.ReceiptsAndCheckRequests.cs.

        public CaseManagementService(IPartyTypeRepository partyTypeRepository,
            IDocumentTypeRepository documentTypeRepository,
            IStatusRepository statusRepository,
            ICaseRepository caseRepository,
            IImageManagementService imageManagementService,
            IFeeRepository feeRepository,
            IFeeCalculationService feeCalculationService,
            ITaskTypeRepository taskTypeRepository,
            IAuctionDateManagementService auctionDateManagementService,
            ISettingRepository settingRepository,
            ISequenceNumberRepository sequenceNumberRepository,
            IReceiptRepository receiptRepository,
            ICaseReceiptRepository caseReceiptRepository,
            ICloseOutRepository closeOutRepository,
            IAccountingService accountingService,
            ICheckRequestRepository checkrequestRepository,
            IReceiptGLRepository receiptGLRepository,
            IAccountingRepository accountingRepository,
            IPaymentTypeRepository paymentTypeRepository,
            IPartyLookupRepository partyLookupRepository,
            IActionHeaderRepository actionHeaderRepository,
            UserPreferenceManagementService userPreferenceService,
            ICheckRequestTypeRepository checkRequestTypeRepository,
            IReceiptTypeRepository receiptTypeRepository,
            IReceiptPaymentRepository receiptPaymentRepository,
            IPartyAddressRepository partyAddressRepository,
            IAuctionDateRepository auctionDateRepository,
            IMailNumberRepository mailNumberRepository,
            ISheriffRepository sheriffRepository,
            ICaseCheckRequestRepository caseCheckRequestRepository,
            INoteTypeRepository noteTypeRepository,
            IApprovalLevelRepository approvalLevelRepository,
            ICheckRequestQueueRepository checkRequestQueueRepository,
            ICheckRequestService checkRequestService,
            IAccountingLinkRepository accountingLinkRepository,
            ILogInfoRepository logInfoRepository,
            ISearchService searchService,
            IDocumentRepository documentRepository,
            IReportRepository reportRepository)
        {
            // The constructor only copies references and does no null checks, so a null dependency
            // throws a NullReferenceException only when Init calls its Init method.
            _partyTypeRepository = partyTypeRepository;
            _documentTypeRepository = documentTypeRepository;
            _statusRepository = statusRepository;
            _caseRepository = caseRepository;
            _imageManagementService = imageManagementService;
            _feeRepository = feeRepository;
            _feeCalculationService = feeCalculationService;
            _taskTypeRepository = taskTypeRepository;
            _auctionDateManagementService = auctionDateManagementService;
            _settingRepository = settingRepository;
            _sequenceNumberRepository = sequenceNumberRepository;
            _receiptRepository = receiptRepository;
            _caseReceiptRepository = caseReceiptRepository;
            _closeoutRepository = closeOutRepository;
            _accountingService = accountingService;
            _checkrequestRepository = checkrequestRepository;
            _receiptGLRepository = receiptGLRepository;
            _accountingRepository = accountingRepository;
            _paymentTypeRepository = paymentTypeRepository;
            _partyLookupRepository = partyLookupRepository;
            _actionHeaderRepository = actionHeaderRepository;
            _userPreferenceService = userPreferenceService;
            _checkRequestTypeRepository = checkRequestTypeRepository;
            _receiptTypeRepository = receiptTypeRepository;
            _receiptPaymentRepository = receiptPaymentRepository;
            _partyAddressRepository = partyAddressRepository;
            _auctionDateRepository = auctionDateRepository;
            _mailNumberRepository = mailNumberRepository;
            _sheriffRepository = sheriffRepository;
            _caseCheckRequestRepository = caseCheckRequestRepository;
            _noteTypeRepository = noteTypeRepository;
            _approvalLevelRepository = approvalLevelRepository;
            _checkRequestQueueRepository = checkRequestQueueRepository;
            _checkRequestService = checkRequestService;
            _accountingLinkRepository = accountingLinkRepository;
            _logInfoRepository = logInfoRepository;
            _searchService = searchService;
            _documentRepository = documentRepository;
            _reportRepository = reportRepository;

        }
        /// <summary>
        /// Must be called before any case is loaded. Each dependency gets the same user id, and the
        /// image service also gets the service endpoint. The static lookup lists are filled last,
        /// because their GetAll calls use repositories that have just been given the user.
        /// </summary>
        public void Init(long loggedinUserId,string serviceEndPoint)
        {
            _loggedinUserId = loggedinUserId;
            _partyTypeRepository.Init(loggedinUserId);
            _documentTypeRepository.Init(loggedinUserId);
            _statusRepository.Init(loggedinUserId);
            _caseRepository.Init(loggedinUserId);
            _imageManagementService.Init(loggedinUserId, serviceEndPoint);
            _feeRepository.Init(loggedinUserId);
            _feeCalculationService.Init(loggedinUserId);
            _taskTypeRepository.Init(loggedinUserId);
            _auctionDateManagementService.Init(loggedinUserId);
            _settingRepository.Init(loggedinUserId);
            _sequenceNumberRepository.Init(loggedinUserId);
            _receiptRepository.Init(loggedinUserId);
            _caseReceiptRepository.Init(loggedinUserId);
            _closeoutRepository.Init(loggedinUserId);
            _accountingService.Init(loggedinUserId);
            _checkrequestRepository.Init(loggedinUserId);
            _receiptGLRepository.Init(loggedinUserId);
            _accountingRepository.Init(loggedinUserId);
            _paymentTypeRepository.Init(loggedinUserId);
            _partyLookupRepository.Init(loggedinUserId);
            _actionHeaderRepository.Init(loggedinUserId);
            _userPreferenceService.Init(loggedinUserId);
            _checkRequestTypeRepository.Init(loggedinUserId);
            _receiptTypeRepository.Init(loggedinUserId);
            _receiptPaymentRepository.Init(loggedinUserId);
            _partyAddressRepository.Init(loggedinUserId);
            _auctionDateRepository.Init(loggedinUserId);
            _mailNumberRepository.Init(loggedinUserId);
            _sheriffRepository.Init(loggedinUserId);
            _caseCheckRequestRepository.Init(loggedinUserId);
            _noteTypeRepository.Init(loggedinUserId);
            _approvalLevelRepository.Init(loggedinUserId);
            _checkRequestQueueRepository.Init(loggedinUserId);
            _checkRequestService.Init(loggedinUserId);
            _accountingLinkRepository.Init(loggedinUserId);
            _logInfoRepository.Init(loggedinUserId);
            _searchService.Init(loggedinUserId);
            _documentRepository.Init(loggedinUserId);
            _reportRepository.Init(loggedinUserId);

            // These fill static lists that are shared across the whole process, not just this
            // instance, so the first Init in the process does the load and later ones reuse it.
            InitCheckRequestTypes();
            InitPartyTypes();
            InitReceiptTypes();
        }
        #region Init Static Values
        private void InitCheckRequestTypes()
        {
            // Reloads only when the list is null or empty; once a non-empty list is loaded it is
            // never refreshed here, so later table changes are not seen through this path.
            if (CheckRequestType.Items == null || CheckRequestType.Items.Count == 0)
            {
                CheckRequestType.Items = _checkRequestTypeRepository.GetAll();
            }
        }
        /// <summary>
        /// Same load-once rule as check request types, applied to the static PartyType.Items list.
        /// </summary>
        private void InitPartyTypes()
        {
            if (PartyType.Items == null || PartyType.Items.Count == 0)
            {
                PartyType.Items = _partyTypeRepository.GetAll();
            }
        }
        /// <summary>
        /// Same load-once rule, applied to the static ReceiptType.Items list.
        /// </summary>
        private void InitReceiptTypes()
        {
            if (ReceiptType.Items == null || ReceiptType.Items.Count == 0)
            {
                ReceiptType.Items = _receiptTypeRepository.GetAll();
            }
        }

        #endregion

        #region Load Case and Receipts

        /// <summary>
        /// Returns null for an unknown id and skips loading. Otherwise it returns the case with
        /// receipts, check requests, ledgers and lookup ids already applied by LoadCase.
        /// </summary>
        public Case GetCaseAndReceiptsById(long id)
        {
            Case item = _caseRepository.ById(id);
            if (item != null)
            {
                LoadCase(item);
            }
            return item;
        }
        /// <summary>
        /// Order matters here: receipts and check requests are attached before UpdateLedgers runs,
        /// and ids and settings are stamped on before online auction data is built from the case.
        /// </summary>
        private void LoadCase(Case caseItem)
        {
            LoadReceipts(caseItem);
            LoadCheckRequests(caseItem);
            // A misc case refreshes its ledgers only when both settings are true. For example,
            // OpenCaseRefreshLedgerBalance true with MiscCaseUpdatesLedgerBalance false passes
            // false. Every other case type uses OpenCaseRefreshLedgerBalance alone.
            if (caseItem.TypeofCase == TheCaseType.Misc)
            {
                caseItem.UpdateLedgers(Setting.MiscCaseUpdatesLedgerBalance && Setting.OpenCaseRefreshLedgerBalance);
            }
            else
            {
                caseItem.UpdateLedgers(Setting.OpenCaseRefreshLedgerBalance);
            }
            SetCaseProgramControlIds(caseItem);
            caseItem.OnlineAuctionData = OnlineAuctionCaseData.GetOnlineAuctionCaseDate(caseItem);
            // A null or DateTime.MinValue date both come out as MinValue here, so surplus is
            // calculated only for cases with no recorded calculation. A case with a real date
            // keeps its stored amounts.
            if (caseItem.SurplusLastCalculatedDate.GetValueOrDefault() == DateTime.MinValue)
            {
                UpdateSurplusAmounts(caseItem);
            }
        }


       
        /// <summary>
        /// Copies status, receipt type, party type, fee and task type ids, plus many settings, onto
        /// the case so that later logic can read them from the entity without querying again.
        /// </summary>
        private void SetCaseProgramControlIds(Case caseItem)
        {
            // Pulled is optional: if no status has that program control, StatIdForPulled is left
            // as it was.
            Status pulledStatus = GetStatusByProgramControl(StatusProgramControl.Pulled);
            if (pulledStatus != null)
            {
                caseItem.StatIdForPulled = pulledStatus.Id;
            }


            // Redeemed and LOLA statuses must exist, because their Id is read with no null check.
            caseItem.StatIdForRedeem = GetStatusByProgramControl(StatusProgramControl.Redeemed).Id;
            caseItem.StatIdForLOLA = GetStatusByProgramControl(StatusProgramControl.LOLA).Id;

            caseItem.StatusList = _statusRepository.GetAll();
            // Program controls are matched against lowercase keys; for example,
            // "BuyerAuctionDeposit".ToLower() gives "buyerauctiondeposit". The deposit, payment
            // and re-advertising receipt types must all exist, since .Id is read directly on the
            // FirstOrDefault result.
            caseItem.ReceiptTypeForDeposit = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "BuyerAuctionDeposit".ToLower()).Id;
            caseItem.ReceiptTypeForPayment = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "BuyerAuctionPayment".ToLower()).Id;
            caseItem.ReceiptTypeForReAdvertise = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "ApplicantReAdvertisingBill".ToLower()).Id;

            // Applicant, bidder, new owner and owner party types are required in the same way,
            // since their Id is read directly.
            caseItem.PartyTypeForApplicant = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "applicant").Id;
            caseItem.PartyTypeForBidder = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "bidder").Id;
            caseItem.PartyTypeForNewOwner = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "newowner").Id;
            caseItem.PartyTypeForOwner = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "owner").Id;
            // Occupant, contiguous-owner and cert-holder party types are optional: each is looked
            // up once to test for it and again to read its Id, and the case field is left unset
            // when the type is absent.
            if(_partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "occupant") != null)
                caseItem.PartyTypeForOccupant = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "occupant").Id;
            if(_partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "contigowner") !=null )
                caseItem.PartyTypeForContigOwner = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "contigowner").Id;
            if(_partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "certholder") != null)
                caseItem.PartyTypeForCertHolder = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "certholder").Id;

            // Post office and clerk party types are required, like applicant and owner.
            caseItem.PartyTypeForPostOffice = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "postoffice").Id;
            caseItem.PartyTypeForClerk = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "clerk").Id;


            // Values are copied from Setting so the case carries its own copy of the local sheriff
            // id, the interest month choice, the redemption rule and the online auction timing.
            caseItem.LocalSheriffId = Setting.Getlocalsheriffid();
            caseItem.ReAdvertisingFeeInterestMonthChoice = Setting.GetReAdvertisingFeeInterestMonthChoice();

            // Reads the static FeeCalculation.Fees list, which must already contain
            // "auctiondeposit" and "bidcredit" entries; otherwise .Id is read on null.
            caseItem.ReAdvertiseDepositFeeID = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.CompareValue() == "auctiondeposit").Id;

            caseItem.ReAdvertiseBidCreditFeeID = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.CompareValue() == "bidcredit").Id;

            caseItem.RedemptionAmountRule = Setting.GetRedemptionAmountRule();

            caseItem.WaitForFirstAddDateToSendToOnlineAuction = Setting.GetWaitForFirstAddDateToSendToOnlineAuction();

            // The seven per-line flags and the total-certified flag are copied one by one, so
            // adding a line means adding both a setting and a case property here.
            caseItem.DisburseCountyHeldLine1ToTaxCollector = Setting.DisburseCountyHeldLine1ToTaxCollector;
            caseItem.DisburseCountyHeldLine2ToTaxCollector = Setting.DisburseCountyHeldLine2ToTaxCollector;
            caseItem.DisburseCountyHeldLine3ToTaxCollector = Setting.DisburseCountyHeldLine3ToTaxCollector;
            caseItem.DisburseCountyHeldLine4ToTaxCollector = Setting.DisburseCountyHeldLine4ToTaxCollector;
            caseItem.DisburseCountyHeldLine5ToTaxCollector = Setting.DisburseCountyHeldLine5ToTaxCollector;
            caseItem.DisburseCountyHeldLine6ToTaxCollector = Setting.DisburseCountyHeldLine6ToTaxCollector;
            caseItem.DisburseCountyHeldLine7ToTaxCollector = Setting.DisburseCountyHeldLine7ToTaxCollector;
            caseItem.DisburseCountyHeldTotalCertifiedToTaxCollector = Setting.DisburseCountyHeldTotalCertifiedToTaxCollector;

            // The redeem task type is optional; when it is missing, RedemptionTaskTypeID keeps its
            // current value.
            if (_taskTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "redeemtask") != null)
            {
                caseItem.RedemptionTaskTypeID = _taskTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "redeemtask").Id;
            }

            // A null StatusId becomes a lookup of id 0. If no status is found,
            // StatusProgramControl is left unchanged rather than cleared.
            Status status = _statusRepository.ById(caseItem.StatusId.GetValueOrDefault());
            if (status != null)
            {
                caseItem.StatusProgramControl = status.ProgramControl;
            }

        }

        /// <summary>
        /// Replaces the address's mail numbers with the list from the accounting repository, then
        /// fills each one's AuctionDate from its auction date record. The returned list must not be
        /// null, because it is enumerated directly.
        /// </summary>
        public void LoadMailNumbers(PartyAddress pa)
        {
            pa.MailNumbers = _accountingRepository.GetMailNumbers(pa.Id);
            AuctionDate ad = null;
            foreach (MailNumber mn in pa.MailNumbers)
            {
                if (mn != null)
                {
                    // Null entries, ids of 0 or less, and ids with no matching auction date record
                    // keep their existing AuctionDate. A record with no sale date writes the
                    // default DateTime value.
                    if (mn.AuctonDateId.GetValueOrDefault() > 0)
                    {
                        ad = this._auctionDateRepository.ById(mn.AuctonDateId.GetValueOrDefault());
                        if (ad != null)
                        {
                            mn.AuctionDate = ad.AuctionSaleDate.GetValueOrDefault();
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the full case, rebuilds a new entity from its CaseDTO, and runs LoadCase on that
        /// new entity. Receipts, ledgers and lookup ids are therefore set directly on the object
        /// that is returned, and LoadCase runs twice per call.
        /// </summary>
        private Case GetCaseFromInsideService(long id)
        {
            Case caseItem = GetCaseAndReceiptsById(id);
            CaseDTO caseDTO = CaseDTO.GetDTOFromDomainEntity(caseItem);
            caseItem = CaseDTO.GetDomainEntityFromDTO(caseDTO);

            LoadCase(caseItem);
            return caseItem;
        }
        /// <summary>
        /// Recomputes the sheriff fee whenever the posting flag is re-evaluated. A null flag counts
        /// as off, which sets the fee to 0. UpdateFees runs after the fee is set in both branches,
        /// so totals reflect the new value.
        /// </summary>
        private void CaseSheriffPostingChanged(Case caseItem)
        {
            if (caseItem.SheriffPosting.GetValueOrDefault(false))
            {
                Sheriff sheriff = _sheriffRepository.ById(Setting.Getlocalsheriffid());
                if (sheriff == null)
                {
                    caseItem.SheriffFee = 0;
                }
                else
                {
                    // The fee is the local sheriff's default cost times the number of buildings to
                    // post. For example, a DefaultCost of 40 with 3 buildings gives 120. A null
                    // DefaultCost counts as 0.
                    caseItem.SheriffFee = sheriff.DefaultCost.GetValueOrDefault() * caseItem.BuildingsToPost;
                }
                caseItem.UpdateFees();
                // Called even when no sheriff record is found, in which case AddSheriff adds
                // nothing. Each call with posting on adds another sheriff party; nothing here
                // checks for one already on the case.
                AddSheriff(caseItem, sheriff);
            }
            else
            {
                caseItem.SheriffFee = 0;
                caseItem.UpdateFees();
            }

        }
        /// <summary>
        /// Builds a business party from the sheriff record and attaches it, plus one new address,
        /// to the case. A party type with program control "sheriff" must exist, because its Id is
        /// read directly. Does nothing when sheriff is null.
        /// </summary>
        private void AddSheriff(Case caseItem, Sheriff sheriff)
        {
            Party sheriffParty = null;
            PartyAddress sheriffPartyAddress = null;
            PartyType sheriffPartyType = _partyTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "sheriff");

            if (sheriff != null)
            {
                sheriffParty = Party.CreateNew();
                sheriffParty.SheriffId = sheriff.Id;
                // The party is added to the case before its fields are filled; the fields set
                // afterwards land on the same object held in caseItem.Parties.
                caseItem.Parties.Add(sheriffParty);
                sheriffParty.PartyTypeId = sheriffPartyType.Id;
                sheriffParty.PartyLookupId = 0;
                // Text fields are trimmed with NullSafeTrim and uppercased. Phone and fax are
                // copied as they are, and TaxNumber is set to an empty string.
                sheriffParty.Address1 = sheriff.Address1.NullSafeTrim().ToUpper();
                sheriffParty.Address2 = sheriff.Address2.NullSafeTrim().ToUpper();
                sheriffParty.Business = true;
                sheriffParty.CareOf = sheriff.AttentionTo.NullSafeTrim().ToUpper();
                sheriffParty.City = sheriff.City.NullSafeTrim().ToUpper();
                sheriffParty.Email = sheriff.Email.NullSafeTrim().ToUpper();
                sheriffParty.Fax = sheriff.Fax;
                sheriffParty.PartyName = sheriff.SheriffName.NullSafeTrim().ToUpper();
                sheriffParty.Phone = sheriff.Phone;
                sheriffParty.State = sheriff.State.NullSafeTrim().ToUpper();
                sheriffParty.TaxNumber = "";
                sheriffParty.Zip = sheriff.Zip.NullSafeTrim().ToUpper();

                // The sheriff's address is written both to the party's own fields and to a
                // PartyAddress created against this case, with Country set to an empty string.
                sheriffPartyAddress = PartyAddress.CreateNew(caseItem);
                sheriffParty.PartyAddresses.Add(sheriffPartyAddress);
                sheriffPartyAddress.Address1 = sheriff.Address1.NullSafeTrim().ToUpper();
                sheriffPartyAddress.Address2 = sheriff.Address2.NullSafeTrim().ToUpper();
                sheriffPartyAddress.City = sheriff.City.NullSafeTrim().ToUpper();
                sheriffPartyAddress.State = sheriff.State.NullSafeTrim().ToUpper();
                sheriffPartyAddress.Zip = sheriff.Zip.NullSafeTrim().ToUpper();
                sheriffPartyAddress.Country = "";

            }
        }


        #region Legacy methods from Global.asax
        /// <summary>
        /// Each legacy entry point forwards to CreateNewCase(string, int) with a fixed code: 2 for
        /// misc, 1 for escrow, and 0 for the plain overloads.
        /// </summary>
        public Case CreateNewMiscCase(string caseNumber)
        {
            return CreateNewCase(caseNumber, 2);
        }
        public Case CreateNewEscrowCase(string caseNumber)
        {
            return CreateNewCase(caseNumber, 1);
        }
        /// <summary>
        /// With no argument, an empty string is passed as the case number, and the call ends up
        /// using code 0.
        /// </summary>
        public Case CreateNewCase()
        {
            return CreateNewCase("");
        }
        public Case CreateNewCase(string caseNumber)
        {
            return CreateNewCase(caseNumber, 0);
        }
        #endregion

    }
}
