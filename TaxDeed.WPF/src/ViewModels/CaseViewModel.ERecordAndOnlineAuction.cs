/*
 * Runs two unattended background jobs for the case screen and also handles several case-screen
 * commands. The first job sends electronic-recording documents and checks for their return. The
 * second exchanges data with an online auction: it submits cases, applies auction results,
 * payments and deposits to matching cases, and removes each result, payment and deposit file once
 * it has been handled. The other commands calculate a recertify amount, re-add fee sets, recompute
 * sheriff and mail fees on SelectedCase and SelectedPartyAddress, and open a country link. Every
 * job writes through LogInfoService. The auction log honours the NoLogging and ImportantLogging
 * settings; the electronic-recording log does not.
 */
namespace TaxDeed.WPF.ViewModels
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using TaxDeed.Domain.Entities;
    using TaxDeed.Infrastructure.CrossCutting.Utilities;
    using TaxDeed.ServiceAgent;
    using TaxDeed.WPF.Utility;
    using System.Linq.Expressions;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using System.ServiceModel;
    using System.CodeDom;
    using Telerik.Windows;
    using static System.Collections.Specialized.BitVector32;
    using CrystalDecisions.CrystalReports.Engine;
#endregion

    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region ERecord

        /// <summary>
        /// Writes every message unfiltered with the "ERecord" source, unlike
        /// WriteToTaxDeedOnlineAuctionLog, which checks logging settings and sets categories.
        /// </summary>
        private void WriteToTaxDeedERecordLog(string message)
        {
            LogInfo logInfo = LogInfo.CreateNew(message, "ERecord");
            ServiceLocator.LogInfoService.Add(logInfo);
        }

        /// <summary>
        /// The submit pass runs before the receive pass. Each pass asks ERecordManagementService
        /// for its own list, and neither pass catches exceptions.
        /// </summary>
        private void DoERecordServiceWork()
        {
            CheckToSubmitDocumentsToERecord();
            CheckToReceiveDocumentsBackFromERecord();
        }

        private void CheckToSubmitDocumentsToERecord()
        {
            // The management service returns the records due for submission; each one is resolved
            // to its document and case before it is handed back to SubmitDocument.
            List<ERecord> erecords = ServiceLocator.ERecordManagementService.GetDocumentsToSubmit();
            Document document = null;
            Case simpleCase = null;

            foreach (ERecord erecord in erecords)
            {
                document = ServiceLocator.ERecordManagementService.GetDocumentById(erecord.DocumentId.GetValueOrDefault());
                // When a record's document can no longer be loaded, the record is set to ERROR
                // with the text "Document Deleted" and persisted. Only that record is skipped, and
                // the loop goes on to the rest.
                if (document == null)
                {
                    erecord.Status = "ERROR";
                    erecord.Errors = "Document Deleted";
                    ServiceLocator.ERecordService.ModifyAndUpdateDBCopy(erecord);
                    WriteToTaxDeedERecordLog("CheckToReceiveDocumentsBackFromERecord: erecordId=" + erecord.Id +
                        "  Document Deleted" + erecord.DocumentId.GetValueOrDefault());
                    continue;
                }
                // When the document has no CaseId, the lookup is made with id 0 rather than
                // skipped, so SubmitDocument gets whatever case that lookup returns.
                simpleCase = ServiceLocator.ERecordManagementService.GetSimpleCaseById(document.CaseId ?? 0);
                WriteToTaxDeedERecordLog("ERecord Service - SubmitDocument: erecord id=" + erecord.Id);
                ServiceLocator.ERecordManagementService.SubmitDocument(erecord, document, simpleCase);
            }
        }

        private void CheckToReceiveDocumentsBackFromERecord()
        {
            // Follows the submit pass step for step, but hands each record to
            // CheckToReceiveDocument instead of SubmitDocument.
            List<ERecord> erecords = ServiceLocator.ERecordManagementService.GetDocumentsToReceive();
            Document document = null;

            foreach (ERecord erecord in erecords)
            {
                document = ServiceLocator.ERecordManagementService.GetDocumentById(erecord.DocumentId.GetValueOrDefault());
                // A missing document is handled exactly as in the submit pass: the record is
                // marked ERROR, persisted and skipped.
                if (document == null)
                {
                    erecord.Status = "ERROR";
                    erecord.Errors = "Document Deleted";
                    ServiceLocator.ERecordService.ModifyAndUpdateDBCopy(erecord);
                    WriteToTaxDeedERecordLog("CheckToReceiveDocumentsBackFromERecord: erecordId=" + erecord.Id +
                        "  Document Deleted" + erecord.DocumentId.GetValueOrDefault());
                    continue;
                }

                Case simpleCase = ServiceLocator.ERecordManagementService.GetSimpleCaseById(document.CaseId ?? 0);
                ServiceLocator.ERecordManagementService.CheckToReceiveDocument(erecord, document, simpleCase);
            }
        }

        #endregion

        #region Online Auction Service

        /// <summary>
        /// The four auction passes run in a fixed order, and each has its own try/catch, so an
        /// exception in one pass does not stop the next. Results are applied before payments
        /// because the payment pass defers a payment when its case reports that it cannot yet be
        /// processed.
        /// </summary>
        private void DoOnlineAuctionServiceWork()
        {
            CheckToSubmitDocumentsToOnlineAuction();
            CheckForAuctionResultsFromOnlineAuction();
            CheckForAuctionPaymentsFromOnlineAuction();
            CheckForDeposits();
        }

        /// <summary>
        /// Read from the auction settings on every access. When it is true, the results pass
        /// records results without processing receipts, without no-bid actions and without marking
        /// the auction date POSTED.
        /// </summary>
        private bool AuctionReviewFirst
        {
            get { return ServiceLocator.OnlineAuctionService.Setting.OnlineAuctionReviewFirst; }
        }

        /// <summary>
        /// Copied onto each case in the payment pass. When it is true, receipts from both payments
        /// and deposits are posted with ReceiptGLOperation.NoGL.
        /// </summary>
        private bool AuctionReviewPaymentsFirst
        {
            get { return ServiceLocator.OnlineAuctionService.Setting.OnlineAuctionReviewPaymentsFirst; }
        }

        /// <summary>
        /// Loads each case with its receipts by id and submits it. Cases that cannot be found are
        /// logged as errors and skipped. An exception ends the whole pass, so the remaining ids
        /// wait for a later run. The End entry's own failure is swallowed in finally.
        /// </summary>
        private void CheckToSubmitDocumentsToOnlineAuction()
        {
            try
            {
                WriteToTaxDeedOnlineAuctionLog("Submit Cases - Start", false);
                var caseIds = ServiceLocator.OnlineAuctionService.GetCasesToSubmit();
                Case tdCase = null;
                // idx is a one-based counter used for "n of m" progress text; for example, the
                // third of five ids logs "Case: 3 of 5".
                long totalCases = 0;
                long idx = 0;
                if (caseIds != null)
                {
                    totalCases = caseIds.Count;
                }
                WriteToTaxDeedOnlineAuctionLog("Submit Cases - Found " + totalCases + " Cases", false);

                foreach (long cId in caseIds)
                {
                    idx++;
                    WriteToTaxDeedOnlineAuctionLog("Submit Cases - Case: " + idx + " of " + totalCases +
                        " - Getting CaseID =" + cId, false);
                    tdCase = ServiceLocator.OnlineAuctionService.GetCaseAndReceiptsById(cId);
                    if (tdCase == null)
                    {
                        WriteToTaxDeedOnlineAuctionLog("Submit Cases - Case: " + idx + " of " + totalCases +
                            " - Case Not Found With CaseID =" + cId, false, true);
                        continue;
                    }
                    // Marked important so that the submission entry is still written when
                    // ImportantLogging limits the log to important and error entries.
                    WriteToTaxDeedOnlineAuctionLog("Submit Cases - Case: " + idx + " of " + totalCases +
                        " - Submitting CaseID =" + tdCase.Id +
                        " Case # " + tdCase.CaseNumber, true);
                    ServiceLocator.OnlineAuctionService.SubmitCase(tdCase);
                }

            }
            catch (Exception ex) { WriteToTaxDeedOnlineAuctionLog("Submit Cases - Exception: " + ex.ToString(), false, true); }
            finally { try { WriteToTaxDeedOnlineAuctionLog("Submit Cases - End", false); } catch { } }
        }

        /// <summary>
        /// Each result file holds case results, matched to cases by FileNumber against the case
        /// number. A result is applied only when the case exists and has a current auction date
        /// that does not report itself as posted. An exception jumps to catch, which leaves the
        /// current file unremoved and skips all later files.
        /// </summary>
        private void CheckForAuctionResultsFromOnlineAuction()
        {
            try
            {
                WriteToTaxDeedOnlineAuctionLog("Process Auction Results - Start", false);
                List<TaxDeed.Domain.Entities.Custom.OnlineAuction.OnlineAuctionResultData> auctionResults = ServiceLocator.OnlineAuctionService.GetAuctionResults();
                Case tdCase = null;
                CaseAuctionDate cad = null;
                long totalResultFiles = 0;
                long totalCases = 0;
                if (auctionResults != null)
                {
                    totalResultFiles = auctionResults.Count;
                }
                long idx = 0;
                long idx2 = 0;
                WriteToTaxDeedOnlineAuctionLog("Process Auction Results - Found " + totalResultFiles + " Auction Result Files", false);
                // idx2 counts files across the pass, while idx is reset for each file and counts
                // cases within it.
                foreach (var auctionResult in auctionResults)
                {
                    idx2++;
                    totalCases = 0;
                    if (auctionResult.Cases != null)
                    {
                        totalCases = auctionResult.Cases.Count;
                    }
                    idx = 0;
                    WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles + " - Found " + totalCases + " Cases  FileName=" + auctionResult.SourceKey, false);
                    foreach (var caseResult in auctionResult.Cases)
                    {
                        idx++;
                        WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles +
                            " Case: " + idx + " of " + totalCases +
                            " - Getting Case CaseNumber=" + caseResult.FileNumber, false);
                        tdCase = ServiceLocator.OnlineAuctionService.GetCaseAndReceiptsByCaseNumber(caseResult.FileNumber);
                        if (tdCase == null)
                        {
                            WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles +
                                " Case: " + idx + " of " + totalCases +
                                " - Case Not Found With CaseNumber=" + caseResult.FileNumber, false, true);
                            continue;
                        }

                        // The review setting is stamped on the case before
                        // UpdateCaseWithAuctionResults runs. Every later branch in this iteration
                        // reads tdCase.AuctionReviewFirst rather than the setting.
                        tdCase.AuctionReviewFirst = AuctionReviewFirst;

                        cad = tdCase.GetCurrentCaseAuctionDate();

                        if(cad == null)
                        {
                            WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles +
                                " Case: " + idx + " of " + totalCases +
                                " - Case Auction Date missing from Case CaseID=" + tdCase.Id +
                                " Case #: " + tdCase.CaseNumber, false, true);

                            continue;
                        }

                        // A posted auction date is skipped. In non-review mode, this loop sets
                        // Status to POSTED further down once the result has been handled.
                        if (cad.IsPosted())
                        {
                            WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles +
                                " Case: " + idx + " of " + totalCases +
                                " - Case Auction Date ALREADY POSTED from Case CaseID=" + tdCase.Id +
                                " Case #: " + tdCase.CaseNumber, false, true);

                            continue;
                        }

                        WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles +
                            " Case: " + idx + " of " + totalCases +
                            " - UpdateCaseWithAuctionResults CaseID=" + tdCase.Id +
                            " Case #: " + tdCase.CaseNumber, true);

                        // The returned receipt parameters are used only for cases with a bid
                        // outside review mode. The auction date is saved immediately, and saved
                        // again after its status may change.
                        ReceiptPostParams rp = ServiceLocator.OnlineAuctionService.UpdateCaseWithAuctionResults(tdCase, cad, caseResult);

                        ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(cad);

                        
                        // Four outcomes are possible. A bid outside review mode posts a receipt,
                        // and a no-bid outside review mode runs the optional no-bid actions below.
                        // In review mode neither happens, and the date is saved without being
                        // posted.
                        if (!caseResult.NoBid && !tdCase.AuctionReviewFirst)
                        {
                            // When no receipt parameters come back, the rest of this case is
                            // skipped, including the POSTED stamp and second save. The result file
                            // is still removed after the loop.
                            if (rp == null)
                            {
                                WriteToTaxDeedOnlineAuctionLog("Process Auction Results - - File: " + idx2 + " of " + totalResultFiles + 
                                    " Case: " + idx + " of " + totalCases + 
                                    " - Entity is NULL With CaseID=" + tdCase.Id +
                                    " Case #: " + tdCase.CaseNumber, false, true);

                                continue;
                            }
                            WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles +
                                " Case: " + idx + " of " + totalCases +
                                " - ProcessReceipt CaseID=" + tdCase.Id +
                                " Case #: " + tdCase.CaseNumber, true);
                            ServiceLocator.CaseManagementService.ProcessReceipt(rp);
                        }

                        if (caseResult.NoBid && !tdCase.AuctionReviewFirst)
                        {
                            // Two independent settings control the no-bid actions: adding
                            // struck-off fees through PerformAction, and adding a new owner party.
                            if (ServiceLocator.OnlineAuctionService.Setting.AddStruckFeesForNoBidAuctions)
                            {
                                ServiceLocator.CaseManagementService.PerformAction(
                                    tdCase, ActionProgramControls.StruckOffFees);
                            }
                            if (ServiceLocator.OnlineAuctionService.Setting.AddNewOwnerNoBidAuctions)
                            {
                                // Builds the new owner by copying contact fields from the
                                // applicant party. Its party type comes from PartyTypeForNewOwner.
                                // It gets one PartyAddress filled from the applicant's First*
                                // address fields. When there is no applicant, nothing is added and
                                // the case is not saved.
                                Party newP = Party.CreateNew();
                                Party oldP = tdCase.PartyForApplicant;
                                if (oldP != null)
                                {
                                    newP.OnLineAuctionNumber = oldP.OnLineAuctionNumber;
                                    newP.BadCheck = oldP.BadCheck;
                                    newP.PartyTypeId = tdCase.PartyTypeForNewOwner;  
                                    newP.PartyName = oldP.PartyName;
                                    newP.CareOf = oldP.CareOf;
                                    newP.Business = oldP.Business;
                                    newP.Phone = oldP.Phone;
                                    newP.Email = oldP.Email;
                                    newP.Fax = oldP.Fax;
                                    newP.Address1 = oldP.Address1;
                                    newP.Address2 = oldP.Address2;
                                    newP.City = oldP.City;
                                    newP.State = oldP.State;
                                    newP.Zip = oldP.Zip;

                                    tdCase.Parties.Add(newP);

                                    // The address is created for this case and attached to the new
                                    // party before its fields are filled in; the Save call that
                                    // follows persists the case with both.
                                    PartyAddress pa = PartyAddress.CreateNew(tdCase);
                                    newP.PartyAddresses.Add(pa);

                                    pa.Address1 = oldP.FirstAddress1;
                                    pa.Address2 = oldP.FirstAddress2;
                                    pa.City = oldP.FirstCity;
                                    pa.State = oldP.FirstState;
                                    pa.Zip = oldP.FirstZip;
                                    pa.Country = oldP.FirstCountry;

                                    ServiceLocator.CaseManagementService.Save(tdCase);
                                }
                            }
                        }


                        WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles + 
                            " Case: " + idx + " of " + totalCases + 
                            " - CaseAuctionDateServiceUpdate CaseID=" + tdCase.Id +
                            " Case #: " + tdCase.CaseNumber, true);

                        // Only outside review mode is the date marked POSTED. In review mode it is
                        // saved unposted, so a later posting step can still recognise it as
                        // unposted.
                        if (!tdCase.AuctionReviewFirst)
                        {
                            cad.Status = "POSTED";
                        }

                        ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(cad);

                    }
                    // This reuses idx and totalCases after the inner loop, so it reports the last
                    // case reached, for example "3 of 3".
                    WriteToTaxDeedOnlineAuctionLog("Process Auction Results - File: " + idx2 + " of " + totalResultFiles + 
                        " RemoveAuctionResultsFile: " + idx + " of " + totalCases, true);

                    // Passed as an alert with important set to false.
                    // WriteToTaxDeedOnlineAuctionLog therefore drops it when ImportantLogging is
                    // on, and otherwise stores it in the ALERT category.
                    WriteToTaxDeedOnlineAuctionLog("Received Auction Results for Sale Date: " +
                        auctionResult.GetAuctionDate(), false, false, true);
                    // The file is removed after all of its cases have been visited, including
                    // cases that were skipped because they were not found, had no auction date or
                    // were already posted.
                    ServiceLocator.OnlineAuctionService.RemoveAuctionResultsFile(auctionResult);

                }

            }
            catch (Exception ex) { WriteToTaxDeedOnlineAuctionLog("Process Auction Results - Exception: " + ex.ToString(), false, true); }
            finally { try { WriteToTaxDeedOnlineAuctionLog("Process Auction Results - End", false); } catch { } }
        }

        /// <summary>
        /// Each payment file targets one case through paymentData.Case.FileNumber. Applied payments
        /// post a receipt, and the file is then removed. Deferred payments keep their file, so the
        /// same payment is tried again on a later run.
        /// </summary>
        private void CheckForAuctionPaymentsFromOnlineAuction()
        {
            try
            {
                WriteToTaxDeedOnlineAuctionLog("Apply Payments - Start", false);
                List<TaxDeed.Domain.Entities.Custom.OnlineAuction.OnlineAuctionPaymentData> auctionPayments = ServiceLocator.OnlineAuctionService.GetPaymentFiles();
                Case tdCase = null;

                long totalPayments = 0;
                if (auctionPayments != null)
                {
                    totalPayments = auctionPayments.Count;
                }
                long idx = 0;
                WriteToTaxDeedOnlineAuctionLog("Apply Payments - Found " + totalPayments + " Payments", false);
                foreach (var paymentData in auctionPayments)
                {
                    idx++;
                    WriteToTaxDeedOnlineAuctionLog("Apply Payments - Payment: " + idx + " of " + totalPayments +
                        " - Getting Case CaseNumber=" + paymentData.Case.FileNumber +
                        "  FileName=" + paymentData.SourceKey, false);
                    tdCase = ServiceLocator.OnlineAuctionService.GetCaseAndReceiptsByCaseNumber(paymentData.Case.FileNumber);
                    if (tdCase == null)
                    {
                        WriteToTaxDeedOnlineAuctionLog("Apply Payments - Payment: " + idx + " of " + totalPayments +
                            " - Case Not Found With CaseNumber=" + paymentData.Case.FileNumber, false, true);
                        continue;
                    }

                    // Because of short-circuit evaluation, SkipPayment is consulted only when the
                    // case cannot yet take the payment. A payment type marked skip lets the
                    // payment through anyway. An unknown payment type throws, which ends the whole
                    // pass.
                    if (!tdCase.CanAuctionPaymentBeProcessed() && !this.SkipPayment(paymentData))
                    {
                        WriteToTaxDeedOnlineAuctionLog("Apply Payments - Payment: " + idx + " of " + totalPayments +
                            " - Delay Processing Until Auction Results Completed - CaseNumber=" + paymentData.Case.FileNumber, false, true);
                        ServiceLocator.OnlineAuctionService.LogInfoMessageIfNotExists("Delaying Payment Until Auction Results are Completed for Case #: " + paymentData.Case.FileNumber);
                        continue;
                    }

                    // Unlike the results pass, the case flag is taken from the payments review
                    // setting.
                    tdCase.AuctionReviewFirst = AuctionReviewPaymentsFirst;

                    WriteToTaxDeedOnlineAuctionLog("Apply Payments - Payment: " + idx + " of " + totalPayments +
                        " - ApplyPaymentToCase CaseID =" + tdCase.Id + " Case # " + paymentData.Case.FileNumber, true);
                    ReceiptPostParams rp = ServiceLocator.OnlineAuctionService.ApplyPaymentToCase(tdCase, paymentData);
                    // When ApplyPaymentToCase returns nothing, no receipt is posted, but the
                    // payment file is still removed below.
                    if (rp != null)
                    {
                        if (AuctionReviewPaymentsFirst)
                        {
                            rp.GLOperation = ReceiptGLOperation.NoGL;
                        }
                        WriteToTaxDeedOnlineAuctionLog("Apply Payments - Payment: " + idx + " of " + totalPayments +
                            " - ProcessReceipt CaseID =" + tdCase.Id + " Case # " + paymentData.Case.FileNumber, true);
                        ServiceLocator.CaseManagementService.ProcessReceipt(rp);
                    }
                    
                    WriteToTaxDeedOnlineAuctionLog("Apply Payments - Payment: " + idx + " of " + totalPayments +
                        " - RemovePaymentFile CaseID =" + tdCase.Id + " Case # " + paymentData.Case.FileNumber, true);

                    WriteToTaxDeedOnlineAuctionLog("Received Payment for Case #: " + paymentData.Case.FileNumber,
                        false, false, true);
                    ServiceLocator.OnlineAuctionService.RemovePaymentFile(paymentData);

                }

            }
            catch (Exception ex) { WriteToTaxDeedOnlineAuctionLog("Apply Payments - Exception: " + ex.ToString(), false, true); }
            finally { try { WriteToTaxDeedOnlineAuctionLog("Apply Payments - End", false); } catch { } }
        }

        /// <summary>
        /// Finds the first payment type whose OnlineAuctionCode matches the file's first payment
        /// PayType, comparing both sides through CompareValue. It returns that type's
        /// OnlineAuctionSkip value, treating null as false. It throws when no type matches or the
        /// match has Id 0.
        /// </summary>
        private bool SkipPayment(TaxDeed.Domain.Entities.Custom.OnlineAuction.OnlineAuctionPaymentData paymentData)
        {
            PaymentType payType = null;
            foreach (var pt in ServiceLocator.PaymentTypeService.GetAll())
            {
                if (pt.OnlineAuctionCode.CompareValue() == paymentData.FirstPayment.PayType.CompareValue())
                {
                    payType = pt;
                    break;
                }
            }
            if (payType == null || payType.Id == 0)
            {
                throw new Exception("ApplyPaymentToCase - Auction Payment Type=" + paymentData.FirstPayment.PayType + " NOT Found");
            }
            if (payType.OnlineAuctionSkip.GetValueOrDefault())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each deposit file gets a newly created escrow case, then the deposit is applied and a
        /// receipt posted. The file is removed even when no receipt parameters come back. An
        /// exception stops the pass before later deposits, leaving their files in place.
        /// </summary>
        private void CheckForDeposits()
        {
            try
            {
                WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Start", false);
                List<TaxDeed.Domain.Entities.Custom.OnlineAuction.OnlineAuctionDeposit> deposits = ServiceLocator.OnlineAuctionService.GetDepositFiles();
                Case tdCase = null;

                long totalDeposits = 0;
                if (deposits != null)
                {
                    totalDeposits = deposits.Count;
                }
                long idx = 0;
                WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Found " + totalDeposits + " Deposits", false);
                foreach (var deposit in deposits)
                {
                    idx++;
                    WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Deposit: " + idx + " of " + totalDeposits +
                        deposit.BidderInfo() +
                        " - Creating Case for FileName=" + deposit.SourceKey, false);
                    // A new case is created before the deposit is applied, so every deposit
                    // reaching this line produces a case whether or not ApplyDeposit returns
                    // receipt parameters.
                    tdCase = ServiceLocator.OnlineAuctionService.CreateNewEscrowCase("");
                    WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Deposit: " + idx + " of " + totalDeposits +
                        deposit.BidderInfo() +
                        " - ApplyDeposit CaseID =" + tdCase.Id + " Case # " + tdCase.CaseNumber, true);
                    ReceiptPostParams rp = ServiceLocator.OnlineAuctionService.ApplyDeposit(tdCase, deposit);
                    if (rp != null)
                    {
                        if (AuctionReviewPaymentsFirst)
                        {
                            rp.GLOperation = ReceiptGLOperation.NoGL;
                        }
                        WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Deposit: " + idx + " of " + totalDeposits +
                            deposit.BidderInfo() +
                            " - ProcessReceipt CaseID =" + tdCase.Id + " Case # " + tdCase.CaseNumber, true);
                        ServiceLocator.CaseManagementService.ProcessReceipt(rp);
                    }
                    WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Deposit: " + idx + " of " + totalDeposits +
                        deposit.BidderInfo() +
                        " - RemoveDepositFile CaseID =" + tdCase.Id + " Case # " + tdCase.CaseNumber, true);

                    WriteToTaxDeedOnlineAuctionLog("Received Deposit for Case #: " + tdCase.CaseNumber,
                        false, false, true);
                    ServiceLocator.OnlineAuctionService.RemoveDepositFile(deposit);

                }

            }
            catch (Exception ex) { WriteToTaxDeedOnlineAuctionLog("Apply Deposits - Exception: " + ex.ToString(), false, true); }
            finally { try { WriteToTaxDeedOnlineAuctionLog("Apply Deposits - End", false); } catch { } }
        }

        /// <summary>
        /// NoLogging suppresses everything, errors included. ImportantLogging keeps only entries
        /// flagged important or exception. The alert check runs after the exception check, so a
        /// call passing both flags ends up with the "ALERT" category rather than "ERROR".
        /// </summary>
        private void WriteToTaxDeedOnlineAuctionLog(string message, bool important, bool exception = false, bool alert = false)
        {
            if (ServiceLocator.OnlineAuctionService.Setting.NoLogging)
            {
                return;
            }
            if (!exception && !important && ServiceLocator.OnlineAuctionService.Setting.ImportantLogging)
            {
                return;
            }
            LogInfo logInfo = LogInfo.CreateNew(message, "OnlineAuction");
            if (exception)
            {
                logInfo.LogCategory = "ERROR";
            }
            if (alert)
            {
                logInfo.LogCategory = "ALERT";
            }
            ServiceLocator.LogInfoService.Add(logInfo);
        }

        #endregion

        #region Recertify

        /// <summary>
        /// Read from the global settings on every get; this view model raises no change
        /// notification for it.
        /// </summary>
        public bool ShowRecertifyButton
        {
            get
            {
                return Singleton.Setting.ShowRecertifyButton;
            }
        }

        /// <summary>
        /// A new command object is built on each get, wrapping ShowRecertifyAmount.
        /// </summary>
        public ICommand ShowRecertifyAmountCommand
        {
            get { return new DelegateCommand(new Action(ShowRecertifyAmount)); }
        }

        /// <summary>
        /// The prompt defaults to the current time, and cancelling returns before the case changes.
        /// The sale date is set to the chosen date temporarily so that UpdateFees yields
        /// RecertifyAmount. Under a US culture, 1234.5 formats as "$1,234.50" and is shown as
        /// "1,234.50". The finally block restores the original sale date and fees even when the
        /// input box throws.
        /// </summary>
        private void ShowRecertifyAmount()
        {
            CheckToSaveFeesIfNeeded();

            DateTime? saleDate = SelectedCase.SaleDate;
            GetDateParms parms = new GetDateParms();
            parms.Date = DateTime.Now;
            parms.Label = "Enter the new Certification Date";
            parms = NavigationController.ShowGetDateView(parms);
            if (parms.Selected == false)
            {
                return;
            }

            try
            {
                SelectedCase.SaleDate = parms.Date;
                SelectedCase.UpdateFees();
                decimal amt = this.SelectedCase.RecertifyAmount;
                Singleton.InputBox("Recertify Amount",
                    "Copy this amount to a new case:", amt.ToString("c").Replace("$", ""));
            }
            finally
            {
                SelectedCase.SaleDate = saleDate;
                SelectedCase.UpdateFees();
            }

        }

        #endregion

        #region ReAdd Fees
        public ICommand ReAddExistingFeesCommand
        {
            get { return new DelegateCommand(new Action(ReAddExistingFees)); }
        }

        /// <summary>
        /// Existing fees are re-added through the service and dates are rechecked. Fees whose
        /// program control compares equal to "dr513.19.1" are then dated on the sale date, or on
        /// the default DateTime when the sale date is null. Case fee totals are recalculated last.
        /// </summary>
        private void ReAddExistingFees()
        {
            ServiceLocator.CaseManagementService.AddExistingFees(SelectedCase);
            UpdateDatesCheck();

            foreach (CaseFee cf in SelectedCase.CaseFees)
            {
                string progControl = cf.ProgramControl.CompareValue();
                if (progControl == "dr513.19.1")
                {
                    cf.FeeDate = SelectedCase.SaleDate.GetValueOrDefault();
                }
            }

            UpdateCaseFees();
        }

        public ICommand ReAddDefaultFeesCommand
        {
            get { return new DelegateCommand(new Action(ReAddDefaultFees)); }
        }
        /// <summary>
        /// Same steps as ReAddExistingFees, except that the service adds the default fee set.
        /// </summary>
        private void ReAddDefaultFees()
        {
            ServiceLocator.CaseManagementService.AddDefaultFees(SelectedCase);
            UpdateDatesCheck();

            foreach (CaseFee cf in SelectedCase.CaseFees)
            {
                string progControl = cf.ProgramControl.CompareValue();
                if (progControl == "dr513.19.1")
                {
                    cf.FeeDate = SelectedCase.SaleDate.GetValueOrDefault();
                }
            }

            UpdateCaseFees();
        }

        public ICommand ReAddActiveFeesCommand
        {
            get { return new DelegateCommand(new Action(ReAddActiveFees)); }
        }

        /// <summary>
        /// Same steps as ReAddExistingFees, except that the service adds the active fee set.
        /// </summary>
        private void ReAddActiveFees()
        {
            ServiceLocator.CaseManagementService.AddActiveFees(SelectedCase);
            UpdateDatesCheck();

            foreach (CaseFee cf in SelectedCase.CaseFees)
            {
                string progControl = cf.ProgramControl.CompareValue();
                if (progControl == "dr513.19.1")
                {
                    cf.FeeDate = SelectedCase.SaleDate.GetValueOrDefault();
                }
            }

            UpdateCaseFees();
        }

        #endregion

        #region Sheriff

        public ICommand CaseSheriffPostingChangedCommand
        {
            get { return new SimpleDelegateCommand(new Action(CaseSheriffPostingChanged)); }
        }

        /// <summary>
        /// When posting is checked, the fee is the local sheriff's DefaultCost times
        /// BuildingsToPost; for example, a cost of 40 and 3 buildings gives 120. An unchecked box,
        /// a missing sheriff or a null cost gives 0. Case fees are then recalculated and sheriffs
        /// added if needed.
        /// </summary>
        private void CaseSheriffPostingChanged()
        {
            if (SelectedCase.SheriffPosting.GetValueOrDefault(false))
            {
                var s = ServiceLocator.SheriffService.ById(Setting.Getlocalsheriffid());
                if (s == null)
                {
                    SelectedCase.SheriffFee = 0;
                }
                else
                {
                    SelectedCase.SheriffFee = (decimal)(s.DefaultCost.GetValueOrDefault(0) * SelectedCase.BuildingsToPost);
                }
            }
            else
            {
                SelectedCase.SheriffFee = 0;
            }

            UpdateCaseFees();
            AddSheriffsIfNeeded();
        }

        public ICommand PartyAddressSheriffPostingChangedCommand
        {
            get { return new SimpleDelegateCommand(new Action(PartyAddressSheriffPostingChanged)); }
        }

        /// <summary>
        /// Does nothing while _addressBeingSelected is set. An address with a sheriff id above zero
        /// takes that sheriff's DefaultCost once, with no building multiplier. No sheriff, or a
        /// sheriff that cannot be found, gives 0. MailChanged runs at the end, so mail fees are
        /// recalculated too.
        /// </summary>
        private void PartyAddressSheriffPostingChanged()
        {
            if (_addressBeingSelected) { return; }

            if (SelectedPartyAddress != null)
            {
                if (SelectedPartyAddress.SheriffId.GetValueOrDefault(0) > 0)
                {
                    var s = ServiceLocator.SheriffService.ById(SelectedPartyAddress.SheriffId.GetValueOrDefault(0));
                    if (s == null)
                    {
                        SelectedPartyAddress.SheriffFee = 0;
                    }
                    else
                    {
                        SelectedPartyAddress.SheriffFee = s.DefaultCost.GetValueOrDefault(decimal.Zero);
                    }
                }
                else
                {
                    SelectedPartyAddress.SheriffFee = 0;
                }
            }

            UpdateCaseFees();
            AddSheriffsIfNeeded();
            MailChanged();
        }

        /// <summary>
        /// Loaded lazily on first get with a default-constructed Sheriff at index 0, ahead of the
        /// loaded ones. The getter raises no notification; only the setter does.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Sheriff> Sheriffs
        {
            get
            {
                if (_sheriffs == null)
                {
                    _sheriffs = new System.Collections.ObjectModel.ObservableCollection<Sheriff>(ServiceLocator.SheriffService.GetAll());
                    _sheriffs.Insert(0, new Sheriff());
                }
                return _sheriffs;
            }
            set
            {
                _sheriffs = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Sheriffs"));
            }
        }

        #endregion

        #region Mail

        public ICommand MailChangedCommand
        {
            get { return new SimpleDelegateCommand(new Action(MailChanged)); }
        }

        /// <summary>
        /// A null ForeignAddress counts as domestic, which zeroes the foreign mail fee. A foreign
        /// address clears CertifiedMail, so in this handler foreign wins over certified. Mail fees
        /// and case fees are then recalculated.
        /// </summary>
        private void MailChanged()
        {
            if (_addressBeingSelected) { return; }

            if (SelectedPartyAddress != null)
            {
                if (SelectedPartyAddress.ForeignAddress.GetValueOrDefault(false) == false)
                {
                    SelectedPartyAddress.ForeignMailFee = 0;
                }
                if(SelectedPartyAddress.ForeignAddress.GetValueOrDefault() == true)
                {
                    if(SelectedPartyAddress.CertifiedMail.GetValueOrDefault() == true)
                    {
                        SelectedPartyAddress.CertifiedMail = false;
                    }
                }
            }
            CheckMailFees();
            UpdateCaseFees();
        }

        public ICommand MailChangedCertCommand
        {
            get { return new SimpleDelegateCommand(new Action(MailChangedCert)); }
        }

        /// <summary>
        /// The reverse rule applies here: when both flags are set, certified wins, and foreign is
        /// cleared with its fee zeroed. MailChanged then runs, sees a domestic address and leaves
        /// CertifiedMail as it is.
        /// </summary>
        private void MailChangedCert()
        {
            if (_addressBeingSelected) { return; }

            if (SelectedPartyAddress != null)
            {
                if (SelectedPartyAddress.ForeignAddress.GetValueOrDefault() == true)
                {
                    if (SelectedPartyAddress.CertifiedMail.GetValueOrDefault() == true)
                    {
                        SelectedPartyAddress.ForeignAddress = false;
                        SelectedPartyAddress.ForeignMailFee = 0;
                    }
                }
            }
            MailChanged();
        }

        public ICommand SearchForeignMailCommand
        {
            get { return new SimpleDelegateCommand(new Action(SearchForeignMail)); }
        }

        /// <summary>
        /// Looks up the link for the selected address's country, or for an empty name when no
        /// address is selected, and hands it to Process.Start, which opens it with the system's
        /// default handler.
        /// </summary>
        private void SearchForeignMail()
        {
            string link = "";
            if (SelectedPartyAddress != null)
            {
                link = Country.GetLinkByName(SelectedPartyAddress.Country);
            }
            else
            {
                link = Country.GetLinkByName("");
            }

            System.Diagnostics.Process.Start(link);
        }

        #endregion

    }
}
