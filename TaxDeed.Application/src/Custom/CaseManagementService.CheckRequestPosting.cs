/*
 * Posts a check request and its cases to the general ledger, adjusts the party's escrow balance,
 * and persists the results. ProcessCheckRequest saves the cases, resolves the payment type from
 * settings, and then does all of its ledger, escrow, check request and case writes inside one
 * transaction scope. Snapshots of the cases and the check request are refreshed only after that
 * scope completes. UpdateSurplusAmounts totals the amounts of two kinds of case check requests,
 * creating throwaway ones when none are saved. AssignCheckRequestNumber takes the next number from
 * the "checkrequest" sequence, with retries.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Transactions;
using TaxDeed.Application.CRUD;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

using TaxDeed.Infrastructure;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

#endregion

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
        /// <summary>
        /// Returns at once for a read-only connection. Otherwise entity, its Cases and its
        /// CheckRequest must be set, because only the type lookup below tolerates nulls.
        /// </summary>
        public void ProcessCheckRequest(CheckRequestPostParms entity, bool updateSurplus)
        {
            if (TaxDeedConnection.ReadOnlyUser)
            {
                return;
            }
            TraceLogging.LogInfo("");

            // A missing request or type id looks up id 0, and the result is used only for the log
            // text.
            CheckRequestType checkrequestType = _checkRequestTypeRepository.ById(entity?.CheckRequest?.CheckRequestTypeId ?? 0);
            TraceLogging.LogInfo("ProcessCheckRequest - START " + checkrequestType?.Description);
            CheckRequest.ApprovalLevels = _approvalLevelRepository.GetAll();

            long currentIndex = 0;
            long totalCount = entity.Cases.Count;

            // Step 1 saves each case before posting. With SkipCaseSaves set, this step is skipped
            // and the cases are stored later in bulk by SaveCaseDataDuringPosting.
            if (!entity.SkipCaseSaves)
            {
                foreach (Case caseToSave in entity.Cases)
                {
                    currentIndex++;
                    Debug.WriteLine(currentIndex.ToString() + " of " + totalCount.ToString());
                    entity.RaiseMessage("Step 1 of 2 : " + "Case" + " # " + currentIndex.ToString() + " of " + totalCount.ToString());
                    Save(caseToSave);
                }
            }
            else
            {
                entity.RaiseMessage("Processing Check Request...");
            }

            // From here on, the check request being posted is the object returned by
            // ModifyAndUpdateDBCopy, not the one passed in.
            entity.CheckRequest = _checkRequestService.ModifyAndUpdateDBCopy(entity.CheckRequest);

            List<Setting> setting_objs = _settingRepository.GetAll();
            var tempSettings = new Setting.Retriever(setting_objs);
            PaymentType pmtType = null;

            // The payment type is matched by code, ignoring case. It stays null when the setting
            // is empty or no code matches, and that null is passed to every posting call.
            if (!tempSettings.GetCheckRequestPaymentType().IsEmpty())
            {
                pmtType = _paymentTypeRepository.GetAll()
                    .FirstOrDefault(t => t.Code.ToLower() == tempSettings.GetCheckRequestPaymentType().ToLower());
            }

            // The time is taken once, so every posting call in this run gets the same timestamp.
            DateTime datentime = DateTime.Now;

            entity.PostDateOverride.PostingRule = Setting.GetPostingRule();

            // The work inside is committed together only when Complete runs. An exception before
            // that leaves the transaction uncommitted, and the scope allows up to 15 minutes.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 15, 0)))
            {
                // The escrow total is computed before any ledger operation. beforebal holds the
                // party's escrow balance as read before any adjustment, or 0 when there is no
                // party.
                decimal escrowChange = FeeCalculation.TotalCheckRequestEscrowAll(entity);
                decimal beforebal = 0;

                PartyLookup plookup = null;

                if (entity.CheckRequest.PartyLookupId > 0)
                {
                    plookup = _partyLookupRepository.ById((long)entity.CheckRequest.PartyLookupId);
                }

                if (plookup != null)
                {
                    beforebal = plookup.EscrowBalance ?? 0;
                }

                // A zero escrow total drops the party, so Create, Revise and Void skip the escrow
                // update. UnVoid may reload the party below.
                if (escrowChange == 0)
                {
                    plookup = null;
                }

                switch (entity.GLOperation)
                {
                    case CheckRequestGLOperation.Create:

                        if (entity.CheckRequest.Location.IsEmpty())
                        {
                            entity.CheckRequest.Location = entity.Location;
                        }

                        entity.CheckRequest.PostGL(entity.Cases, datentime, GetUserIDForCheckRequest(entity), pmtType, false, entity.PostDateOverride, Setting, CheckRequestTypes);
                        entity.CheckRequest.PerformActiveQueueAction(entity.QueueItemAction, GetUserIDForCheckRequest(entity));

                        // A number is assigned only when none exists (null or 0).
                        // AssignCheckRequestNumber saves the sequence through its own unit of work
                        // inside this same scope.
                        if (entity.CheckRequest.CheckRequestNumber == null || entity.CheckRequest.CheckRequestNumber == 0)
                        {
                            AssignCheckRequestNumber(entity.CheckRequest);
                        }

                        if (plookup != null)
                        {
                            // Create passes the negated total. For example, an escrow total of 250
                            // calls AddToEscrowBalance with -250. Revise and Void pass the total
                            // unchanged.
                            AddToEscrowBalance(plookup, escrowChange * -1);
                            entity.CheckRequest.UpdateEscrowBalances(entity.Cases, beforebal, escrowChange * -1, plookup.EscrowBalance ?? 0, plookup.Id, plookup.PartyName.NullSafeTrim());
                        }

                        break;

                    case CheckRequestGLOperation.Revise:
                        entity.CheckRequest.ReviseGL(entity.Cases, datentime, GetUserIDForCheckRequest(entity), pmtType, entity.PostDateOverride);
                        entity.CheckRequest.PerformActiveQueueAction(entity.QueueItemAction, GetUserIDForCheckRequest(entity));

                        if (plookup != null)
                        {
                            AddToEscrowBalance(plookup, escrowChange);
                            entity.CheckRequest.UpdateEscrowBalances(entity.Cases, beforebal, escrowChange, plookup.EscrowBalance ?? 0, plookup.Id, plookup.PartyName.NullSafeTrim());
                        }

                        break;

                    case CheckRequestGLOperation.Void:
                        entity.CheckRequest.VoidGL(entity.Cases, datentime, GetUserIDForCheckRequest(entity), pmtType, entity.PostDateOverride, Setting, CheckRequestTypes);
                        entity.CheckRequest.PerformActiveQueueAction(entity.QueueItemAction, GetUserIDForCheckRequest(entity));

                        if (plookup != null)
                        {
                            AddToEscrowBalance(plookup, escrowChange);
                            entity.CheckRequest.UpdateEscrowBalances(entity.Cases, beforebal, escrowChange, plookup.EscrowBalance ?? 0, plookup.Id, plookup.PartyName.NullSafeTrim());
                        }
                        break;

                    case CheckRequestGLOperation.UnVoid:
                        entity.CheckRequest.UnVoidGL(entity.Cases, datentime, GetUserIDForCheckRequest(entity), pmtType, entity.PostDateOverride, Setting, CheckRequestTypes);
                        entity.CheckRequest.PerformActiveQueueAction(entity.QueueItemAction, GetUserIDForCheckRequest(entity));

                        // UnVoid recomputes the escrow total after UnVoidGL and reloads the party
                        // when the new total is nonzero. For example, an original total of 0 and a
                        // new total of 300 reloads the party and passes -300, with beforebal still
                        // the value read earlier.
                        escrowChange = FeeCalculation.TotalCheckRequestEscrowAll(entity);
                        if (escrowChange != 0)
                        {
                            if (entity.CheckRequest.PartyLookupId > 0)
                            {
                                plookup = _partyLookupRepository.ById((long)entity.CheckRequest.PartyLookupId);
                            }
                        }

                        if (plookup != null)
                        {
                            AddToEscrowBalance(plookup, escrowChange * -1);
                            entity.CheckRequest.UpdateEscrowBalances(entity.Cases, beforebal, escrowChange * -1, plookup.EscrowBalance ?? 0, plookup.Id, plookup.PartyName.NullSafeTrim());
                        }

                        break;
                }

                // A ReceiptGL or check request with Id 0 is added, and any other is modified. Both
                // are written by the single Save call that follows.
                foreach (ReceiptGL rgl in entity.CheckRequest.ReceiptGLs)
                {
                    if (rgl.Id == 0)
                    {
                        _receiptGLRepository.Add(rgl);
                    }
                    else
                    {
                        _receiptGLRepository.Modify(rgl);
                    }
                }

                if (entity.CheckRequest.Id == 0)
                {
                    _checkrequestRepository.Add(entity.CheckRequest);
                }
                else
                {
                    _checkrequestRepository.Modify(entity.CheckRequest);
                }

                _checkrequestRepository.UnitofWork.Save();

                // Misc cases pass the MiscCaseUpdatesLedgerBalance setting to UpdateLedgers, while
                // every other case passes true.
                foreach (Case caseItem in entity.Cases)
                {
                    if (caseItem.TypeofCase == TheCaseType.Misc)
                    {
                        caseItem.UpdateLedgers(Setting.MiscCaseUpdatesLedgerBalance);
                    }
                    else
                    {
                        caseItem.UpdateLedgers(true);
                    }
                }

                // Step 2 saves each case again, now with false as the second argument. In skip
                // mode, a single bulk call replaces these saves.
                if (!entity.SkipCaseSaves)
                {
                    currentIndex = 0;
                    foreach (Case caseToSave in entity.Cases)
                    {
                        currentIndex++;
                        entity.RaiseMessage("Step 2 of 2 : " + "Case" + " # " + currentIndex.ToString() + " of " + totalCount.ToString());
                        Save(caseToSave, false);
                    }
                }
                else
                {
                    entity.RaiseMessage("Processing Case Details...");
                    _accountingRepository.SaveCaseDataDuringPosting(entity);
                }

                // Surplus figures are recalculated case by case in memory and then saved in bulk
                // within the same transaction.
                if (updateSurplus)
                {
                    entity.Cases.ToList().ForEach(t => { UpdateSurplusAmounts(t); });

                    _accountingRepository.SaveCaseSurplusDataDuringPosting(entity);
                }

                scope.Complete();
            }

            // Snapshots are refreshed only after a successful Complete, because an exception
            // inside the scope skips these lines.
            foreach (Case caseItem in entity.Cases)
            {
                caseItem.UpdateDBCopy();
            }
            entity.CheckRequest.UpdateDBCopy();

            TraceLogging.LogInfo("ProcessCheckRequest - END");
            TraceLogging.LogInfo("");
        }

        public CheckRequestQueue GetCheckRequestQueue(long id)
        {
            return _checkRequestQueueRepository.ById(id);
        }

        /// <summary>
        /// Returns without change when ShowSurplusFields is off, or for a Surplus purchase-type
        /// case whose four surplus figures are all null or zero. Otherwise it passes the summed
        /// amount to UpdateSurplusFundsAmounts.
        /// </summary>
        public void UpdateSurplusAmounts(Case caseItem)
        {
            if (!Setting.ShowSurplusFields) { return; }

            if (caseItem.PurchaseType == PurchaseType.Surplus)
            {
                if (((caseItem.SurplusFundsToDisburse ?? 0) == 0) && ((caseItem.SurplusFees ?? 0) == 0) && ((caseItem.SurplusDisbursed ?? 0) == 0) && ((caseItem.SurplusRemaining ?? 0) == 0))
                {
                    return;
                }
            }

            decimal amount = 0;
            CaseCheckRequest crtobesaved = null;
            // Finds the case's check request whose type has ProgramControl "AuctionProceeds",
            // compared after trimming and lowercasing. A type with that ProgramControl must exist
            // in CheckRequestType.Items.
            crtobesaved = caseItem.CaseCheckRequests.FirstOrDefault(t => t.CheckRequest.CheckRequestTypeId == CheckRequestType.Items.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "AuctionProceeds".NullSafeTrimToLower()).Id);

            // A saved request (Id > 0) contributes the absolute value of its Amount. Otherwise a
            // temporary request is created, priced by UpdateCheckRequestPaidByFeeLink, counted,
            // and removed from CaseCheckRequests, so the case does not keep it.
            if ((crtobesaved != null) && (crtobesaved.Id > 0))
            {
                amount += Math.Abs((crtobesaved.Amount ?? 0));
                crtobesaved = null;
            }
            else
            {
                crtobesaved = CreateCheckRequest(caseItem);
                crtobesaved.CheckRequest.CheckRequestTypeId = CheckRequestType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "AuctionProceeds".NullSafeTrimToLower()).Id;
                UpdateCheckRequestPaidByFeeLink(caseItem, crtobesaved, false, true);
                amount += Math.Abs((crtobesaved.Amount ?? 0));
                caseItem.CaseCheckRequests.Remove(crtobesaved);
            }


            // The tax collector disbursement request follows the same saved-or-temporary rule. For
            // example, a saved auction proceeds request of -1200 and a temporary disbursement of
            // 300 give a total of 1500.
            crtobesaved = caseItem.CaseCheckRequests.FirstOrDefault(t => t.CheckRequest.CheckRequestTypeId == CheckRequestType.Items.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "taxcollectordisbursement".NullSafeTrimToLower()).Id);

            if ((crtobesaved != null) && ((crtobesaved.Id > 0)))
            {
                amount += Math.Abs((crtobesaved.Amount ?? 0));
                crtobesaved = null;
            }
            else
            {
                crtobesaved = CreateCheckRequest(caseItem);
                crtobesaved.CheckRequest.CheckRequestTypeId = CheckRequestType.Items.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "taxcollectordisbursement".NullSafeTrimToLower()).Id;
                UpdateCheckRequestPaidByFeeLink(caseItem, crtobesaved, false, true);
                amount += Math.Abs((crtobesaved.Amount ?? 0));
                caseItem.CaseCheckRequests.Remove(crtobesaved);
            }

            caseItem.UpdateSurplusFundsAmounts(amount);
        }

        /// <summary>
        /// Falls back to the service's _loggedinUserId when the parameters are null or the user id
        /// is zero or negative. GetUserIDForReceipt below applies the same rule.
        /// </summary>
        private long GetUserIDForCheckRequest(CheckRequestPostParms entity)
        {
            if (entity == null || entity.LoggedInUser <= 0)
            {
                return _loggedinUserId;
            }

            return entity.LoggedInUser;
        }

        private long GetUserIDForReceipt(ReceiptPostParams entity)
        {
            if (entity == null || entity.LoggedInUser <= 0)
            {
                return _loggedinUserId;
            }

            return entity.LoggedInUser;
        }

        /// <summary>
        /// Matches the sequence code "checkrequest" after trimming and lowercasing. When no such
        /// sequence exists, it returns silently and leaves the number unassigned.
        /// </summary>
        public void AssignCheckRequestNumber(CheckRequest checkRequest)
        {
            TraceLogging.LogInfo("AssignCheckRequestNumber");

            List<SequenceNumber> listSeqNos = _sequenceNumberRepository.GetAll().ToList();
            SequenceNumber snObj = null;

            foreach (SequenceNumber item in listSeqNos)
            {
                if (item.Code.NullSafeTrim().ToLower() == "checkrequest")
                {
                    snObj = item;
                    break;
                }
            }

            if (snObj != null)
            {
                Exception lastException = null;
                bool success = false;

                // Each attempt reloads the sequence by id, so the number is advanced from the
                // latest stored value. A failed attempt is retried up to DefaultNumberofRetries
                // times, and if that setting is zero or less the loop never runs and the plain
                // exception is thrown.
                for (int countRetry = 0; countRetry < Infrastructure.CrossCutting.Utilities.TimeDelay.TimeDelay.DefaultNumberofRetries; countRetry++)
                {
                    try
                    {
                        snObj = _sequenceNumberRepository.ById(snObj.Id);
                        checkRequest.CheckRequestNumber = snObj.GetAndAdvanceSequenceNumber();

                        // Every queue entry of the check request gets the same number before the
                        // sequence is saved.
                        foreach (CheckRequestQueue crq in checkRequest.CheckRequestQueues)
                        {
                            crq.CheckRequestNumber = checkRequest.CheckRequestNumber;
                        }

                        _sequenceNumberRepository.Modify(snObj);
                        _sequenceNumberRepository.UnitofWork.Save();

                        success = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                    }
                }

                if (!success)
                {
                    // After the last failure, the exception wraps the final error, and its message
                    // includes that error's text.
                    if (lastException != null)
                    {
                        throw new Exception("Could not assign check request number. For this reason : " + lastException.ToString(), lastException);
                    }
                    else { throw new Exception("Could not assign check request number."); }
                }
            }
        }
    }
}
