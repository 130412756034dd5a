/*
 * Fills derived fields on a case (auction sale date and advertising count, status text, owners and
 * applicants, external links) and manages receipts and check requests and their links to cases.
 * Lookups by number and history queries go straight to the accounting repository. New receipts and
 * check requests are saved first and then tied to a case through link entities that point both
 * ways. The full-load methods rebuild a receipt or check request together with every case on it,
 * all sharing one instance. Fee rows on a receipt follow its receipt type's fee list, and the
 * Setting property caches one settings retriever per service instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService: ICaseManagementService
    {
        public void AutoSetAuctionDate
(
            Case caseItem
)
        {
            // When no auction date matches, the method returns and the case is left exactly as it
            // was.
            AuctionDate ad = _auctionDateManagementService.GetAuctionDate(caseItem);
            if (ad != null)
            {
                // A missing auction sale date is stored as DateTime.MinValue, not null.
                caseItem.SaleDate = ad.AuctionSaleDate ?? DateTime.MinValue;
                caseItem.AuctionDateId = ad.Id;
                // The count is reset before counting, so a repeat call does not add to an earlier
                // total.
                caseItem.AdvertisingDates = 0;
                // A date counts only when it is both non-null and not MinValue. For example, if
                // only dates 1 and 3 are set, the count ends at 2.
                if ((ad.AdvertisingDate1 ?? DateTime.MinValue) != DateTime.MinValue)
                {
                    caseItem.AdvertisingDates = caseItem.AdvertisingDates + 1;
                }
                if ((ad.AdvertisingDate2 ?? DateTime.MinValue) != DateTime.MinValue)
                {
                    caseItem.AdvertisingDates = caseItem.AdvertisingDates + 1;
                }
                if ((ad.AdvertisingDate3 ?? DateTime.MinValue) != DateTime.MinValue)
                {
                    caseItem.AdvertisingDates = caseItem.AdvertisingDates + 1;
                }
                if ((ad.AdvertisingDate4 ?? DateTime.MinValue) != DateTime.MinValue)
                {
                    caseItem.AdvertisingDates = caseItem.AdvertisingDates + 1;
                }
            }
        }

        public void SetCaseInfo
(
            Case caseItem
)
        {
            // A null case is ignored here, which also shields SetPartyInfo, since that method has
            // no null check of its own.
            if (caseItem == null)
            {
                return;
            }
            // Status, then parties, then links. Each step only writes its own fields on the case.
            SetStatusInfo(caseItem);
            SetPartyInfo(caseItem);
            SetLinkInfo(caseItem);
        }

        public void SetStatusInfo
(
            Case caseItem
)
        {
            if (caseItem != null)
            {
                // A null StatusId is looked up as id 0. If no status is found, the case's Status
                // text keeps its previous value.
                Status s = _statusRepository.ById(caseItem.StatusId ?? 0);
                if (s != null)
                {
                    caseItem.Status = s.Description;
                }
            }

        }

        public void SetPartyInfo
(
            Case caseItem
)
        {
            
            // Matching uses plain string equality on ProgramControl, so only the exact lower-case
            // "owner" qualifies. When several types match, the first one returned is used.
            PartyType defaultpt = _partyTypeRepository.GetAll().Where(t => t.ProgramControl == "owner").FirstOrDefault();
            if(defaultpt != null)
            {
                caseItem.SetOwners(defaultpt.Id);
            }
            // The same variable is reused for the applicant type. When no type matches,
            // SetApplicants is not called and the applicants stay as they were.
            defaultpt = _partyTypeRepository.GetAll().Where(t => t.ProgramControl == "applicant").FirstOrDefault();
            if (defaultpt != null)
            {
                caseItem.SetApplicants(defaultpt.Id);
            }
        }

        public void SetLinkInfo
(
            Case caseItem
)
        {
            if (caseItem == null)
            {
                return;
            }
            // A fresh retriever is built from all settings on each call, separate from the cached
            // one behind the Setting property.
            Retriever r = new Retriever(_settingRepository.GetAll());
            String appl = r.GetValueForKey("PropertyAppraiserLink");
            String colL = r.GetValueForKey("TaxCollectorLink");
            caseItem.SetLinks(appl, colL);
        }

        public List<Receipt> GetReceiptHistory
            (
                    DateTime? start,
                    DateTime? end,
                    bool IncludeCaseNumbers
             )
        {
            return _accountingRepository.GetReceiptHistory(start, end, IncludeCaseNumbers);
        }

        public bool ReceiptExists
            (
                 long receiptNumber
            )
        {
            // Any id above zero counts as existing. A lookup that returns zero or less means no
            // receipt has that number.
            return _accountingRepository.GetReceiptIdByReceiptNumber(receiptNumber) > 0;
        }

        public long GetReceiptIdByReceiptNumber
            (
                 long receiptNumber
            )
        {
            return _accountingRepository.GetReceiptIdByReceiptNumber(receiptNumber);
        }

        public ReceiptPostParams GetFullLoadedReceipt
            (
                 long id
             )
        {
            // The result is a read-only package: it carries the user's location and id, and its GL
            // operation is set to NO_GL_ENTRIES.
            ReceiptPostParams rc = new ReceiptPostParams();
            rc.Location = _userPreferenceService.GetUserLocationPreference();
            rc.LoggedInUser = _loggedinUserId;
            rc.GLOperation = ReceiptGLOperation.NO_GL_ENTRIES;

            rc.Receipt = _receiptRepository.ById(id);

            // Each link row whose CaseId is positive makes the method load that case with its
            // receipts. It then takes the case's own link entries for this receipt and points them
            // at the single shared Receipt object.
            List<CaseReceipt> crs = _accountingRepository.GetCaseReceiptsByReceipt(id);
            bool b = false;
            if (crs != null)
            {
                foreach (CaseReceipt cr in crs)
                {
                    if (cr.CaseId.GetValueOrDefault() > 0)
                    {
                        // The case is loaded again for each qualifying row. So two rows for the
                        // same case add that case and its matching entries to the result twice.
                        cr.CaseObject = GetCaseAndReceiptsById(cr.CaseId.Value);
                        // Cases gets one entry per matching link, not one per distinct case.
                        foreach (CaseReceipt cceipt in cr.CaseObject.CaseReceipts.Where(t => t.ReceiptId.GetValueOrDefault() == rc.Receipt.Id))
                        {
                            cceipt.CaseObject = cr.CaseObject;
                            cceipt.Receipt = rc.Receipt;
                            // All links share rc.Receipt, so IsMultiCase ends up holding the
                            // answer for the last case and receipt pair processed.
                            cceipt.Receipt.IsMultiCase = _accountingRepository.OtherCasesExistOnReceipt(cr.ReceiptId.Value, cr.CaseId.Value);
                            rc.CaseReceipts.Add(cceipt);
                            rc.Cases.Add(cceipt.CaseObject);
                            if (!b)
                            {
                                rc.Receipt.IsMultiCase = _accountingRepository.OtherCasesExistOnReceipt(cceipt.ReceiptId.Value, cceipt.CaseId.Value);
                            }
                        }
                    }
                }
            }

            return rc;

        }

        public Receipt CreateReceipt
            (
             )
        {

            // The new receipt is added and saved before it is returned, so the case overload below
            // reads entRe.Id only after the save.
            Receipt entRe = Receipt.CreateNew();
            _receiptRepository.Add(entRe);
            _receiptRepository.UnitofWork.Save();
            entRe.UpdateDBCopy();
            return entRe;
        }

        /// <summary>
        /// This creates and saves a new receipt, then links it to the case in memory. The link is
        /// not saved here, and unlike CreateCaseReceipt, no fee rows are added.
        /// </summary>
        public CaseReceipt CreateReceipt
            (
                Case caseItem
            )
        {
            Receipt entRe = CreateReceipt();
            CaseReceipt crx = new CaseReceipt();
            crx.ReceiptId = entRe.Id;
            // The link is placed in the case's collection and also points back to the case and
            // receipt, so either side can reach the other.
            caseItem.CaseReceipts.Add(crx);
            crx.Receipt = entRe;
            crx.CaseObject = caseItem;
            return crx;
        }

        /// <summary>
        /// Links an existing receipt to a case and rebuilds the link's fee rows from the receipt's
        /// type. The receipt's Note is overwritten as part of this.
        /// </summary>
        public CaseReceipt CreateCaseReceipt
            (
                Case caseItem,
                Receipt receipt
            )
        {
            CaseReceipt crx = new CaseReceipt();
            crx.ReceiptId = receipt.Id;
            caseItem.CaseReceipts.Add(crx);
            crx.Receipt = receipt;
            crx.CaseObject = caseItem;
            AddFeesToCaseReceipt(crx, caseItem, receipt);
            return crx;
        }

        private string GetReceiptType
        (
            Receipt receipt
        )
        {
            // An empty string stands for "no type" in every failure case: a null receipt, a
            // missing or non-positive type id, or a type that cannot be found.
            if (receipt == null || (receipt.ReceiptTypeId ?? 0) <= 0)
            {
                return "";
            }

            ReceiptType checkRequestType = _receiptTypeRepository.GetAll().Where(t => t.Id == (receipt.ReceiptTypeId ?? 0)).FirstOrDefault();
            if (checkRequestType == null || checkRequestType.Id <= 0)
            {
                return "";
            }

            // The type's ProgramControl is returned after CompareValue, the same normalization
            // used when comparing ProgramControl values elsewhere in this service.
            return checkRequestType.ProgramControl.CompareValue();

        }

        public bool AddFeesToCaseReceipt
        (
            CaseReceipt cr,
            Case caseItem,
            Receipt receipt
        )
        {
            // Existing fee rows are cleared first, so calling this again rebuilds the list instead
            // of adding to it.
            cr.CaseReceiptFees.Clear();
            // A missing type id is looked up as 0. When no type is found, the note is blanked and
            // false tells the caller that no fees were considered.
            ReceiptType receiptType = _receiptTypeRepository.ById(receipt.ReceiptTypeId ?? 0);
            if(receiptType == null)
            {
                receipt.Note = "";
                return false;
            }

            // The note template comes from the ReceiptNote setting, read through the cached
            // Setting property, with stamp variables filled from the case, preferences and receipt
            // type.
            receipt.Note = Stamps.ReplaceStampVariables(Setting.ReceiptNote, caseItem, null, null, null, Setting.Prefs, null, null, null, null, null, receiptType);  

            // crf reports whether the last AddFeeToReceipt call matched anything. Example: with
            // fee A at Sequence 1 marked StopWhenFound and fee B at Sequence 2, a case owing on A
            // gets only A's rows, while a case with nothing left on A gets B's.
            CaseReceiptFee crf = null;

             // Fees are added in Sequence order, with a null Sequence sorted as 0. crf is reset
             // for each entry, so a StopWhenFound entry ends the loop only when that entry itself
             // matched a fee.
             foreach (ReceiptTypeFee rtf in receiptType.ReceiptTypeFees.Where(t => (t.FeeId ?? 0) > 0).OrderBy(t => t.Sequence ?? 0))
                {
                    crf = null;
                    AddFeeToReceipt(caseItem, cr, rtf.FeeId ?? 0, ref crf);
                    if ((rtf.StopWhenFound ?? false) && crf != null)
                    {
                        break;
                    }
                }
                    
             



            // True means the receipt type was found, even if no case fee matched and no rows were
            // added.
            return true;
        }



        /// <summary>
        /// Matches on ProgramControl after CompareValue normalizes both sides. Otherwise it works
        /// the same as the fee-id overload below.
        /// </summary>
        private void AddFeeToReceipt(Case caseItem, CaseReceipt cr, String programcontrol, ref CaseReceiptFee cf)
        {
            foreach (CaseFee cfx in caseItem.CaseFees)
            {
                // Only fees that still have something left to disburse qualify. Every qualifying
                // case fee gets its own row, and cf ends up pointing to the last row added.
                if (cfx.AmountLeftToDisburse(true) > 0 && (cfx.ProgramControl.CompareValue() == programcontrol.CompareValue()))
                {
                    cf = new CaseReceiptFee();
                    cf.CaseFeeId = cfx.Id;
                    cr.CaseReceiptFees.Add(cf);
                }
            }
        }

        /// <summary>
        /// cf is left untouched when nothing matches. Callers rely on that, so they set it to null
        /// before each call.
        /// </summary>
        private void AddFeeToReceipt(Case caseItem, CaseReceipt cr, long feeId, ref CaseReceiptFee cf)
        {
            foreach (CaseFee cfx in caseItem.CaseFees)
            {
                // Several case fees with the same FeeId each get their own receipt fee row, as
                // long as each still has an amount left to disburse.
                if (cfx.AmountLeftToDisburse(true) > 0 && (cfx.FeeId == feeId))
                {
                    cf = new CaseReceiptFee();
                    cf.CaseFeeId = cfx.Id;
                    cr.CaseReceiptFees.Add(cf);
                }
            }
        }

        /// <summary>
        /// Built from all settings the first time it is read, then reused by later reads on this
        /// service instance.
        /// </summary>
        public Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Retriever(_settingRepository.GetAll());
                }
                return _retriever;
            }
        }


        public void LoadReceipts
            (
                    Case caseItem
            )
        {
            if (caseItem == null)
            {
                return;
            }

            // The back-reference to the case is set on every link, even one with no receipt id,
            // which keeps its Receipt unloaded.
            foreach (CaseReceipt cr in caseItem.CaseReceipts)
            {
                cr.CaseObject = caseItem;
                if (cr.ReceiptId.GetValueOrDefault(0) > 0)
                {
                    cr.Receipt = _receiptRepository.ById(cr.ReceiptId.Value);
                    if (cr.Receipt != null)
                    {
                        // Marks whether any case other than this one also uses the receipt.
                        cr.Receipt.IsMultiCase = _accountingRepository.OtherCasesExistOnReceipt(cr.ReceiptId.Value, cr.CaseId.Value);
                    }
                }
            }
        }

        public  List<AccountingLink> GetUnProcessedAccountingLinks()
        {
            return _accountingRepository.GetUnProcessedAccountingLinks();
        }


        public bool CheckRequestExists
           (
                long checkrequestNumber
           )
        {
            // Works like ReceiptExists: only an id above zero counts as found.
            return _accountingRepository.GetCheckRequestIdByCheckRequestNumber(checkrequestNumber) > 0;
        }

        public long GetCheckRequestIdByCheckRequestNumber
            (
                 long checkrequestNumber
            )
        {
            return _accountingRepository.GetCheckRequestIdByCheckRequestNumber(checkrequestNumber);
        }

        public List<CheckRequest> GetCheckRequestHistory
             (
                     DateTime? start,
                     DateTime? end,
                     bool IncludeCaseNumbers
              )
        {
            return _accountingRepository.GetCheckRequestHistory(start, end, IncludeCaseNumbers);
        }

        public List<long> GetCheckRequestIdsByBatchId
            (
                    long batchId
             )
        {
            return _accountingRepository.GetCheckRequestIdsByBatchId(batchId);
        }

        /// <summary>
        /// Follows the same pattern as GetFullLoadedReceipt. The check request's GL entries and
        /// accounting links are loaded before its cases are walked.
        /// </summary>
        public CheckRequestPostParms GetFullLoadedCheckRequest
            (
                    long id
            )
        {
            CheckRequestPostParms chrc = new CheckRequestPostParms();

            chrc.Location = _userPreferenceService.GetUserLocationPreference();
            chrc.LoggedInUser = _loggedinUserId;
            chrc.GLOperation = CheckRequestGLOperation.NO_GL_ENTRIES;

            chrc.CheckRequest = _checkrequestRepository.ById(id);
            chrc.CheckRequest.ReceiptGLs = _accountingRepository.GetCheckRequestGLs(chrc.CheckRequest.Id);
            chrc.CheckRequest.AccountingLinks = _accountingRepository.GetCheckRequestAccountingLinks(chrc.CheckRequest.Id);



            List<CaseCheckRequest> ccrs = _accountingRepository.GetCaseCheckRequestsByCheckRequest(id);
            bool b = false;
            if (ccrs != null)
            {
                foreach (CaseCheckRequest ccr in ccrs)
                {
                    if (ccr.CaseId.GetValueOrDefault() > 0)
                    {
                        ccr.CaseObject = GetCaseAndReceiptsById(ccr.CaseId.Value);
                        // Only the case's link entries for this check request are taken, and each
                        // is pointed at the one shared CheckRequest object.
                        foreach (CaseCheckRequest ccrx in ccr.CaseObject.CaseCheckRequests.Where(t => t.CheckRequestId.GetValueOrDefault() == chrc.CheckRequest.Id))
                        {
                            ccrx.CaseObject = ccr.CaseObject;
                            ccrx.CheckRequest = chrc.CheckRequest;
                            // As with receipts, IsMultiCase ends up holding the answer for the
                            // last case and check request pair processed.
                            ccrx.CheckRequest.IsMultiCase = _accountingRepository.OtherCasesExistOnCheckRequest(ccr.CheckRequestId.Value, ccr.CaseId.Value);
                            chrc.CaseCheckRequests.Add(ccrx);
                            chrc.Cases.Add(ccrx.CaseObject);
                            if (!b)
                            {
                                chrc.CheckRequest.IsMultiCase = _accountingRepository.OtherCasesExistOnCheckRequest(ccrx.CheckRequestId.Value, ccrx.CaseId.Value);
                            }
                        }
                    }
                }
            }

            return chrc;



        }

        public CheckRequest CreateCheckRequest
             (
              )
        {

            // The new check request is saved before it is returned, so the overloads below can
            // read its Id.
            CheckRequest entRe = CheckRequest.CreateNew();
            _checkrequestRepository.Add(entRe);
            _checkrequestRepository.UnitofWork.Save();
            entRe.UpdateDBCopy();
            return entRe;
        }

        public CaseCheckRequest CreateCheckRequest
            (
                Case caseItem
            )
        {
            CheckRequest entRe = CreateCheckRequest();
            CaseCheckRequest crx = new CaseCheckRequest();
            crx.CheckRequestId = entRe.Id;
            // The link copies the check request's status at the moment it is created.
            crx.Status = entRe.Status;
            caseItem.CaseCheckRequests.Add(crx);
            crx.CheckRequest = entRe;
            crx.CaseObject = caseItem;
            // One empty fee row is added to the link, to be filled in later.
            CaseCheckRequestFee ccf = new CaseCheckRequestFee();
            crx.CaseCheckRequestFees.Add(ccf);
            return crx;
        }

        /// <summary>
        /// Links an existing check request to the case and adds one blank fee row.
        /// UpdateCheckRequestPaidByFeeLink then runs with both of its flags false.
        /// </summary>
        public CaseCheckRequest CreateCheckRequest
            (
                Case caseItem,
                CheckRequest checkRequest
            )
        {
            CaseCheckRequest crx = new CaseCheckRequest();
            crx.CheckRequestId = checkRequest.Id;
            crx.Status = checkRequest.Status;
            caseItem.CaseCheckRequests.Add(crx);
            crx.CheckRequest = checkRequest;
            crx.CaseObject = caseItem;
            CaseCheckRequestFee ccf = new CaseCheckRequestFee();
            crx.CaseCheckRequestFees.Add(ccf);
            UpdateCheckRequestPaidByFeeLink(caseItem, crx, false, false);
            return crx;
        }

        public void LoadCheckRequests
            (
                    Case caseItem
            )
        {
            if (caseItem == null)
            {
                return;
            }

            // Every link gets its case back-reference. A link with a positive CheckRequestId also
            // gets its check request loaded, along with that request's GL entries, accounting
            // links and multi-case flag.
            foreach (CaseCheckRequest cr in caseItem.CaseCheckRequests)
            {
                cr.CaseObject = caseItem;
                if (cr.CheckRequestId.GetValueOrDefault(0) > 0)
                {
                    cr.CheckRequest = _checkrequestRepository.ById(cr.CheckRequestId.Value);
                    if (cr.CheckRequest != null)
                    {
                        cr.CheckRequest.ReceiptGLs = _accountingRepository.GetCheckRequestGLs(cr.CheckRequestId.Value);
                        cr.CheckRequest.AccountingLinks = _accountingRepository.GetCheckRequestAccountingLinks(cr.CheckRequest.Id);
                        cr.CheckRequest.IsMultiCase = _accountingRepository.OtherCasesExistOnCheckRequest(cr.CheckRequestId.Value, cr.CaseId.Value);

                    }
                }
            }
        }

        private CheckRequestPostParms GetCheckRequestEntity
            (
                Case caseItem,
                CaseCheckRequest caseCheckRequest

            )
        {

            // Builds a post package for a single case. It holds the link's check request and the
            // current user and location, and no GL entries will be made.
            CheckRequestPostParms chrc = new CheckRequestPostParms();
            chrc.Location = _userPreferenceService.GetUserLocationPreference();
            chrc.CheckRequest = caseCheckRequest.CheckRequest;
            // Only Cases is filled in. CaseCheckRequests is left as the new object set it up.
            chrc.Cases.Add(caseItem);
            chrc.LoggedInUser = _loggedinUserId;
            chrc.GLOperation = CheckRequestGLOperation.NO_GL_ENTRIES;
            return chrc;
        }

        private void UpdateCheckRequestParty
            (
                 CaseCheckRequest caseCheckRequest,
                 Party party
            )
        {
            // A null party leaves the check request untouched.
            if (party != null)
            {
                // Name and address fields are trimmed and upper-cased before they are copied onto
                // the check request.
                caseCheckRequest.CheckRequest.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                caseCheckRequest.CheckRequest.CheckNameCareOf = party.CareOf.NullSafeTrim().ToUpper();
                if (EnforcePeopleSoftFields)
                {
                    // With the flag on, both address lines are merged into Address1 and Address2
                    // is blanked. For example, "x" with an empty second line gives "X " trimmed to
                    // "X".
                    caseCheckRequest.CheckRequest.Address1 = (party.FirstAddress1.NullSafeTrim().ToUpper() + " " + party.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
                    caseCheckRequest.CheckRequest.Address2 = "";
                }
                else
                {
                    caseCheckRequest.CheckRequest.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                    caseCheckRequest.CheckRequest.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                }

                caseCheckRequest.CheckRequest.City = party.FirstCity.NullSafeTrim().ToUpper();
                caseCheckRequest.CheckRequest.State = party.FirstState.NullSafeTrim().ToUpper();
                caseCheckRequest.CheckRequest.Zip = party.FirstZip.NullSafeTrim().ToUpper();
                caseCheckRequest.CheckRequest.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
                // The party id is recorded on both the check request and the case link.
                caseCheckRequest.CheckRequest.PartyId = party.Id;
                caseCheckRequest.PartyId = party.Id;
            }
        }


        private long GetPartyTypeForCheckRequest
           (
                   CheckRequest checkRequest
           )
        {
            // Follows the chain from check request to its type to that type's PartyTypeId to the
            // party type itself. A break anywhere in the chain returns 0.
            if (checkRequest == null || (checkRequest.CheckRequestTypeId ?? 0) <= 0)
            {
                return 0;
            }

            CheckRequestType checkRequestType = _checkRequestTypeRepository.GetAll().Where(t => t.Id == (checkRequest.CheckRequestTypeId ?? 0)).FirstOrDefault();
            if (checkRequestType == null || checkRequestType.Id <= 0)
            {
                return 0;
            }

            PartyType pt = _partyTypeRepository.ById(checkRequestType.PartyTypeId ?? 0);
            if (pt == null)
            {
                return 0;
            }

            return pt.Id;

        }

        private bool IsCheckRequestSheriffType
            (
                    CheckRequest checkRequest
            )
        {
            if (checkRequest == null || (checkRequest.CheckRequestTypeId ?? 0) <= 0)
            {
                return false;
            }

            // Looks for the type whose normalized ProgramControl is "sheriff". If there is none,
            // no check request counts as a sheriff type.
            CheckRequestType checkRequestType = _checkRequestTypeRepository.GetAll().Where(t => t.ProgramControl.CompareValue() == "sheriff").FirstOrDefault();
            if (checkRequestType == null || checkRequestType.Id <= 0)
            {
                return false;
            }

            return (checkRequest.CheckRequestTypeId ?? 0) == checkRequestType.Id;

        }

        private bool IsCheckRequestOverpaymentType
           (
                   CheckRequest checkRequest
           )
        {
            if (checkRequest == null || (checkRequest.CheckRequestTypeId ?? 0) <= 0)
            {
                return false;
            }

            // Same check as the sheriff test, but for the type whose normalized ProgramControl
            // equals the lower-cased literal.
            CheckRequestType checkRequestType = _checkRequestTypeRepository.GetAll().Where(t => t.ProgramControl.CompareValue() == "OverpaymentRefund".ToLower()).FirstOrDefault();
            if (checkRequestType == null || checkRequestType.Id <= 0)
            {
                return false;
            }

            return (checkRequest.CheckRequestTypeId ?? 0) == checkRequestType.Id;

        }

    }
}
