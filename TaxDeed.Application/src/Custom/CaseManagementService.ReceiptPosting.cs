/*
 * Posts a receipt to the general ledger and keeps the related cases, escrow balances, closeouts
 * and auction dates in step with it. ProcessReceipt first saves each case and the receipt on their
 * own (step 1). It then opens one transaction for the GL operation chosen by entity.GLOperation,
 * ledger updates, case saves (step 2) and surplus saves. After that transaction commits, it
 * creates, voids or unvoids automatic check-request disbursements (step 3). The private helpers do
 * the work inside the New posting: escrow adjustment, outside credit card fees, choosing a card
 * provider, charging online card payments and drawing the next receipt number with retries. The
 * ReceiptPostParams argument carries all shared state and receives progress messages through
 * RaiseMessage.
 */
#region Using...
using System;
using System.Linq;
using System.ServiceModel;
using System.Collections.Generic;
using System.Configuration;
using System.Transactions;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.Repositories;
using TaxDeed.Infrastructure.Repositories.CreditCard;
using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
#endregion

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
        #region Public Methods...

        /// <summary>
        /// Callers must pass a non-null entity with non-null Receipt, Cases and PostDateOverride.
        /// Only the receipt type lookup just below tolerates nulls. The method returns nothing;
        /// results are written back onto entity.Receipt, the cases and the repositories.
        /// </summary>
        public void ProcessReceipt(ReceiptPostParams entity)
        {
            // A read-only connection returns at once, with no log line, no progress message and no
            // change.
            if (TaxDeedConnection.ReadOnlyUser)
            {
                return;
            }

            // The receipt type is used only for the start log line. A missing id falls back to 0,
            // and the description may then log as empty.
            var receiptType = _receiptTypeRepository.ById(entity?.Receipt?.ReceiptTypeId ?? 0);

            TraceLogging.LogInfo("");
            TraceLogging.LogInfo($"ProcessReceipt - START {receiptType?.Description}");

            DateTime startTime = DateTime.Now;

            long caseIndex = 0;
            long caseCount = entity.Cases.Count;

            // This is the step total shown in progress messages. Example: a New receipt with no
            // PriorCashierDate gives "3", and so does any Void or UnVoid; a Revise gives "2".
            // These are the step-3 conditions below, except that the receipt-type flag checked
            // there is not considered here.
            string steps = "2";
            if (entity.GLOperation == ReceiptGLOperation.New)
            {
                if (!entity.Receipt.PriorCashierDate.HasValue || entity.AutoDisburseEvenIfPriorPosted)
                {
                    steps = "3";
                }
            }
            if (entity.GLOperation == ReceiptGLOperation.Void || entity.GLOperation == ReceiptGLOperation.UnVoid)
            {
                steps = "3";
            }

            // Step 1 saves every case before the receipt is stored and outside the
            // TransactionScope opened below. These saves therefore do not depend on Complete being
            // reached later. With SkipCaseSaves, the case data is instead written by the
            // repository calls inside the scope.
            if (!entity.SkipCaseSaves)
            {
                foreach (Case case_ in entity.Cases)
                {
                    caseIndex++;
                    System.Diagnostics.Debug.WriteLine($"{caseIndex.ToString()} of {caseCount.ToString()}");
                    entity.RaiseMessage($"Step 1 of {steps} : Case # {caseIndex.ToString()} of {caseCount.ToString()}");
                    Save(case_);
                }
            }
            else
            {
                entity.RaiseMessage("Processing Receipt...");
            }

            // An Id of 0 marks an unsaved receipt. Saving here gives it a real Id before GL
            // posting, and the step-3 disbursement calls later pass that Id.
            if (entity.Receipt.Id == 0)
            {
                _receiptRepository.Add(entity.Receipt);
            }
            else
            {
                _receiptRepository.Modify(entity.Receipt);
            }

            _receiptRepository.UnitofWork.Save();

            // The configured posting rule is copied onto the override before it is handed to any
            // GL method below.
            entity.PostDateOverride.PostingRule = Setting.GetPostingRule();

            // TransactionScopeOption.Required joins an ambient transaction or creates one, with a
            // 15-minute timeout. Everything up to Complete is committed together. An exception
            // before Complete rolls back the database work done inside when the scope is disposed.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 15, 0)))
            {
                long closeoutId = 0;


                // This check runs only for a first posting of a New receipt that has no receipt
                // number. Each payment with a positive CloseOutId keeps it only if that closeout
                // is reconciled.
                if (entity.GLOperation == ReceiptGLOperation.New)
                {
                    if (entity.Receipt.ReceiptNumber.GetValueOrDefault(0) == 0)
                    {
                        foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                        {
                            if (payment.CloseOutId != null)
                            {
                                if (payment.CloseOutId > 0)
                                {
                                    closeoutId = payment.CloseOutId.Value;
                                    // Cashier reconciliation is checked first and supervisor
                                    // reconciliation only when that is not true. Example: Cashier
                                    // null and Supervisor true keeps the id. Both null or false,
                                    // or a closeout that is not found, sets the id to 0.
                                    bool cashReconciled = false;
                                    CloseOut closeout = null;
                                    if (closeoutId > 0)
                                    {
                                        closeout = _closeoutRepository.ById((int)closeoutId);
                                    }

                                    if (closeout != null)
                                    {
                                        if (closeout.CashierReconciled.HasValue)
                                        {
                                            cashReconciled = closeout.CashierReconciled.Value;
                                        }
                                    }

                                    if (cashReconciled == false)
                                    {
                                        if (closeout != null)
                                        {
                                            if (closeout.SupervisorReconciled.HasValue)
                                            {
                                                cashReconciled = closeout.SupervisorReconciled.Value;
                                            }
                                        }
                                    }

                                    if (cashReconciled == false)
                                    {
                                        // The drawer was NOT RECONCILED so we assign the GL with a 0 closeoutID.
                                        payment.CloseOutId = 0;
                                    }
                                }
                            }
                        }
                    }
                }

                // The closeout id is read back from the payments after any resets above. When it
                // comes out 0 and the operation is not Remove, a closeout is resolved instead. An
                // override uses the override cashier and post date; otherwise the receipt's user
                // and the current time are used.
                closeoutId = entity.Receipt.GetCloseOutIdFromPayments();
                DateTime dateTimeOfPost = DateTime.Now;
                if (closeoutId == 0 && entity.GLOperation != ReceiptGLOperation.Remove)
                {
                    if (entity.PostDateOverride.Overriden)
                    {
                        closeoutId = _accountingService.GetCloseOutId(entity.PostDateOverride.CashierID, entity.PostDateOverride.PostDate);
                    }
                    else
                    {
                        closeoutId = _accountingService.GetCloseOutId(GetUserIDForReceipt(entity), dateTimeOfPost);
                    }
                }

                // Reconciled status is worked out the same way as for payments, but once for the
                // resolved closeout. A closeout id of 0, or one that is not found, leaves
                // isReconciled false. The value is passed to every GL method.
                CloseOut closeOut = null;
                bool isReconciled = false;
                if (closeoutId > 0)
                {
                    closeOut = _closeoutRepository.ById((int)closeoutId);
                    if (closeOut != null)
                    {
                        if (closeOut.CashierReconciled.HasValue)
                        {
                            isReconciled = closeOut.CashierReconciled.Value;
                        }
                    }

                    if (isReconciled == false)
                    {
                        if (closeOut != null)
                        {
                            if (closeOut.SupervisorReconciled.HasValue)
                            {
                                isReconciled = closeOut.SupervisorReconciled.Value;
                            }
                        }
                    }
                }




                // All settings are loaded only to read the same-day non-closed GL deletion flag.
                // Revise, Void and UnVoid pass that flag on.
                List<Setting> settingList = _settingRepository.GetAll().ToList();
                var settingRetriever = new Domain.Entities.Setting.Retriever(settingList);
                bool bDeleteSameDayNonClosedGLEntries = settingRetriever.GetDeleteSameDayNonClosedGLEntries();


                // amountOfEscrow is the receipt's escrow total, and amountOfEscrowBefore is the
                // party's stored balance, with null read as 0. When the escrow total is 0, lookup
                // is cleared, so New, Revise and Void make no escrow change. UnVoid recomputes the
                // total and may reload the lookup.
                decimal amountOfEscrow = FeeCalculation.TotalReceiptEscrowAll(entity);
                decimal amountOfEscrowBefore = 0;
                PartyLookup lookup = null;
                if (entity.Receipt.PartyLookupId > 0)
                {
                    lookup = _partyLookupRepository.ById(entity.Receipt.PartyLookupId.Value);
                }
                if (lookup != null)
                {
                    amountOfEscrowBefore = lookup.EscrowBalance.GetValueOrDefault(0);
                }
                if (amountOfEscrow == 0)
                {
                    lookup = null;
                }

                // Only New, Revise, Void and UnVoid have cases here. Any other operation, Remove
                // included, skips GL posting and escrow and goes straight to the saves below.
                switch (entity.GLOperation)
                {
                    case ReceiptGLOperation.New:
                        // A receipt with an empty location takes the entity's location, and
                        // entity.Case is given the same location.
                        if (StringExtensions.IsEmpty(entity.Receipt.Location))
                        {
                            entity.Receipt.Location = entity.Location;
                            entity.Case.Location = entity.Location;
                        }
                        // The resolved closeout and each payment's own closeout get the entity
                        // location only when theirs is empty. Existing locations are never
                        // overwritten.
                        if (closeOut != null)
                        {
                            if (StringExtensions.IsEmpty(closeOut.Location))
                            {
                                closeOut.Location = entity.Location;
                                _closeoutRepository.Modify(closeOut);
                            }
                        }
                        foreach (ReceiptPayment payment in entity.Receipt.ReceiptPayments)
                        {
                            if (payment.CloseOutId != null)
                            {
                                if (payment.CloseOutId > 0)
                                {
                                    CloseOut paymentCloseOut = _closeoutRepository.ById(payment.CloseOutId.Value);
                                    if (paymentCloseOut != null && StringExtensions.IsEmpty(paymentCloseOut.Location))
                                    {
                                        paymentCloseOut.Location = entity.Location;
                                        _closeoutRepository.Modify(paymentCloseOut);
                                    }
                                }
                            }
                        }
                        // The GL entries for all cases are posted with the resolved closeout id
                        // and reconciled flag, using the same timestamp taken above.
                        entity.Receipt.PostGL(entity.Cases, dateTimeOfPost, GetUserIDForReceipt(entity), closeoutId, isReconciled, entity.PostDateOverride);

                        // A receipt number is assigned only on a first posting, and online card
                        // payments are charged only then. A non-empty ProcessMessage throws
                        // CreditCardException. That leaves the scope without Complete, so the
                        // database changes made inside it, including the sequence advance and
                        // payment saves, are rolled back.
                        if (entity.Receipt.ReceiptNumber == null || (entity.Receipt.ReceiptNumber == 0))
                        {
                            AssignReceiptNumber(entity.Receipt);

                            // ProcessMessage is cleared first so that only messages produced by
                            // the two calls below can trigger the throw.
                            entity.Receipt.ProcessMessage = null;
                            UpdatePaymentsWithOutSideCreditCardFees(entity.Receipt);
                            ProcessCreditCardPayments(entity.Receipt);

                            if (!String.IsNullOrWhiteSpace(entity.Receipt.ProcessMessage))
                            {
                                throw new Domain.Entities.Custom.CreditCardException(entity.Receipt.ProcessMessage);
                            }
                        }
                        // Null is read as 0, so the count goes null→1 and 2→3. The leading unary
                        // plus has no effect.
                        entity.Receipt.PostCount = +(entity.Receipt.PostCount.GetValueOrDefault()) + 1;

                        entity.Receipt.OnReceiptNumberPostedCountChange();

                        // A New posting takes the escrow out of the party balance. Example: a
                        // balance of 100 and escrow of 30 gives AddToEscrowBalance(-30) and a new
                        // balance of 70. UpdateEscrowBalances then receives before=100, change=-30
                        // and after=70.
                        if (lookup != null)
                        {
                            AddToEscrowBalance(lookup, amountOfEscrow * -1);
                            entity.Receipt.UpdateEscrowBalances(entity.Cases, amountOfEscrowBefore, amountOfEscrow * -1, lookup.EscrowBalance.GetValueOrDefault(0), lookup.Id, lookup.PartyName.NullSafeTrim());
                        }

                        break;
                    case ReceiptGLOperation.Revise:
                        // ReviseGL fills payoutTotal through ref. That total, not the receipt
                        // escrow, is what is added back to the party balance.
                        decimal payoutTotal = 0M;

                        // A normal revision passes payment id 0, false and NSFOption.Credit. An
                        // NSF or un-NSF revision passes that payment's id, its NSF flag and the
                        // configured NSF option, so NSFOrUnNSFRevisionPayment must be non-null in
                        // that branch.
                        if (entity.IsNSFOrUnNSFRevision == false)
                        {
                            entity.Receipt.ReviseGL(entity.Cases, dateTimeOfPost, GetUserIDForReceipt(entity), isReconciled, bDeleteSameDayNonClosedGLEntries, entity.PostDateOverride, 0, false, NSFOption.Credit, ref payoutTotal);
                            if (lookup != null)
                            {
                                amountOfEscrow = payoutTotal; // *** Amount of escrow is payout total
                                AddToEscrowBalance(lookup, amountOfEscrow);
                                entity.Receipt.UpdateEscrowBalances(entity.Cases, amountOfEscrowBefore, amountOfEscrow, lookup.EscrowBalance.GetValueOrDefault(0), lookup.Id, lookup.PartyName.NullSafeTrim());
                            }
                        }
                        else
                        {
                            entity.Receipt.ReviseGL(entity.Cases, dateTimeOfPost, GetUserIDForReceipt(entity), isReconciled, bDeleteSameDayNonClosedGLEntries, entity.PostDateOverride, entity.NSFOrUnNSFRevisionPayment.Id, entity.NSFOrUnNSFRevisionPayment.NSF.GetValueOrDefault(), Setting.NSFOption, ref payoutTotal);
                            if (lookup != null)
                            {
                                AddToEscrowBalance(lookup, payoutTotal);
                                entity.Receipt.UpdateEscrowBalances(entity.Cases, amountOfEscrowBefore, payoutTotal, lookup.EscrowBalance.GetValueOrDefault(0), lookup.Id, lookup.PartyName.NullSafeTrim());
                            }
                        }
                        break;
                    case ReceiptGLOperation.Void:
                        // A Void adds the escrow back, the opposite of New. Example: a balance of
                        // 70 with escrow of 30 returns to 100.
                        entity.Receipt.VoidGL(entity.Cases, dateTimeOfPost, GetUserIDForReceipt(entity), isReconciled, bDeleteSameDayNonClosedGLEntries, closeoutId, entity.PostDateOverride);
                        if (lookup != null)
                        {
                            AddToEscrowBalance(lookup, amountOfEscrow);
                            entity.Receipt.UpdateEscrowBalances(entity.Cases, amountOfEscrowBefore, amountOfEscrow, lookup.EscrowBalance.GetValueOrDefault(0), lookup.Id, lookup.PartyName.NullSafeTrim());
                        }
                        break;
                    case ReceiptGLOperation.UnVoid:
                        // An UnVoid recomputes the escrow after UnVoidGL and reloads the party
                        // when the result is non-zero. It then subtracts the escrow as New does. A
                        // recomputed 0 with a lookup still set changes no balance but still
                        // records a zero change.
                        entity.Receipt.UnVoidGL(entity.Cases, dateTimeOfPost, GetUserIDForReceipt(entity), isReconciled, bDeleteSameDayNonClosedGLEntries, closeoutId, entity.PostDateOverride);

                        // Update Escrow
                        amountOfEscrow = FeeCalculation.TotalReceiptEscrowAll(entity);
                        if (amountOfEscrow != 0)
                        {
                            if (entity.Receipt.PartyLookupId > 0)
                            {
                                lookup = _partyLookupRepository.ById(entity.Receipt.PartyLookupId.Value);
                            }
                        }
                        if (lookup != null)
                        {
                            AddToEscrowBalance(lookup, amountOfEscrow * -1);
                            entity.Receipt.UpdateEscrowBalances(entity.Cases, amountOfEscrowBefore, amountOfEscrow * -1, lookup.EscrowBalance.GetValueOrDefault(0), lookup.Id, lookup.PartyName.NullSafeTrim());
                        }

                        break;
                }

                // The receipt is saved as soon as GL posting finishes. The SkipCaseSaves branch
                // below saves it again.
                _receiptRepository.Modify(entity.Receipt);
                _receiptRepository.UnitofWork.Save();

                // Lien cases update ledger balances only when MiscCaseUpdatesLedgerBalance allows
                // it. Every other case type always updates them.
                foreach (var case_ in entity.Cases)
                {
                    if (case_.TypeofCase == TheCaseType.Lien)
                    {
                        case_.UpdateLedgers(Setting.MiscCaseUpdatesLedgerBalance);
                    }
                    else
                    {
                        case_.UpdateLedgers(true);
                    }
                }

                // Auction dates are updated only when CheckForAuctionDepositReceipt is set, the
                // receipt is of the buyer auction deposit type and it has never been posted by a
                // cashier. A null PriorCashierDate reads as MinValue. When the flag is set, a
                // receipt type with that ProgramControl must exist.
                List<CaseAuctionDate> UpdatedAuctionDateList = new List<CaseAuctionDate>();
                // UPDATE CASE AUCTION DATE STATUS:
                if (entity.CheckForAuctionDepositReceipt)
                {
                    var receiptTypeAuctionDeposit = _receiptTypeRepository.GetAll().ToList().FirstOrDefault(t => t.ProgramControl.CompareValue() == "buyerauctiondeposit").Id;
                    if (entity.Receipt.ReceiptTypeId == receiptTypeAuctionDeposit)
                    {
                        if (entity.Receipt.PriorCashierDate.GetValueOrDefault() == DateTime.MinValue)
                        {
                            foreach (Case caseItem in entity.Cases)
                            {
                                CaseAuctionDate aucDate = caseItem.GetCurrentCaseAuctionDate();
                                if (aucDate != null)
                                {
                                    // The status is trimmed and compared without regard to case.
                                    // Only a non-posted current auction date for the case's own
                                    // AuctionDateId is marked POSTED. Bidder details come from the
                                    // last bidder party and the receipt. Payment type and
                                    // reference come from the first payment, so the receipt needs
                                    // at least one payment.
                                    if (aucDate.Status.NullSafeTrimToLower() != "posted")
                                    {
                                        if (aucDate.AuctionDateId.GetValueOrDefault() == caseItem.AuctionDateId.GetValueOrDefault())
                                        {
                                            aucDate.Status = "POSTED";
                                            aucDate.BidderOnlineAuctionNumber = caseItem.Parties.LastOrDefault(t => t.PartyTypeId == caseItem.PartyTypeForBidder)?.OnLineAuctionNumber.NullSafeTrim();
                                            aucDate.BidderName = entity.Receipt.ReceiptName;
                                            aucDate.BidderAddress1 = entity.Receipt.Address1;
                                            aucDate.BidderAddress2 = entity.Receipt.Address2;
                                            aucDate.BidderCity = entity.Receipt.City;
                                            aucDate.BidderState = entity.Receipt.State;
                                            aucDate.BidderZip = entity.Receipt.Zip;
                                            aucDate.BidderPhone = caseItem.Parties.LastOrDefault(t => t.PartyTypeId == caseItem.PartyTypeForBidder)?.Phone;
                                            aucDate.BidderBid = caseItem.HighBid.GetValueOrDefault();
                                            aucDate.BidderDeposit = entity.Receipt.ReceiptAmount;
                                            aucDate.NoBids = false;
                                            aucDate.PaymentTypeId = entity.Receipt.ReceiptPayments.ToList()[0].PaymentTypeId.GetValueOrDefault();
                                            aucDate.PaymentReferenceNumber = entity.Receipt.ReceiptPayments.ToList()[0].ReferenceNumber.NullSafeTrim();

                                            // This list reaches the repository only in the
                                            // SkipCaseSaves branch below. Otherwise the auction
                                            // date objects are changed in place only.
                                            UpdatedAuctionDateList.Add(aucDate);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }


                // Step 2 saves each case again inside the transaction, now passing false to Save.
                // The skip branch instead saves the receipt and hands case data and auction dates
                // to the repository's bulk posting methods.
                if (entity.SkipCaseSaves == false)
                {
                    caseIndex = 0;

                    foreach (Case case_ in entity.Cases)
                    {
                        caseIndex++;
                        entity.RaiseMessage($"Step 2 of {steps} : Case # {caseIndex.ToString()} of {caseCount.ToString()}");
                        Save(case_, false);
                    }
                }
                else
                {
                    _receiptRepository.Modify(entity.Receipt);
                    _receiptRepository.UnitofWork.Save();

                    entity.RaiseMessage("Processing Case Details...");


                    _accountingRepository.SaveCaseDataDuringPosting(entity);
                    if (UpdatedAuctionDateList != null)
                    {
                        if (UpdatedAuctionDateList.Count > 0)
                        {
                            _accountingRepository.UpdateCaseAuctionDateStatuses(UpdatedAuctionDateList);
                        }
                    }
                }

                // These calls run in both branches. UpdateDBCopy runs on the receipt, then surplus
                // amounts are updated for each case before being saved in one repository call.
                entity.Receipt.UpdateDBCopy();
                entity.Cases.ToList().ForEach(t =>
                {
                    UpdateSurplusAmounts(t);
                });

                _accountingRepository.SaveCaseSurplusDataDuringPosting(entity);


                // Complete only marks the scope to commit. The commit or rollback happens when the
                // using block disposes it.
                transactionScope.Complete();
            }



            // Step 3 runs after the commit and only when cases are saved, so a failure here does
            // not undo the posting. A New receipt auto-disburses check requests when its type
            // allows it and it has no prior cashier date, or the entity forces it. Void and UnVoid
            // reverse or restore those disbursements.
            if (entity.SkipCaseSaves == false)
            {
                // ReceiptTypeId must resolve to an existing type here, because its flag is read
                // without a null check.
                var t = _receiptTypeRepository.ById(entity.Receipt.ReceiptTypeId.GetValueOrDefault());
                if (t.DoNotAutoDisburseCheckRequests.GetValueOrDefault() == false && entity.GLOperation == ReceiptGLOperation.New)
                {
                    if (!entity.Receipt.PriorCashierDate.HasValue || entity.AutoDisburseEvenIfPriorPosted)
                    {
                        caseIndex = 0;
                        foreach (Case case_ in entity.Cases)
                        {
                            caseIndex++;
                            System.Diagnostics.Debug.WriteLine($"{caseIndex.ToString()} of {caseCount.ToString()}");
                            entity.RaiseMessage($"Step 3 of {steps} : Case # {caseIndex.ToString()} of {caseCount.ToString()}");
                            AutoDisburseCheckRequests(case_, entity.Receipt.Id, entity.PostDateOverride);
                        }
                    }
                }

                if (entity.GLOperation == ReceiptGLOperation.Void)
                {
                    caseIndex = 0;

                    foreach (Case case_ in entity.Cases)
                    {
                        caseIndex++;
                        System.Diagnostics.Debug.WriteLine($"{caseIndex.ToString()} of {caseCount.ToString()}");
                        entity.RaiseMessage($"Step 3 of {steps} : Case # {caseIndex.ToString()} of {caseCount.ToString()}");
                        VoidAutoDisburseCheckRequests(case_, entity.Receipt.Id, entity.PostDateOverride);
                    }
                }

                if (entity.GLOperation == ReceiptGLOperation.UnVoid)
                {
                    caseIndex = 0;

                    foreach (Case case_ in entity.Cases)
                    {
                        caseIndex++;
                        System.Diagnostics.Debug.WriteLine($"{caseIndex.ToString()} of {caseCount.ToString()}");
                        entity.RaiseMessage($"Step 3 of {steps} : Case # {caseIndex.ToString()} of {caseCount.ToString()}");
                        UnVoidAutoDisburseCheckRequests(case_, entity.Receipt.Id, entity.PostDateOverride);
                    }
                }
                foreach (Case case_ in entity.Cases)
                {
                    case_.UpdateDBCopy();
                }
            }

            // In the format string, {1} is milliseconds, {0} is total seconds and {2} is total
            // minutes.
            DateTime endTime = DateTime.Now;

            TimeSpan ts = endTime.Subtract(startTime);

            string report = string.Format(" ProcessReceipt - Time: {1} Miliseconds  ({0} Seconds)  ({2} Minutes)", ts.TotalSeconds, ts.TotalMilliseconds, ts.TotalMinutes);
            TraceLogging.LogInfo("ProcessReceipt - END");
            TraceLogging.LogInfo(report);
        }
        #endregion

        #region Private Methods...

        /// <summary>
        /// A zero amount or a null lookup does nothing. A null balance starts at 0, so null + 30
        /// gives 30. Only the in-memory entity changes; no repository call is made here, and
        /// persistence rests on the saves that follow.
        /// </summary>
        private void AddToEscrowBalance(PartyLookup lookup, decimal amount)
        {
            if (amount == 0)
            {
                return;
            }
            if (lookup == null)
            {
                return;
            }
            if (lookup.EscrowBalance == null)
            {
                lookup.EscrowBalance = 0;
            }
            lookup.EscrowBalance += amount;
        }
      
        /// <summary>
        /// A formula containing % is a percentage of the payment amount: "3.5%" on 200.00 gives
        /// 7.00. Any other formula is a fixed fee: "2.50" gives 2.50. An unparsable formula leaves
        /// TryParse at 0, so the fee becomes 0. A percentage formula needs PaymentAmount to have a
        /// value.
        /// </summary>
        private void UpdatePaymentsWithOutSideCreditCardFees(Receipt receipt)
        {
            TraceLogging.LogInfo("UpdatePaymentsWithOutSideCreditCardFees");

            DateTime startTime = DateTime.Now;

            PaymentType paymentType = null;
            string formula = "";
            decimal amount = 0;
            foreach (ReceiptPayment payment in receipt.ReceiptPayments)
            {
                TraceLogging.LogInfo("UpdatePaymentsWithOutSideCreditCardFees: PaymentTypeID=" + payment.PaymentTypeId.GetValueOrDefault(0));
                // Payments with no payment type, or whose type has an empty formula, keep their
                // existing OutsideCreditCardFee.
                paymentType = GetPaymentTypeForPayment(payment);
                TraceLogging.LogInfo("UpdatePaymentsWithOutSideCreditCardFees: PT=" + paymentType);

                if (paymentType != null)
                {
                    formula = paymentType.OutsideCCFormula.NullSafeTrim();
                    if (!formula.IsEmpty())
                    {
                        TraceLogging.LogInfo("UpdatePaymentsWithOutSideCreditCardFees: formula=" + formula);
                        if (formula.IndexOf("%") > -1)
                        {
                            formula = formula.Replace("%", "");
                            decimal.TryParse(formula, out amount);
                            amount = (payment.PaymentAmount.Value * amount) / 100;
                        }
                        else
                        {
                            decimal.TryParse(formula, out amount);
                        }
                        payment.OutsideCreditCardFee = amount;
                    }
                }
            }

            DateTime endTime = DateTime.Now;

            TimeSpan ts = endTime.Subtract(startTime);

            // {0} here is the seconds component of the TimeSpan, not total seconds, so 61.5 s logs
            // as 1.
            var report = string.Format("  UpdatePaymentsWithOutSideCreditCardFees Time: {1} Miliseconds  ({0} Seconds)", ts.Seconds, ts.TotalMilliseconds);
            TraceLogging.LogInfo(report);
        }

        /// <summary>
        /// A null payment, or a missing or zero PaymentTypeId, returns null without querying the
        /// repository.
        /// </summary>
        private PaymentType GetPaymentTypeForPayment(ReceiptPayment payment)
        {
            if (payment == null)
            {
                return null;
            }
            return GetPaymentTypeByID((int)payment.PaymentTypeId.GetValueOrDefault(0));
        }

        private PaymentType GetPaymentTypeByID(int Id)
        {
            if (Id == 0)
            {
                return null;
            }
            return _paymentTypeRepository.ById(Id);
        }

        /// <summary>
        /// The provider setting is matched through CompareValue against three known names. Any
        /// other value returns null.
        /// </summary>
        private ICreditCardProvider GetCreditCardProvider()
        {
            var setting = Setting;
            switch (setting.GetCreditCardProvider().CompareValue())
            {
                case "swipeforkids":
                    return new SwipeForKidsCreditCardProvider();
                case "ncourt":
                    return new NCourtCreditCardProvider();
                case "openpay":
                    return new OpenPayCreditCardProvider();
            }

            return null;
        }

        /// <summary>
        /// Cards are charged only when the provider settings report no ErrorText; otherwise that
        /// text becomes ProcessMessage, which makes the caller throw.
        /// </summary>
        private void ProcessCreditCardPayments(Receipt receipt)
        {
            TraceLogging.LogInfo("ProcessCreditCardPayments");

            var loader = GetCreditCardProvider();

            var creditCardProvider = new CreditCardProviderSetting(Setting);

            if (String.IsNullOrWhiteSpace(creditCardProvider.ErrorText))
            {
                // Only payments that carry CreditInfo and have the creditonline payment type are
                // charged. This Where is lazy and is enumerated again when the message is built
                // below.
                var paymentLines = receipt.ReceiptPayments.Where((x) => x.CreditInfo != null && FeeCalculation.CheckPaymentType(x.PaymentTypeId.GetValueOrDefault(0), "creditonline"));

                loader.SetupSettings(creditCardProvider);

                foreach (var p in paymentLines)
                {
                    // Previous response and error values are cleared before each charge, so the
                    // message only reflects this attempt. Each payment is saved right after its
                    // charge.
                    p.CreditInfo.Response = null;
                    p.CreditInfo.ErrorMessage = null;
                    loader.ProcessPayment(p, receipt);
                    _receiptPaymentRepository.Modify(p);
                    _receiptPaymentRepository.UnitofWork.Save();
                }

                // Each failed payment adds one line in the form "Description - Amount - Error",
                // and the lines are joined by newlines. No failures give an empty message.
                receipt.ProcessMessage = String.Join(Environment.NewLine, paymentLines.Where((x) => !String.IsNullOrWhiteSpace(x.CreditInfo.ErrorMessage)).Select((x) => $"{_paymentTypeRepository.ById((int)x.PaymentTypeId.GetValueOrDefault()).Description} - {x.PaymentAmount} - {x.CreditInfo.ErrorMessage}").ToArray());
            }
            else
            {
                receipt.ProcessMessage = creditCardProvider.ErrorText;
            }
        }

        /// <summary>
        /// The sequence row whose trimmed code is "receipt", ignoring case, supplies the number. If
        /// no such row exists, the method returns and leaves ReceiptNumber unchanged.
        /// </summary>
        public void AssignReceiptNumber(Receipt receipt)
        {
            TraceLogging.LogInfo("AssignReceiptNumber");

            var sequenceNumbers = _sequenceNumberRepository.GetAll().ToList();

            SequenceNumber sequenceNumber = null;

            foreach (SequenceNumber number in sequenceNumbers)
            {
                if (number.Code.NullSafeTrim().ToLower() == "receipt")
                {
                    sequenceNumber = number;
                    break;
                }
            }

            if (sequenceNumber != null)
            {
                Exception e = null;
                bool foundOne = false;

                // Each attempt re-reads the sequence row, so a retry works from the current stored
                // value rather than the one that failed. Up to DefaultNumberofRetries attempts are
                // made.
                for (int x = 0; x < TimeDelay.DefaultNumberofRetries; x++)
                {
                    try
                    {
                        sequenceNumber = _sequenceNumberRepository.ById(sequenceNumber.Id);
                        receipt.ReceiptNumber = sequenceNumber.GetAndAdvanceSequenceNumber();
                        _sequenceNumberRepository.Modify(sequenceNumber);
                        _sequenceNumberRepository.UnitofWork.Save();
                        foundOne = true;
                    }
                    catch (Exception f)
                    {
                        // Only the last failure is kept. It is wrapped in the exception thrown
                        // once all attempts fail.
                        e = f;
                        continue;
                    }

                    // This line is reached only after a successful save, ending the retries.
                    break;
                }

                if (!foundOne)
                {
                    if (e != null)
                    {
                        // A retry count of 0 makes no attempt, so e stays null and the plain
                        // message is thrown.
                        throw new Exception("Could not assign receipt number. For this reason : " + e.ToString(), e);
                    }
                    else
                    {
                        throw new Exception("Could not assign receipt number.");
                    }

                }
            }
        }
        #endregion
    }
}
