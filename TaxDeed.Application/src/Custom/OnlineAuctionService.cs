/*
 * Connects tax deed cases to an online auction provider. It sends eligible cases out, and turns
 * the provider's deposit, auction result and payment records into case changes plus receipt
 * posting parameters. Init must run first, because it passes the logged-in user id to every
 * repository and service the class holds. Settings are read once into a lazily built Retriever,
 * and the provider object is picked from a setting on first use and then reused. The three
 * apply/update methods each find or create the bidder's lookup record, add parties to the case,
 * save it, and return a ReceiptPostParams for the caller to post, or null when nothing is to be
 * posted.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Application.CRUD;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Annotate;
using TaxDeed.Infrastructure.Repositories.Auction;

namespace TaxDeed.Application.Custom
{
    /// <summary>
    /// Holds per-instance state: the user id, the cached settings Retriever and the cached
    /// provider. Calling Init again with another user does not clear the cached settings or
    /// provider.
    /// </summary>
    public class OnlineAuctionService: IOnlineAuctionService
    {
        /// <summary>
        /// Dependencies are assigned only in the constructor. Init re-initialises each of them with
        /// the user id before any work is done.
        /// </summary>
        private IOnlineAuctionRepository _onlineAuctionRepository;
        private ISettingRepository _settingRepository;
        private ICaseManagementService _caseManagementService;
        private IPartyManagementService _partyManagementService;
        private IPaymentTypeRepository _paymentTypeRepository;
        private ICaseAuctionDateService _caseAuctionDateService;
        private IReceiptTypeRepository _receiptTypeRepository;
        /// <summary>
        /// Stores each dependency without a null check, so a null argument only fails when that
        /// member is first used, usually inside Init.
        /// </summary>
        public OnlineAuctionService(IOnlineAuctionRepository onlineAuctionRepository,
            ISettingRepository settingRepository,
            ICaseManagementService caseManagementService,
            IPartyManagementService partyManagementService,
            IPaymentTypeRepository paymentTypeRepository,
            ICaseAuctionDateService caseAuctionDateService,
            IReceiptTypeRepository receiptTypeRepository,
            ISearchService searchService,
            ILogInfoRepository logInfoRepository,
            IUserPreferenceManagementService userPreferenceManagementService)
        {
            _onlineAuctionRepository = onlineAuctionRepository;
            _settingRepository = settingRepository;
            _caseManagementService = caseManagementService;
            _partyManagementService = partyManagementService;
            _paymentTypeRepository = paymentTypeRepository;
            _caseAuctionDateService = caseAuctionDateService;
            _receiptTypeRepository = receiptTypeRepository;
            _searchService = searchService;
            _logInfoRepository = logInfoRepository;
            _userPreferenceManagementService = userPreferenceManagementService;
        }

        /// <summary>
        /// These three are private auto-properties rather than fields but are used the same way.
        /// They are filled by the constructor above even though they are declared after it.
        /// </summary>
        private ISearchService _searchService { get; set; }
        private ILogInfoRepository _logInfoRepository { get; set; }
        private IUserPreferenceManagementService _userPreferenceManagementService { get; set; }

        private long _loggedinUserId;
        /// <summary>
        /// Must be called before any other method, since every repository and service here is
        /// initialised with the user id at this point. Only the case management service receives
        /// serviceEndPoint.
        /// </summary>
        public void Init(long loggedinUserId, string serviceEndPoint) 
        {
            _loggedinUserId = loggedinUserId;
            _onlineAuctionRepository.Init(loggedinUserId);
            _settingRepository.Init(loggedinUserId);
            _caseManagementService.Init(loggedinUserId, serviceEndPoint);
            _partyManagementService.Init(loggedinUserId);
            _paymentTypeRepository.Init(loggedinUserId);
            _caseAuctionDateService.Init(loggedinUserId);
            _receiptTypeRepository.Init(loggedinUserId);
            _searchService.Init(loggedinUserId);
            _logInfoRepository.Init(loggedinUserId);
            _userPreferenceManagementService.Init(loggedinUserId);
        }

        /// <summary>
        /// Stays null until Setting is first read; after that it is the single settings source for
        /// this instance.
        /// </summary>
        private Retriever _retriever;
        public Retriever Setting
        {
            get
            {
                // Loads every setting from the repository once per service instance. A setting
                // changed in the store afterwards is not seen by this instance.
                if (_retriever == null)
                {
                    _retriever = new Retriever(_settingRepository.GetAll());
                }
                return _retriever;
            }
        }

        /// <summary>
        /// Cached provider chosen from the online auction provider setting. Every provider-facing
        /// method in this class goes through the property below.
        /// </summary>
        private IOnlineAuctionProvider _onlineAuctionProvider;
        private IOnlineAuctionProvider OnlineAuctionProvider
        {
            get
            {
                if (_onlineAuctionProvider == null)
                {
                    // The setting, as returned by CompareValue, is matched against the two known
                    // provider labels. Any other value leaves the field null, so the Init call
                    // that follows throws a NullReferenceException.
                    switch (Setting.GetOnlineAuctionProvider().CompareValue())
                    {
                        case "renretia":
                            _onlineAuctionProvider = new RenreTiaProvider();
                            break;
                        case "grantstreet":
                            _onlineAuctionProvider = new GrantStreetProvider();
                            break;
                    }
                    // Runs once per instance because of the null check, and hands the provider the
                    // cached settings and the log repository.
                    _onlineAuctionProvider.Init(Setting, _logInfoRepository);
                }
                return _onlineAuctionProvider;
            }
        }

        /// <summary>
        /// Searches by case number exactly as given and loads the case only when the search returns
        /// exactly one hit. Zero hits, or two or more matching cases, both give null.
        /// </summary>
        public Case GetCaseAndReceiptsByCaseNumber(string caseNumber)
        {
            TaxDeed.Domain.Entities.SearchFilter filter = new TaxDeed.Domain.Entities.SearchFilter();

            filter.SearchType = TaxDeed.Domain.Entities.SearchTypeEnum.CaseNumber;
            filter.CaseNumber = caseNumber;
            // Formatting is switched off so the number from the auction data is matched as it
            // stands, not reshaped into the local case number pattern.
            filter.FormatCaseNumberForSearch = false; //Don't allow Case Number Formatting

            List<SearchResult> results = _searchService.GetSearchResults(filter);
            if (results.Count == 1)
            {
                return GetCaseAndReceiptsById(results[0].CaseId);
            }

            return null;
        }
        /// <summary>
        /// Pass-through to case management, which loads the case together with its receipts.
        /// </summary>
        public Case GetCaseAndReceiptsById(long Id)
        {
            return _caseManagementService.GetCaseAndReceiptsById(Id);
        }
        public Case CreateNewEscrowCase(string caseNumber)
        {
            return _caseManagementService.CreateNewEscrowCase(caseNumber);
        }

        /// <summary>
        /// Case ids come back exactly as the repository selects them. Callers load each case and
        /// hand it to SubmitCase.
        /// </summary>
        public List<long> GetCasesToSubmit()
        {
            return _onlineAuctionRepository.GetCasesToSubmit();
        }

        /// <summary>
        /// Case ids that the repository marks as waiting to receive auction data.
        /// </summary>
        public List<long> GetCaseToReceive()
        {
            return _onlineAuctionRepository.GetCaseToReceive();
        }

        /// <summary>
        /// Two gates can hold a case back, and each logs a message before returning without saving.
        /// Past both gates, the case is submitted to the provider, an XML copy is archived to the
        /// outbox, and the case is saved.
        /// </summary>
        public void SubmitCase(Case caseInfo)
        {
            foreach (var cad in caseInfo.CaseAuctionDates)
            {
                // Only the auction date rows for the case's current auction date are checked. A
                // null on either side compares as 0, so a case with no auction date matches rows
                // that also have none.
                if (cad.AuctionDateId.GetValueOrDefault() == caseInfo.AuctionDateId.GetValueOrDefault())
                {
                    DateTime now = DateTime.Now;
                    // A missing first advertising date becomes DateTime.MinValue, so now <
                    // MinValue is false and a missing date never holds the case back. With a date
                    // still in the future and the setting on, submission waits until that date has
                    // passed.
                    if (now < cad.AdvertisingDate1.GetValueOrDefault() && Setting.GetWaitForFirstAddDateToSendToOnlineAuction())
                    {
                        this.WriteToTaxDeedOnlineAuctionLog("Submit Cases - Case # " + caseInfo.CaseNumber + " - Waiting to submit case until after first advertising date: "
                            + cad.AdvertisingDate1.GetValueOrDefault().ToString("MM/dd/yyyy"), true);
                        return; 
                    }
                }
            }
            // Second gate: the case is held until at least one posted receipt of the applicant
            // bill type exists on it.
            if (Setting.WaitForApplicantBillReceiptToSendToOnlineAuction)
            {
                // FirstOrDefault(...).Id throws a NullReferenceException if no receipt type has
                // this program control, so that receipt type must exist whenever this setting is
                // on.
                long appBillID = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "applicantbill").Id;
                if (caseInfo.CaseReceipts.Count(t => t.Receipt.ReceiptTypeId.GetValueOrDefault() == appBillID && t.Receipt.IsPosted()) <= 0)
                {
                    this.WriteToTaxDeedOnlineAuctionLog("Submit Cases - Case # " + caseInfo.CaseNumber + " - waiting for Applicant Bill to get Receipted.", true);
                    return;
                }
            }

            // The provider call comes first, so if it throws, nothing is archived and the case is
            // not saved.
            OnlineAuctionProvider.Submit(caseInfo);

            OnlineAuctionCaseData outCase = OnlineAuctionCaseData.GetOnlineAuctionCaseDate(caseInfo);
            // The setting is normalised with NullSafeTrimToLower here. Only the two known labels
            // write an archive copy, and any other value skips straight to the save.
            switch (Setting.GetOnlineAuctionProvider().NullSafeTrimToLower())
            {
                case "grantstreet":
                    // The outbox writer appends a timestamp and .txt to this prefix, giving a name
                    // like CasesSubmited\TaxSmart_<case>.xml_yyyy-MM-dd HH-mm-ss-fff.txt.
                    this.WriteDataToOutBox(outCase.ToXMLForGrantStreet(), @"CasesSubmited\TaxSmart_" + caseInfo.FileSafeCaseNumber + ".xml");
                    break;
                case "renretia":
                    this.WriteDataToOutBox(outCase.ToXMLForRenreTia(), @"CasesSubmited\TaxSmart_" + caseInfo.FileSafeCaseNumber + ".xml");
                    break;
                default:
                    break;
            }
            
            // Persists the case after submission and archiving. The early returns above skip this
            // save entirely.
            _caseManagementService.Save(caseInfo);
        }

        /// <summary>
        /// The first call to any of these three provider reads creates the provider from settings
        /// if it does not exist yet.
        /// </summary>
        public List<OnlineAuctionResultData> GetAuctionResults()
        {
            return OnlineAuctionProvider.GetAuctionResults();
        }

        public List<OnlineAuctionPaymentData> GetPaymentFiles()
        {
            return OnlineAuctionProvider.GetPaymentFiles();
        }
        public List<OnlineAuctionDeposit> GetDepositFiles()
        {
            return OnlineAuctionProvider.GetDepositFiles();
        }

        /// <summary>
        /// Records a bidder's escrow deposit on a case. It resolves the payment type, rejects
        /// duplicate deposits, swaps in a fresh bidder party, runs the escrow deposit action, sets
        /// the refund fee to the amount and saves the case. It then returns an unposted receipt for
        /// the caller to post.
        /// </summary>
        public ReceiptPostParams ApplyDeposit(Case caseInfo, OnlineAuctionDeposit depositData)
        {
            // "An acceptable maximum negative balance could be applied in settings, like -1,000,000 or less"
            int acceptableMinimumNegativeBalance = -1000000000;
            // Linear scan of every payment type; the first one whose online auction code matches
            // the deposit's pay type wins.
            PaymentType paymentType = null;
            foreach (PaymentType pmnttp in _paymentTypeRepository.GetAll())
            {
                if (pmnttp.OnlineAuctionCode.CompareValue() == depositData.PayType.CompareValue())
                {
                    paymentType = pmnttp;
                    break;
                }
            }
            // A matching type with Id 0 counts as not found, the same as no match at all.
            if (paymentType == null || paymentType.Id == 0)
            {
                throw new Exception("ApplyDeposit - Deposit Payment Type=" + depositData.PayType + " NOT Found");
            }

            // Skipped payment types return null before any case change, duplicate check or save.
            // The caller therefore gets no receipt and the case stays untouched.
            if (paymentType.OnlineAuctionSkip == true)
            {
                return null;
            }

            // Throws a NullReferenceException if no receipt type uses the escrow deposit program
            // control.
            long escrowDepositReceiptTypeId = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "escrowdeposit").Id;

            // The duplicate check uses bidder number plus authorisation number and runs before the
            // case is modified, so a repeated deposit leaves the case unchanged.
            if (_onlineAuctionRepository.DepositExists(depositData.BidderNumber, depositData.AuthNum))
            {
                throw new Exception("ApplyDeposit - Deposit Already Exists: " + depositData.BidderInfo() + " Reference Number = " + depositData.AuthNum);
            }

            // Only the most recently added bidder-type party is removed, and earlier bidder
            // parties stay. The deposit is then recorded against a newly built party.
            Party party = caseInfo.Parties.LastOrDefault(t => t.PartyTypeId.GetValueOrDefault() == caseInfo.PartyTypeForBidder);
            PartyAddress partyAddress = null;

            if (party!= null) caseInfo.Parties.Remove(party);

            party = null;

            PartyLookup partyLookup = null;
            // The bidder number, trimmed, is looked up either as an internal id or as an auction
            // id, depending on this setting.
            if (this.Setting.OnlineAuctionLookupBidderByInternalID)
            {
                partyLookup = this._partyManagementService.GetById(depositData.BidderNumber.NullSafeTrim());
            } else
            {
                partyLookup = this._partyManagementService.GetByAuctionId(depositData.BidderNumber.NullSafeTrim());
            }
            // When no lookup exists, a new one is created from the deposit's contact data,
            // uppercased, with escrow allowed down to the floor above. The new party below copies
            // partyLookup.Id as it stands after Add.
            if (partyLookup == null || partyLookup.Id == 0)
            {
                partyLookup = PartyLookup.CreateNew();
                partyLookup.CanEscrowPayment = true;
                partyLookup.MinAllowedEscrowBalance = acceptableMinimumNegativeBalance;
                partyLookup.PartyTypeId = caseInfo.PartyTypeForBidder;
                partyLookup.PartyName = depositData.Name.NullSafeTrim().ToUpper();
                partyLookup.Address1 = depositData.Street.NullSafeTrim().ToUpper();
                partyLookup.City = depositData.City.NullSafeTrim().ToUpper();
                partyLookup.State = depositData.State.NullSafeTrim().ToUpper();
                partyLookup.Zip = depositData.Zip.NullSafeTrim().ToUpper();
                partyLookup.Phone = depositData.PhoneNumber.NullSafeTrim().ToUpper();
                partyLookup.OnLineAuctionNumber = depositData.BidderNumber.NullSafeTrim();
                _partyManagementService.Add(partyLookup);
            }

            // The case party copies identity, bad-check flag and address from the lookup rather
            // than from the deposit file, so an existing lookup's stored details take precedence.
            party = Party.CreateNew();
            party.PartyLookupId = partyLookup.Id;
            party.OnLineAuctionNumber = partyLookup.OnLineAuctionNumber;
            party.PartyTypeId = caseInfo.PartyTypeForBidder;
            party.BadCheck = partyLookup.BadCheck;
            party.PartyName = partyLookup.PartyName;
            party.Phone = partyLookup.Phone;
            party.Address1 = partyLookup.Address1;
            party.City = partyLookup.City;
            party.State = partyLookup.State;
            party.Zip = partyLookup.Zip;
            caseInfo.Parties.Add(party);

            // The address is created against the case and attached to the party before its fields
            // are filled.
            partyAddress = PartyAddress.CreateNew(caseInfo);
            party.PartyAddresses.Add(partyAddress);
            partyAddress.Address1 = partyLookup.Address1;
            partyAddress.City = partyLookup.City;
            partyAddress.State = partyLookup.State;
            partyAddress.Zip = partyLookup.Zip;


            // Order matters here: the escrow deposit action runs, then the refund fee is set to
            // the deposit amount, and only then is the case saved. The fee update and action both
            // land in that single save.
            _caseManagementService.PerformAction(caseInfo, "escrowdeposit", true);
            caseInfo.UpdateFee("ESCROWDEPOSITREFUNDFEE", depositData.Amount);

            _caseManagementService.Save(caseInfo);

            // Saving happens before party.Id is read for the case receipt, and the party's first
            // address supplies the receipt's address fields.
            partyAddress = party.PartyAddresses.ElementAt(0);

            Receipt receipt = _caseManagementService.CreateReceipt();
            receipt.ReceiptTypeId = escrowDepositReceiptTypeId;

            CaseReceipt cr = _caseManagementService.CreateCaseReceipt(caseInfo, receipt);
            cr.PartyId = party.Id;
            cr.Receipt.ReceiptName = party.PartyName;
            cr.Receipt.Address1 = partyAddress.Address1;
            cr.Receipt.Address2 = partyAddress.Address2;
            cr.Receipt.City = partyAddress.City;
            cr.Receipt.State = partyAddress.State;
            cr.Receipt.Zip = partyAddress.Zip;
            cr.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();

            // One payment carries the whole deposit amount. Its reference number is cut to the
            // first 100 characters by Left.
            ReceiptPayment payment = ReceiptPayment.CreateNew();
            payment.PaymentTypeId = paymentType.Id;
            payment.GLNumberId = paymentType.GLNumberId;
            payment.PaymentAmount = depositData.Amount;
            payment.ReferenceNumber = depositData.AuthNum.Left(100);
            receipt.ReceiptPayments.Add(payment);

            // Posting uses the online auction location and cashier user from settings with a GL
            // insert and no post date override. This method only builds the parameters and never
            // posts them.
            ReceiptPostParams receiptPostParams = new ReceiptPostParams();
            receiptPostParams.Location = this.Setting.GetOnlineAuctionLocation();
            receiptPostParams.Receipt = receipt;
            receiptPostParams.LoggedInUser = this.Setting.GetOnlineAuctionCashierUserID();
            receiptPostParams.GLOperation = ReceiptGLOperation.Insert;
            receiptPostParams.Cases.Add(caseInfo);
            receiptPostParams.PostDateOverride = PostDateOverride.CreateNewNotOverriden();

            return receiptPostParams;

        }

        /// <summary>
        /// Applies one auction result to an auction date row. With no bid, only the no-bids flag is
        /// set and null is returned. With a bid, the row gets bidder, new owner, price and deposit
        /// data. Unless the case is set to review first, the method also adds parties, updates high
        /// bid and fees, saves, and returns an unposted deposit receipt.
        /// </summary>
        public ReceiptPostParams UpdateCaseWithAuctionResults(Case caseInfo,  CaseAuctionDate cad, CaseResult caseResult)
        {

            // "An acceptable maximum negative balance could be applied in settings, like -1,000,000 or less"
            int acceptableMinimumNegativeBalance = -1000000000;

            PartyLookup partyLookup = null;

            if (!caseResult.NoBid)
            {
                // The receipt type id is looked up only in the bid branch. A missing buyer auction
                // deposit type throws a NullReferenceException.
                long auctionDepositReceiptTypeId = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "buyerauctiondeposit").Id;
                foreach (CaseReceipt cr in caseInfo.CaseReceipts)
                {
                    // A posted deposit receipt whose party has the same auction number as this
                    // result means the result was already applied, so the method throws before
                    // anything is changed.
                    if (cr.Receipt.ReceiptTypeId == auctionDepositReceiptTypeId && cr.Receipt.IsPosted())
                    {
                        Party p = caseInfo.Parties.FirstOrDefault(t => t.Id == cr.PartyId);
                        if (p != null && p.OnLineAuctionNumber.CompareValue() == caseResult.BidderNumber.CompareValue())
                        {
                            throw new Exception("UpdateCaseWithAuctionResults - Posted Deposit Receipt Already Exists in CaseId= " + caseInfo.Id + " Case #: " +
                                caseInfo.CaseNumber + " for the Bidder in this file: " + caseResult.SourceKey + " \n" + caseResult.SourceData);
                        }
                    }
                }

                // A blank state defaults to FL before it is copied to the lookup and to the
                // auction date row.
                if (string.IsNullOrWhiteSpace(caseResult.State))
                {
                    caseResult.State = "FL";
                }

                // The bidder lookup is found or created the same way as in ApplyDeposit. This is
                // the only one of the three methods that also fills Code, using the name cut to
                // 255 characters.
                if (this.Setting.OnlineAuctionLookupBidderByInternalID)
                {
                    partyLookup = this._partyManagementService.GetById(caseResult.BidderNumber.NullSafeTrim());
                }
                else
                {
                    partyLookup = this._partyManagementService.GetByAuctionId(caseResult.BidderNumber.NullSafeTrim());
                }
                if (partyLookup == null || partyLookup.Id == 0)
                {
                    partyLookup = PartyLookup.CreateNew();
                    partyLookup.CanEscrowPayment = true;
                    partyLookup.MinAllowedEscrowBalance = acceptableMinimumNegativeBalance;
                    partyLookup.PartyTypeId = caseInfo.PartyTypeForBidder;
                    partyLookup.PartyName = caseResult.Bidder.NullSafeTrim().ToUpper();
                    partyLookup.Code = partyLookup.PartyName.Left(255);
                    partyLookup.Address1 = caseResult.Street.NullSafeTrim().ToUpper();
                    partyLookup.City = caseResult.City.NullSafeTrim().ToUpper();
                    partyLookup.State = caseResult.State.NullSafeTrim().ToUpper();
                    partyLookup.Zip = caseResult.Zip.NullSafeTrim().ToUpper();
                    partyLookup.Phone = caseResult.PhoneNumber.NullSafeTrim().ToUpper();
                    partyLookup.OnLineAuctionNumber = caseResult.BidderNumber.NullSafeTrim();
                    _partyManagementService.Add(partyLookup);
                }
                
                cad.BidderName = caseResult.Bidder.NullSafeTrim().ToUpper();
                cad.BidderAddress1 = caseResult.Street.NullSafeTrim().ToUpper();
                // The lookup id is stored as text in the second bidder address field and read back
                // with TryParse further down. For example, lookup id 5821 is stored as "5821" and
                // parsed back to 5821; text that does not parse gives 0.
                cad.BidderAddress2 = partyLookup.Id.ToString();
                cad.BidderCity = caseResult.City.NullSafeTrim().ToUpper();
                cad.BidderState = caseResult.State.NullSafeTrim().ToUpper();
                cad.BidderZip = caseResult.Zip.NullSafeTrim().ToUpper();
                cad.BidderPhone = caseResult.PhoneNumber.NullSafeTrim().ToUpper();
                cad.NewOwnerName = caseResult.NewOwnerName.NullSafeTrim().ToUpper();
                cad.NewOwnerAddress1 = caseResult.NewOwnerStreet.NullSafeTrim().ToUpper();
                // Left empty, so the TryParse on the new owner side fails and the new owner party
                // gets PartyLookupId 0.
                cad.NewOwnerAddress2 = "";
                cad.NewOwnerCity = caseResult.NewOwnerCity.NullSafeTrim().ToUpper();
                cad.NewOwnerState = caseResult.NewOwnerState.NullSafeTrim().ToUpper();
                cad.NewOwnerZip = caseResult.NewOwnerZip.NullSafeTrim().ToUpper();
                cad.NewOwnerPhone = caseResult.NewOwnerPhoneNumber.NullSafeTrim().ToUpper();
                cad.BidderBid = caseResult.SalePrice;
                cad.BidderDeposit = caseResult.Deposit;
                cad.NoBids = caseResult.NoBid;//If caseResult.NoBid = false then this should already be false
                // The full result is stored as XML on the row alongside the individual fields.
                cad.DepositPaymentBreakdown = caseResult.ToXML();

                // FirstOrDefault(...).Id throws a NullReferenceException when no payment type
                // matches the setting. The check below only catches a matching type whose Id is 0
                // or less.
                long auctionPaymentTypeId = _paymentTypeRepository.GetAll().FirstOrDefault(t => t.OnlineAuctionCode.CompareValue() == Setting.GetAuctionPaymentType().CompareValue()).Id;
                if (auctionPaymentTypeId <= 0)
                {
                    throw new Exception("UpdateCaseWithAuctionResults - Auction Payment Setting:" + Setting.GetAuctionPaymentType() + " NOT Found or has zero value");
                }

                cad.PaymentTypeId = auctionPaymentTypeId;

                // With review first set, the row keeps its bidder data and payment type but no
                // parties, fees, save or receipt are made, and the method falls through to return
                // null.
                if (!caseInfo.AuctionReviewFirst)//We won't automatically make all of these changes to the Case if the Review First setting is checked
                {
                    long partyLookupId = 0;
                    Party winningBidPaidInFull = Party.CreateNew();
                    partyLookupId = 0;
                    // partyLookupId is reset before each TryParse so a failed parse always leaves
                    // 0.
                    long.TryParse(cad.BidderAddress2, out partyLookupId);
                    winningBidPaidInFull.PartyLookupId = partyLookupId;
                    // The bidder party takes its auction number and bad-check flag from the
                    // lookup, and its name and address from the auction date row.
                    winningBidPaidInFull.OnLineAuctionNumber = partyLookup.OnLineAuctionNumber;
                    winningBidPaidInFull.PartyTypeId = caseInfo.PartyTypeForBidder;
                    winningBidPaidInFull.BadCheck = partyLookup.BadCheck;
                    winningBidPaidInFull.PartyName = cad.BidderName;
                    winningBidPaidInFull.Phone = cad.BidderPhone;
                    winningBidPaidInFull.Address1 = cad.BidderAddress1;
                    winningBidPaidInFull.City = cad.BidderCity;
                    winningBidPaidInFull.State = cad.BidderState;
                    winningBidPaidInFull.Zip = cad.BidderZip;
                    caseInfo.Parties.Add(winningBidPaidInFull);

                    PartyAddress partyAddress = PartyAddress.CreateNew(caseInfo);
                    winningBidPaidInFull.PartyAddresses.Add(partyAddress);
                    partyAddress.Address1 = cad.BidderAddress1;
                    partyAddress.City = cad.BidderCity;
                    partyAddress.State = cad.BidderState;
                    partyAddress.Zip = cad.BidderZip;

                    // A new owner party is added only when the result carried a new owner name.
                    if (!cad.NewOwnerName.IsEmpty())
                    {
                        Party newOwner = Party.CreateNew();
                        partyLookupId = 0;
                        long.TryParse(cad.NewOwnerAddress2, out partyLookupId);
                        newOwner.PartyLookupId = partyLookupId;
                        newOwner.OnLineAuctionNumber = "";
                        newOwner.PartyTypeId = caseInfo.PartyTypeForNewOwner;
                        newOwner.PartyName = cad.NewOwnerName;
                        newOwner.Phone = cad.NewOwnerPhone;
                        newOwner.Address1 = cad.NewOwnerAddress1;
                        newOwner.City = cad.NewOwnerCity;
                        newOwner.State = cad.NewOwnerState;
                        newOwner.Zip = cad.NewOwnerZip;
                        caseInfo.Parties.Add(newOwner);

                        PartyAddress partyAddress1 = PartyAddress.CreateNew(caseInfo);
                        newOwner.PartyAddresses.Add(partyAddress1);
                        partyAddress1.Address1 = cad.NewOwnerAddress1;
                        partyAddress1.City = cad.NewOwnerCity;
                        partyAddress1.State = cad.NewOwnerState;
                        partyAddress1.Zip = cad.NewOwnerZip;
                    }

                    //Assumes this import process is the only thing changing the HighBid and the fee
                    //  it's possible that it might break down if this process were running in conjunction with a user changing the High Bid
                    caseInfo.HighBid = cad.BidderBid.GetValueOrDefault();
                    // HighBidChanged is called after HighBid is set so that it sees the new value.
                    _caseManagementService.HighBidChanged(caseInfo);
                    // The deposit fee is rewritten only when it differs from what is left to
                    // disburse. For example, a deposit of 5000 against 3000 left sets the fee to
                    // 5000 and recalculates fees, while an equal amount skips both calls.
                    if (cad.BidderDeposit.GetValueOrDefault() != caseInfo.AmountLeftToDisburse("auctiondeposit"))
                    {
                        caseInfo.UpdateFee("auctionDeposit", cad.BidderDeposit.GetValueOrDefault());
                        caseInfo.UpdateFees();
                    }
                    // Saved before the receipt is built, so the party and address the receipt
                    // points to are already persisted.
                    _caseManagementService.Save(caseInfo);

                    Receipt receipt = _caseManagementService.CreateReceipt();
                    receipt.ReceiptTypeId = auctionDepositReceiptTypeId;

                    CaseReceipt cr = _caseManagementService.CreateCaseReceipt(caseInfo, receipt);
                    cr.PartyId = winningBidPaidInFull.Id;
                    cr.Receipt.ReceiptName = winningBidPaidInFull.PartyName;
                    cr.Receipt.Address1 = partyAddress.Address1;
                    cr.Receipt.Address2 = partyAddress.Address2;
                    cr.Receipt.City = partyAddress.City;
                    cr.Receipt.State = partyAddress.State;
                    cr.Receipt.Zip = partyAddress.Zip;
                    cr.Receipt.PartyLookupId = winningBidPaidInFull.PartyLookupId.GetValueOrDefault();

                    ReceiptPayment payment;
                    // Each deposit payment on the row becomes one receipt payment. A payment with
                    // type id 0 but a pay type code is resolved by online auction code, and if no
                    // code matches it stays 0.
                    foreach (Payment pay in cad.DepositPayments)
                    {
                        payment = ReceiptPayment.CreateNew();
                        payment.PaymentAmount = pay.Amount;
                        payment.PaymentTypeId = pay.PaymentTypeId;
                        if (payment.PaymentTypeId == 0 && !pay.PayType.IsEmpty())
                        {
                            payment.PaymentTypeId = _paymentTypeRepository.GetAll().FirstOrDefault(t => t.OnlineAuctionCode.CompareValue() == pay.PayType.CompareValue())?.Id ?? 0;
                        }
                        // A GL number is filled only for a positive type id. The FirstOrDefault by
                        // Id throws if that id matches no payment type.
                        if (payment.PaymentTypeId > 0)
                        {
                            payment.GLNumberId = _paymentTypeRepository.GetAll().FirstOrDefault(t => t.Id == payment.PaymentTypeId.GetValueOrDefault()).GLNumberId;
                        }
                        payment.ReferenceNumber = pay.AuthNum;
                        receipt.ReceiptPayments.Add(payment);
                    }

                    ReceiptPostParams receiptPostParams = new ReceiptPostParams();
                    receiptPostParams.Location = this.Setting.GetOnlineAuctionLocation();
                    receiptPostParams.Receipt = receipt;
                    receiptPostParams.LoggedInUser = this.Setting.GetOnlineAuctionCashierUserID();
                    receiptPostParams.GLOperation = ReceiptGLOperation.Insert;
                    receiptPostParams.Cases.Add(caseInfo);
                    receiptPostParams.PostDateOverride = PostDateOverride.CreateNewNotOverriden();

                    return receiptPostParams;
                }
            } else
            {
                // Only reached when NoBid is true, so this sets NoBids to true and the method
                // returns null with no receipt.
                cad.NoBids = caseResult.NoBid;//If caseResult.NoBid = false then this should already be false
            }

            return null;
        }

        /// <summary>
        /// Applies a buyer's auction payment file to a case. It resolves the payment type, rejects
        /// an already posted payment for the same bidder, and finds or creates the bidder party. It
        /// adds a new owner party when the case has none, then returns an unposted buyer auction
        /// payment receipt.
        /// </summary>
        public ReceiptPostParams ApplyPaymentToCase(Case caseInfo, OnlineAuctionPaymentData paymentData)
        {
            // "An acceptable maximum negative balance could be applied in settings, like -1,000,000 or less"
            int acceptableMinimumNegativeBalance = -1000000000;

            // A file with no first payment is rejected outright.
            if (paymentData.FirstPayment == null)
            {
                throw new Exception("ApplyPaymentToCase - Not Payment Info found in data");
            }
            // Exactly one payment is accepted; with two or more, the whole file is rejected rather
            // than only the first being applied.
            if (paymentData.Payments.Count > 1)
            {
                //The FPT was coded to send all the deposits in the Payment Section of the file
                //  Now in production this may be sending other types of payments in the Payment section of file
                throw new Exception("ApplyPaymentToCase - More than one Payment Info found in data");
            }

            PaymentType paymentType = null;
            foreach (PaymentType pmnttp in _paymentTypeRepository.GetAll())
            {
                if (pmnttp.OnlineAuctionCode.CompareValue() == paymentData.FirstPayment.PayType.CompareValue())
                {
                    paymentType = pmnttp;
                    break;
                }
            }
            if (paymentType == null || paymentType.Id == 0)
            {
                throw new Exception("ApplyPaymentToCase - Auction Payment Type=" + paymentData.FirstPayment.PayType + " NOT Found");
            }
            // Skipped payment types return null before any duplicate check or case change.
            if (paymentType.OnlineAuctionSkip == true)
            {
                return null;
            }

            // Throws a NullReferenceException if no receipt type uses the buyer auction payment
            // program control.
            long buyerAuctionPaymentReceiptTypeId = _receiptTypeRepository.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "buyerauctionpayment").Id;

            // A posted buyer auction payment whose party carries this file's bidder number means
            // the payment was already applied, so the method throws before changing the case.
            foreach (CaseReceipt existing in caseInfo.CaseReceipts)
            {
                if (existing.Receipt.ReceiptTypeId == buyerAuctionPaymentReceiptTypeId && existing.Receipt.IsPosted())
                {
                    Party p = caseInfo.Parties.FirstOrDefault(t => t.Id == existing.PartyId);
                    if (p != null && p.OnLineAuctionNumber.CompareValue() == paymentData.Case.BidderNumber.CompareValue())
                    {
                        throw new Exception("ApplyPaymentToCase - Posted Payment Receipt Already Exists in CaseId= " + caseInfo.Id + " Case #: " +
                            caseInfo.CaseNumber + " for the Bidder in this file: " + paymentData.SourceKey + " \n" + paymentData.SourceData);
                    }
                }
            }

            // Starts from the latest bidder-type party. If its auction number differs from the
            // file's bidder, every party of any type is searched by auction number, and the first
            // match or null is used.
            Party party = caseInfo.Parties.LastOrDefault(t => t.PartyTypeId.GetValueOrDefault() == caseInfo.PartyTypeForBidder);
            PartyAddress partyAddress = null;
            if (party != null && party.OnLineAuctionNumber.CompareValue() != paymentData.Case.BidderNumber.CompareValue())
            {
                party = null;
                foreach (Party pt in caseInfo.Parties)
                {
                    if (pt.OnLineAuctionNumber.CompareValue() == paymentData.Case.BidderNumber.CompareValue())
                    {
                        party = pt;
                        break;
                    }
                }
            }

            // The flag is true when the case has no new-owner party, and in that case a new-owner
            // party is built from the payment file further down.
            Boolean IgnoreNewOwnerFromJSON = true;
            if (caseInfo != null && caseInfo.Parties != null && caseInfo.Parties.Count > 0 && caseInfo.Parties.Any(t => t.PartyTypeId.GetValueOrDefault() == caseInfo.PartyTypeForNewOwner))
            {
                IgnoreNewOwnerFromJSON = false;
            }

            // No matching party on the case, so one is built from an existing or newly created
            // bidder lookup, in the same way as ApplyDeposit.
            if (party == null)
            {
                PartyLookup partyLookup = null;
                if (this.Setting.OnlineAuctionLookupBidderByInternalID)
                {
                    partyLookup = this._partyManagementService.GetById(paymentData.Case.BidderNumber.NullSafeTrim());
                }
                else
                {
                    partyLookup = this._partyManagementService.GetByAuctionId(paymentData.Case.BidderNumber.NullSafeTrim());
                }
                if (partyLookup == null || partyLookup.Id == 0)
                {
                    partyLookup = PartyLookup.CreateNew();
                    partyLookup.CanEscrowPayment = true;
                    partyLookup.MinAllowedEscrowBalance = acceptableMinimumNegativeBalance;
                    partyLookup.PartyTypeId = caseInfo.PartyTypeForBidder;
                    partyLookup.PartyName = paymentData.FirstPayment.Name.NullSafeTrim().ToUpper();
                    partyLookup.Address1 = paymentData.FirstPayment.Street.NullSafeTrim().ToUpper();
                    partyLookup.City = paymentData.FirstPayment.City.NullSafeTrim().ToUpper();
                    partyLookup.State = paymentData.FirstPayment.State.NullSafeTrim().ToUpper();
                    partyLookup.Zip = paymentData.FirstPayment.Zip.NullSafeTrim().ToUpper();
                    partyLookup.Phone = paymentData.FirstPayment.PhoneNumber.NullSafeTrim().ToUpper();
                    partyLookup.OnLineAuctionNumber = paymentData.Case.BidderNumber.NullSafeTrim();
                    _partyManagementService.Add(partyLookup);
                }

                party = Party.CreateNew();
                party.PartyLookupId = partyLookup.Id;
                party.OnLineAuctionNumber = partyLookup.OnLineAuctionNumber;
                party.PartyTypeId = caseInfo.PartyTypeForBidder;
                party.BadCheck = partyLookup.BadCheck;
                party.PartyName = partyLookup.PartyName;
                party.Phone = partyLookup.Phone;
                party.Address1 = partyLookup.Address1;
                party.City = partyLookup.City;
                party.State = partyLookup.State;
                party.Zip = partyLookup.Zip;
                caseInfo.Parties.Add(party);

                partyAddress = PartyAddress.CreateNew(caseInfo);
                party.PartyAddresses.Add(partyAddress);
                partyAddress.Address1 = partyLookup.Address1;
                partyAddress.City = partyLookup.City;
                partyAddress.State = partyLookup.State;
                partyAddress.Zip = partyLookup.Zip;

                // The case is saved here only when no new owner will be added. When one will be,
                // the later save covers both new parties.
                if (!IgnoreNewOwnerFromJSON)
                {
                    _caseManagementService.Save(caseInfo);
                }
            }

            // Takes the party's first address for the receipt. A matched existing party with no
            // addresses makes ElementAt throw an ArgumentOutOfRangeException.
            partyAddress = party.PartyAddresses.ElementAt(0);



            if (IgnoreNewOwnerFromJSON)
            {

                // The new owner's name, phone and address come from the case section of the
                // payment file, uppercased. No lookup id is set on this party.
                Party newOwner = Party.CreateNew();

                PartyAddress partyAddress1 = null;
                newOwner.PartyTypeId = caseInfo.PartyTypeForNewOwner;
                newOwner.PartyName = paymentData.Case.NewOwner.NullSafeTrim().ToUpper();
                newOwner.Phone = paymentData.Case.Phone.NullSafeTrim().ToUpper();
                newOwner.Address1 = paymentData.Case.Street.NullSafeTrim().ToUpper();
                newOwner.City = paymentData.Case.City.NullSafeTrim().ToUpper();
                newOwner.State = paymentData.Case.State.NullSafeTrim().ToUpper();
                newOwner.Zip = paymentData.Case.Zip.NullSafeTrim().ToUpper();
                caseInfo.Parties.Add(newOwner);

                partyAddress1 = PartyAddress.CreateNew(caseInfo);
                newOwner.PartyAddresses.Add(partyAddress1);
                partyAddress1.Address1 = paymentData.Case.Street.NullSafeTrim().ToUpper();
                partyAddress1.City = paymentData.Case.City.NullSafeTrim().ToUpper();
                partyAddress1.State = paymentData.Case.State.NullSafeTrim().ToUpper();
                partyAddress1.Zip = paymentData.Case.Zip.NullSafeTrim().ToUpper();

                _caseManagementService.Save(caseInfo);


            }

            // The receipt links to the bidder party and its first address, with a single payment
            // for the first payment's amount. The reference number is cut to 100 characters.
            Receipt receipt = _caseManagementService.CreateReceipt();
            receipt.ReceiptTypeId = buyerAuctionPaymentReceiptTypeId;

            CaseReceipt cr = _caseManagementService.CreateCaseReceipt(caseInfo, receipt);
            cr.PartyId = party.Id;
            cr.Receipt.ReceiptName = party.PartyName;
            cr.Receipt.Address1 = partyAddress.Address1;
            cr.Receipt.Address2 = partyAddress.Address2;
            cr.Receipt.City = partyAddress.City;
            cr.Receipt.State = partyAddress.State;
            cr.Receipt.Zip = partyAddress.Zip;
            cr.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();

            ReceiptPayment payment = ReceiptPayment.CreateNew();
            payment.PaymentTypeId = paymentType.Id;
            payment.GLNumberId = paymentType.GLNumberId;
            payment.PaymentAmount = paymentData.FirstPayment.Amount;
            payment.ReferenceNumber = paymentData.FirstPayment.AuthNum.Left(100);
            receipt.ReceiptPayments.Add(payment);

            ReceiptPostParams receiptPostParams = new ReceiptPostParams();
            receiptPostParams.Location = this.Setting.GetOnlineAuctionLocation();
            receiptPostParams.Receipt = receipt;
            receiptPostParams.LoggedInUser = this.Setting.GetOnlineAuctionCashierUserID();
            receiptPostParams.GLOperation = ReceiptGLOperation.Insert;
            receiptPostParams.Cases.Add(caseInfo);
            receiptPostParams.PostDateOverride = PostDateOverride.CreateNewNotOverriden();

            return receiptPostParams;
        }
        /// <summary>
        /// The raw source text is archived before the provider removes the file. If writing the
        /// archive throws, the provider removal does not happen.
        /// </summary>
        public void RemoveAuctionResultsFile(OnlineAuctionResultData data)
        {
            this.WriteDataToOutBox(data.SourceData, "AuctionResults\\" + data.SourceKey);

            OnlineAuctionProvider.RemoveAuctionResultsFile(data);
        }
        public void RemovePaymentFile(OnlineAuctionPaymentData data)
        {
            this.WriteDataToOutBox(data.SourceData, "Payments\\" + data.SourceKey);

            OnlineAuctionProvider.RemovePaymentFile(data);
        }
        public void RemoveDepositFile(OnlineAuctionDeposit data)
        {
            this.WriteDataToOutBox(data.SourceData, "Deposits\\" + data.SourceKey);

            OnlineAuctionProvider.RemoveDepositFile(data);
        }

        /// <summary>
        /// Writes text to a timestamped file under the outbox folder setting. Blank or
        /// whitespace-only data and an empty folder setting both write nothing.
        /// </summary>
        private void WriteDataToOutBox(string data, string filePrefix)
        {
            if ((data??"").Trim() == "")
            {
                return;
            }
            string folder = this.Setting.OnlineAuctionOutbox;
            if (folder != string.Empty)
            {
                // A folder setting without a trailing backslash gets one before the prefix is
                // appended.
                if (folder.Substring(folder.Length - 1, 1) != "\\")
                {
                    folder = folder + "\\";
                }
                string fileName = folder + filePrefix;
                // For example, prefix Deposits\key becomes <folder>\Deposits\key_yyyy-MM-dd
                // HH-mm-ss-fff.txt. The millisecond stamp separates repeated writes of the same
                // prefix.
                fileName = fileName + "_" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + ".txt";

                FileInfo fileInfo = new FileInfo(fileName);
                // Creates the full directory path, including any subfolder carried in the prefix,
                // when it does not exist yet.
                if (!fileInfo.Directory.Exists)
                {
                    Directory.CreateDirectory(fileInfo.DirectoryName);
                }

                // StreamWriter with a path overwrites an existing file of the same name, and
                // WriteLine adds a trailing line break to the data.
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    sw.WriteLine(data);
                }
            }
        }

        /// <summary>
        /// Adds an ALERT log entry only when the repository reports no entry with this exact
        /// message already exists, so a repeated alert is recorded once. The entry is saved at once
        /// through the unit of work.
        /// </summary>
        public void LogInfoMessageIfNotExists(string message)
        {
            if (!_onlineAuctionRepository.LogInfoMessageExists(message))
            {
                TaxDeed.Domain.Entities.LogInfo logInfoEntity = TaxDeed.Domain.Entities.LogInfo.CreateNew(message, "OnlineAuction");
                logInfoEntity.LogCategory = "ALERT";
                _logInfoRepository.Add(logInfoEntity);
                _logInfoRepository.UnitofWork.Save();

            }
        }

        /// <summary>
        /// NoLogging suppresses every message, errors included. Otherwise errors and important
        /// messages are always written. An unimportant message is dropped when ImportantLogging is
        /// on, for example important false, error false and ImportantLogging true means nothing is
        /// logged.
        /// </summary>
        private void WriteToTaxDeedOnlineAuctionLog(string message, bool important, bool error = false)
        {
            if (this.Setting.NoLogging == true)
            {
                return;
            }
            if (error == false)//always log Errors
            {
                if (important == false)//log important messages
                {
                    if (this.Setting.ImportantLogging == true)
                    {
                        return;
                    }
                }
            }
            // Errors get the ERROR category, while other messages keep whatever category CreateNew
            // gives them. Each entry is saved immediately.
            TaxDeed.Domain.Entities.LogInfo logInfoEntity = TaxDeed.Domain.Entities.LogInfo.CreateNew(message, "OnlineAuction");
            if (error == true)
            {
                logInfoEntity.LogCategory = "ERROR";
            }

            _logInfoRepository.Add(logInfoEntity);
            _logInfoRepository.UnitofWork.Save();
        }

        //get users LoginfoId they have viewed, so they won't see (or use their minute to fetch) the loginfo records they have worked on and reviewed previously
        private long UserLoginfoPref()
        {
            // Reads the user's AlertID preference. Text that does not parse, such as "abc", and
            // negative values, such as "-5", both become 0.
            long alertId = 0;
            string alertIdText = this._userPreferenceManagementService.GetPreference("AlertID");
            if (!long.TryParse(alertIdText, out alertId))
            {
                alertId = 0;
            }
            if (alertId < 0)
            {
                alertId = 0;
            }

            return alertId;
        }

        /// <summary>
        /// Computes the lowest log id to scan: the highest log id minus the configured window,
        /// floored at 0 and raised to the user's stored preference. With a max of 10000 and a
        /// window of 500 the start is 9500; a preference of 9800 raises it to 9800, while a
        /// preference of 2000 leaves it at 9500.
        /// </summary>
        private long GetIDForAuctionResults()
        {
            long userMinId = UserLoginfoPref();
            long maxId = _onlineAuctionRepository.GetMaxLoginfoId();
            maxId = maxId - Setting.NumRecordsToCheckForAuctionResults;
            if (maxId < 0)
            {
                maxId = 0;
            }
            if (maxId < userMinId)
            {
                maxId = userMinId;
            }

            return maxId;
        }

        /// <summary>
        /// The alert text is read from that starting id, so entries the user has already hidden, or
        /// that fall outside the window, are not fetched.
        /// </summary>
        public string GetAlerts()
        {
            long minLogInfoId = GetIDForAuctionResults();
            return _onlineAuctionRepository.GetAlerts(minLogInfoId);
        }
        /// <summary>
        /// Stores the last alert id in the current window as the user's AlertID, so later GetAlerts
        /// calls start from there.
        /// </summary>
        public void HideAlerts()
        {

            long minLogInfoId = GetIDForAuctionResults();
            long maxAlertId = _onlineAuctionRepository.GetLastAlertId(minLogInfoId);
            long userMinId = UserLoginfoPref();

            // The stored preference never moves backwards; an equal value is simply saved again.
            if (maxAlertId < userMinId)
            {
                return;
            }

            _userPreferenceManagementService.SavePreference("AlertID", maxAlertId.ToString());

        }
    }
}
