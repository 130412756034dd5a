/*
 * Builds check request amounts from a case's fees, fills in a blank check request note, saves
 * auction date changes, and processes accounting links and tax collector image files.
 * AddFeeToCheckRequest adds one fee row per matching case fee and adds to the request's Amount,
 * using a flag passed by ref so that case-level amounts are added only once.
 * CheckToProcessAccountingLinks fetches unprocessed links and hands each one to
 * ProcessAccountingLink. That method resolves the queue item and then the check request, applies a
 * void or a change, and marks the link processed or errored. CheckToImportTaxCollectorCases scans
 * a folder for tif and pdf files and emails the combined per-file status text. Each log entry goes
 * through one of two writers that filter by the same logging settings and save right away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public partial class CaseManagementService : ICaseManagementService
	{
        /// <summary>
        /// Adds to caseCheckRequest every case fee whose FeeId matches crFee and sums its amount
        /// into caseCheckRequest.Amount. Because oneTimeAlreadyAdded is passed by ref, a caller
        /// that reuses one variable across several crFee calls gets each case-level amount
        /// (applicant payout, redemption, base bid, payouts) added at most once to the request.
        /// This holds even when several fees match.
        /// </summary>
        private void AddFeeToCheckRequest(Case caseItem, CaseCheckRequest caseCheckRequest, CheckRequestType checkRequestType, CheckRequestTypeFee crFee, bool paidFeesOnly, ref bool oneTimeAlreadyAdded)
        {
            foreach (CaseFee caseFee in caseItem.CaseFees)
            {
                // A fee is picked up only while it still has an amount left to send to a check
                // request. A zero-balance fee passes only when its amount type compares equal to
                // "base bid".
                if (caseFee.FeeId == crFee.FeeId && (caseFee.AmountLeftToDisburseToCheckRequest(true) > 0 || crFee.PaymentAmountType.CompareValue() == "base bid"))
                {
                    // With paidFeesOnly set, unpaid fees are skipped entirely: they get no fee row
                    // and add nothing to the amount.
                    if (!paidFeesOnly || caseFee.HasBeenPaid)
                    {
                        // A fee row is linked for every matching fee, even when the switch below
                        // adds nothing because the amount type is "0" or the one-time amount was
                        // already taken.
                        var caseCheckRequestFee = new CaseCheckRequestFee();
                        caseCheckRequest.CaseCheckRequestFees.Add(caseCheckRequestFee);
                        caseCheckRequestFee.CaseFeeId = caseFee.Id;

                        // Example: with amount type "applicant payout" and two matching fees, the
                        // first fee adds caseItem.applicantpayout and sets the flag. The second
                        // fee adds nothing but still gets its own fee row.
                        switch (crFee.PaymentAmountType.CompareValue())
                        {
                            // Type "0" links the fee but leaves the amount unchanged.
                            case "0":
                                caseCheckRequest.Amount += 0;
                                break;
                            // Each one-time case sets the flag whether or not it added anything,
                            // so after the first hit no later case-level amount of any type is
                            // added through the same flag.
                            case "applicant payout":
                                if (!oneTimeAlreadyAdded)
                                    caseCheckRequest.Amount += caseItem.applicantpayout;
                                oneTimeAlreadyAdded = true;
                                break;
                            case "redemption fee":
                                if (!oneTimeAlreadyAdded)
                                    caseCheckRequest.Amount += caseItem.dr513_18;
                                oneTimeAlreadyAdded = true;
                                break;
                            // Example: dr513_192 of 5,200 and dr513_18 of 200 add 5,000.
                            case "redemption amount less fee":
                                if (!oneTimeAlreadyAdded)
                                    caseCheckRequest.Amount += caseItem.dr513_192 - caseItem.dr513_18;
                                oneTimeAlreadyAdded = true;
                                break;
                            // The base bid amount is dr513_17 minus dr513_15. For example, 10,000
                            // and 2,500 add 7,500. Only this type lets a zero-balance fee through
                            // the filter above.
                            case "base bid":
                                if (!oneTimeAlreadyAdded)
                                    caseCheckRequest.Amount += caseItem.dr513_17 - caseItem.dr513_15;
                                oneTimeAlreadyAdded = true;
                                break;
                            // Example: dr513_17 of 10,000, LandsAvailableInterest of 300,
                            // omittedtaxes of 100 and dr513_15 of 2,500 add 7,900.
                            case "lands available payout":
                                if (!oneTimeAlreadyAdded)
                                    caseCheckRequest.Amount += caseItem.dr513_17 + caseItem.LandsAvailableInterest + caseItem.omittedtaxes - caseItem.dr513_15;
                                oneTimeAlreadyAdded = true;
                                break;
                            // Adds dr513_16 plus omittedtaxes. When the case is county held, it
                            // also adds each Line1 to Line7 and TotalCertified value whose setting
                            // flag is on. A null CountyHeld counts as false, and a null line
                            // counts as zero.
                            case "tax collector payout":
                                if (!oneTimeAlreadyAdded)
                                {
                                    caseCheckRequest.Amount += caseItem.dr513_16 + caseItem.omittedtaxes;
                                    if (caseItem.CountyHeld.GetValueOrDefault())
                                    {
                                        if (Setting.DisburseCountyHeldLine1ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line1.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine2ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line2.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine3ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line3.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine4ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line4.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine5ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line5.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine6ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line6.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine7ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line7.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldTotalCertifiedToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.TotalCertified.GetValueOrDefault();
                                    }
                                }
                                oneTimeAlreadyAdded = true;
                                break;
                            // Same as the tax collector payout case, with dr513_18 also added. For
                            // example, 4,000 + 0 + 200 gives 4,200 before any county-held lines.
                            case "tax collector payout plus redemption fee":
                                if (!oneTimeAlreadyAdded)
                                {
                                    caseCheckRequest.Amount += caseItem.dr513_16 + caseItem.omittedtaxes + caseItem.dr513_18;
                                    if (caseItem.CountyHeld.GetValueOrDefault())
                                    {
                                        if (Setting.DisburseCountyHeldLine1ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line1.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine2ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line2.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine3ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line3.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine4ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line4.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine5ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line5.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine6ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line6.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldLine7ToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.Line7.GetValueOrDefault();
                                        if (Setting.DisburseCountyHeldTotalCertifiedToTaxCollector)
                                            caseCheckRequest.Amount += caseItem.TotalCertified.GetValueOrDefault();
                                    }
                                }
                                oneTimeAlreadyAdded = true;
                                break;

                            // For any other amount type, sheriff check requests assign the amount
                            // rather than add to it. The request then holds only that sheriff's
                            // fee, replacing whatever earlier fees added. Every other program
                            // control adds this fee's remaining balance, so two matching fees with
                            // 100 and 50 left add 150.
                            default:
                                if (checkRequestType.ProgramControl.CompareValue() == "sheriff")
                                {
                                    // A null SheriffId fails the > 0 test, so the amount becomes
                                    // zero.
                                    if (caseCheckRequest.CheckRequest.SheriffId > 0)
                                    {
                                        // Takes the first party whose sheriff id matches, with
                                        // null ids on either side treated as 0. If no party
                                        // matches, the amount is set to zero.
                                        var party = caseItem.Parties.FirstOrDefault(t => t.SheriffId.GetValueOrDefault() == caseCheckRequest.CheckRequest.SheriffId.GetValueOrDefault());
                                        if (party != null)
                                            caseCheckRequest.Amount = caseItem.GetSheriffFee(party.SheriffId.GetValueOrDefault());
                                        else
                                            caseCheckRequest.Amount = 0;
                                    }
                                    else
                                        caseCheckRequest.Amount = 0;

                                }
                                else
                                    caseCheckRequest.Amount = caseCheckRequest.Amount + caseFee.AmountLeftToDisburseToCheckRequest(true);

                                break;
                        }                       
                    }
                }
            }
        }

        /// <summary>
        /// Fills an empty check request note from the description of the case fee behind the first
        /// fee row, trimmed and upper-cased. ElementAt(0) throws if the request has no fee rows. If
        /// no case fee matches that row, the note stays empty.
        /// </summary>
        private void CheckRequestFeeRowEditComplete(Case SelectedCase, CaseCheckRequest SelectedCaseCheckRequest)
        {
            if (SelectedCaseCheckRequest.CheckRequest.Note.IsEmpty())
            {
                var caseCheckRequestFee = SelectedCaseCheckRequest.CaseCheckRequestFees.ElementAt(0);
                foreach (var item in SelectedCase.CaseFees)
                {
                    if (item.Id == caseCheckRequestFee.CaseFeeId)
                    {
                        SelectedCaseCheckRequest.CheckRequest.Note = item.Description.NullSafeTrim().ToUpper();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites all five dates, including setting any advertising date to null when null is
        /// passed. It saves them locally before mirroring them to the accounting repository.
        /// </summary>
        public void UpdateAuctionDate(AuctionDate auctionDate, DateTime newAuctionDate, DateTime? newAdvertisingDate1, DateTime? newAdvertisingDate2, DateTime? newAdvertisingDate3, DateTime? newAdvertisingDate4)
        {

            auctionDate.AuctionSaleDate = newAuctionDate;
            auctionDate.AdvertisingDate1 = newAdvertisingDate1;
            auctionDate.AdvertisingDate2 = newAdvertisingDate2;
            auctionDate.AdvertisingDate3 = newAdvertisingDate3;
            auctionDate.AdvertisingDate4 = newAdvertisingDate4;

            _auctionDateRepository.Modify(auctionDate);
            _auctionDateRepository.UnitofWork.Save();

            // refresh the auctiondate in memory
            // we do not want to have a stale copy - we would have made this update and later on another process save would
            //  have the older version of the auctiondate
            auctionDate.UpdateDBCopy();

            // This runs after the local save is committed. If this call throws, the auction date
            // change has already been saved.
            _accountingRepository.UpdateAuctionDate(auctionDate, newAuctionDate, newAdvertisingDate1, newAdvertisingDate2, newAdvertisingDate3, newAdvertisingDate4);
        }

        /// <summary>
        /// Passes the filter straight to the accounting repository and returns its list unchanged.
        /// </summary>
        public List<CheckRequestQueue> SearchCheckRequestQueues(CheckRequestQueueSearchFilter filter)
        {
            return _accountingRepository.SearchCheckRequestQueues(filter);
        }

        /// <summary>
        /// NoLogging turns off all entries. ImportantLogging keeps only entries marked important or
        /// error. Each entry is saved at once with source "Accounting", and errors are tagged with
        /// category "ERROR".
        /// </summary>
        private void WriteToAccountingLinkLog(string message, bool important, bool error = false)
        {
            if (Setting.NoLogging)
                return;

            if (!error && !important && Setting.ImportantLogging)
                return;

            LogInfo logInfo = LogInfo.CreateNew(message, "Accounting");
            if (error)
                logInfo.LogCategory = "ERROR";
            _logInfoRepository.Add(logInfo);
            _logInfoRepository.UnitofWork.Save();
        }

        /// <summary>
        /// Logs the start, the link count and a progress line per link, then processes the links in
        /// the order returned. Errors from each link are caught inside ProcessAccountingLink, so
        /// one failing link does not stop the rest.
        /// </summary>
        public void CheckToProcessAccountingLinks()
        {
            WriteToAccountingLinkLog("CheckToProcessAccountingLinks: Start", false);
            List<AccountingLink> links = GetUnProcessedAccountingLinks();
            var linkCount = links?.Count ?? 0;
            var counter = 0;
            WriteToAccountingLinkLog(string.Format("CheckToProcessAccountingLinks: Link Count = {0}", linkCount), false);
            foreach (var link in links)
            {
                counter++;
                WriteToAccountingLinkLog(string.Format("CheckToProcessAccountingLinks: Processing {0} of {1} - (LinkID={2}, CheckID={3}, VoidFlag={4}, Action={5})", counter, linkCount, link.Id, link.CheckId, link.VoidFlag.NullSafeTrim(), link.LinkType.ToString()), false);
                ProcessAccountingLink(link);
            }
            WriteToAccountingLinkLog("CheckToProcessAccountingLinks: End", false);
        }

        // new link comes in with info on a Check Request (a voided check)
        //  we look up the check request from is key, the check
        //  then void it just like the normal processing of a void is done
        private void ProcessAccountingLink(AccountingLink link)
        {
            // Any exception records the full exception text in ProcessErrorText and sets
            // ProcessError on the link. The link is still saved, and control returns to the
            // caller's loop.
            try
            {
                CheckRequestQueue checkRequestQueueItem = null;
                CheckRequest checkRequest = null;
                // Comment-only links skip both lookups, so checkRequest and checkRequestQueueItem
                // stay null. Only the Void and Change branches use them.
                if (link.LinkType != AccountingLinkType.CommentOnly)
                {
                    checkRequestQueueItem = _checkRequestQueueRepository.ById(link.CheckId.GetValueOrDefault());
                    // An Id of 0 is treated the same as no record. The throw is caught below and
                    // recorded on the link.
                    if ((checkRequestQueueItem == null) || (checkRequestQueueItem.Id == 0))
                        throw new Exception($"AccountingLink.CheckId = {link.CheckId} : No Match Found in CheckRequestQueue.Id");

                    checkRequest = _checkrequestRepository.ById(checkRequestQueueItem.CheckRequestId.GetValueOrDefault());
                    if ((checkRequest == null) || (checkRequest.Id == 0))
                        throw new Exception($"CheckRequestQueue.CheckRequestId = {checkRequestQueueItem.CheckRequestId.GetValueOrDefault()} : No Match Found in CheckRequest.Id");

                    WriteToAccountingLinkLog(string.Format("CheckToProcessAccountingLinks: Check Info - LinkId={0}, CaseNumber={1},  CheckName={2}, Amount={3}", link.Id,  checkRequestQueueItem.CaseNumber, checkRequestQueueItem.CheckName, checkRequestQueueItem.Amount.GetValueOrDefault().ToString("c")), false);
                }

                // A link type other than the three handled here falls through without action and
                // is still marked processed below.
                switch (link.LinkType)
                {
                    case AccountingLinkType.Void:
                        {
                            // The request is reloaded fully before the void. SkipCaseSaves is set
                            // so the case records are not saved as part of this processing.
                            var cr = GetFullLoadedCheckRequest(checkRequest.Id);
                            cr.QueueItemAction = QItemAction.Void;
                            cr.GLOperation = CheckRequestGLOperation.VoidGL;
                            cr.SkipCaseSaves = true;
                            cr.PostDateOverride = null; // use normal timestamp
                            cr.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                            ProcessCheckRequest(cr);

                            WriteToAccountingLinkLog(string.Format("CheckToProcessAccountingLinks: LinkId={0} : VOIDED CHECK", link.Id), false);
                        }
                        break;

                    // The new check number and issue date are written to both the check request
                    // and its queue item, each with its own save. If the second save fails, the
                    // first stays committed and the link is flagged as an error.
                    case AccountingLinkType.Change:
                        checkRequest.CheckNumber = link.CheckNumber;
                        checkRequest.CheckDate = link.CheckIssueDate;
                        _checkrequestRepository.Modify(checkRequest);
                        _checkrequestRepository.UnitofWork.Save();
                        checkRequestQueueItem.CheckNumber = link.CheckNumber;
                        checkRequestQueueItem.CheckIssueDate = link.CheckIssueDate;
                        _checkRequestQueueRepository.Modify(checkRequestQueueItem);
                        _checkRequestQueueRepository.UnitofWork.Save();

                        WriteToAccountingLinkLog(string.Format("CheckToProcessAccountingLinks: LinkId={0} : Updated CHECK Number({1}) and Date({2})", link.Id, link.CheckNumber, link.CheckIssueDate.GetValueOrDefault().ToString("MM/dd/yyyy")), false);
                        break;

                    case AccountingLinkType.CommentOnly:
                        WriteToAccountingLinkLog(string.Format("CheckToProcessAccountingLinks: LinkId={0} : Comment Only ({1})", link.Id, link.VoidReason), false);
                        break;
                }

                // Processed is set only after the branch succeeds, so a failing link keeps
                // Processed unset and is picked up again only if GetUnProcessedAccountingLinks
                // returns it.
                link.Processed = true;
                _accountingLinkRepository.Modify(link);
                _accountingLinkRepository.UnitofWork.Save();
            }
            catch (Exception exc)
            {
                link.ProcessError = true;
                link.ProcessErrorText = exc.ToString();
                _accountingLinkRepository.Modify(link);
                _accountingLinkRepository.UnitofWork.Save();
            }
        }

        /// <summary>
        /// Uses the same NoLogging and ImportantLogging filtering as the accounting log, but with
        /// source "Case Management". By default an entry is neither important nor an error.
        /// </summary>
        private void WriteToCaseManagementLog(string message, bool important = false, bool error = false)
        {
            if (Setting.NoLogging)
                return;

            if (!error && !important && Setting.ImportantLogging)
                return;

            LogInfo logInfo = LogInfo.CreateNew(message, "Case Management");
            if (error)
                logInfo.LogCategory = "ERROR";
            _logInfoRepository.Add(logInfo);
            _logInfoRepository.UnitofWork.Save();
        }

        /// <summary>
        /// Returns early, logging why, when the image path setting is blank or the folder does not
        /// exist. Otherwise it processes every tif or pdf file in the folder and emails the
        /// combined status text when there is any.
        /// </summary>
        public void CheckToImportTaxCollectorCases()
        {
            WriteToCaseManagementLog("CheckToImportTaxCollectorCases: Start", false);

            var statusResult = "";
            try
            {
                if (Setting.TaxCollectorImagesUNCPath.IsEmpty())
                {
                    WriteToCaseManagementLog("CheckToImportTaxCollectorCases: TaxCollectorImagesUNCPath is blank", false);
                    WriteToCaseManagementLog("CheckToImportTaxCollectorCases: End", false);
                    return;
                }

                if (!Directory.Exists(Setting.TaxCollectorImagesUNCPath))
                {
                    WriteToCaseManagementLog($"CheckToImportTaxCollectorCases: TaxCollectorImagesUNCPath: {Setting.TaxCollectorImagesUNCPath} does not exist.", false);
                    WriteToCaseManagementLog("CheckToImportTaxCollectorCases: End", false);
                    return;
                }

                // The match is on the lower-cased name's ending, so "A.TIF" and "b.pdf" pass but
                // "c.tiff" does not. Only the top folder is listed, not subfolders.
                var cachedFilePaths = Directory.EnumerateFiles(Setting.TaxCollectorImagesUNCPath).Where(file => file.ToLower().EndsWith("tif") || file.ToLower().EndsWith("pdf")).ToList();
                WriteToCaseManagementLog($"CheckToImportTaxCollectorCases: Found {cachedFilePaths.Count} files", false);

                var counter = 0;
                foreach (string filePath in cachedFilePaths)
                {
                    counter++;

                    WriteToCaseManagementLog($"CheckToImportTaxCollectorCases: {counter} of {cachedFilePaths.Count}: {filePath}", false);
                    // Each file's returned status is appended, and the email is sent only if the
                    // combined text is not empty.
                    statusResult += ProcessTaxCollectorFile(filePath);
                }
                if (!statusResult.IsEmpty())
                    SendTaxCollectorImportStatusEmail(statusResult);
            }
            catch (Exception ex)
            {
                WriteToCaseManagementLog($"CheckToImportTaxCollectorCases: Error: " + ex.ToString(), false, true);
                // After an error, the email goes out only if some file status was already
                // collected, with the exception text appended. Any failure while sending is
                // swallowed so that the End entry in finally is still written.
                try
                {
                    if (!statusResult.IsEmpty())
                    {
                        statusResult = statusResult + ex.ToString();
                        SendTaxCollectorImportStatusEmail(statusResult);
                    }
                }
                catch
                {

                }
            }
            finally
            {
                // The finally block writes this entry on every exit from the try. On the
                // early-return paths, that comes after the End entry they already wrote.
                WriteToCaseManagementLog("CheckToImportTaxCollectorCases: End", false);
            }
        }
    }

}
