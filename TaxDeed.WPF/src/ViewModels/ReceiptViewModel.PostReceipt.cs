/*
 * Checks whether the selected receipt may be posted and, if so, posts it, and exposes the flags
 * and helpers that decide whether a receipt and its payments can still be edited. PostReceipt
 * first guards against running twice, checks the location preference and the user's right, and
 * runs a chain of validations on payments, parties, case fees, balance and applicant disbursement
 * funds. It then asks for confirmation, saves, hands the receipt to the case management service,
 * and runs auto-disbursement, reminders and optional receipt imaging. Any validation failure shows
 * a message and returns before anything is saved. CanPost, the reconciliation test and
 * HasPermision are shared with the editing bindings, and CheckToAddNSFFee adds an NSF fee, and an
 * NSF document when that type exists, to the selected case and links it to a new receipt fee row.
 */
using ImageGear.Display.NET;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Telerik.Windows.Controls.TimeBar;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using Point = System.Windows.Point;

namespace TaxDeed.WPF.ViewModels
{
    public partial class ReceiptViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Every exit from this method, whether an early return, a rejected validation or an
        /// exception, passes through the outer finally. That finally clears _postingReceipt, so a
        /// failed attempt never leaves posting blocked.
        /// </summary>
        void PostReceipt()
        {
            // The flag makes a second call that arrives while a post is still running return at
            // once, so the receipt cannot be processed twice.
            if (_postingReceipt == true) { return; } // allready posting
            _postingReceipt = true;
            try
            {
                // Posted or voided receipts, and an empty selection, stop here with no message.
                if (CanPost() == false) { return; }

                // The user's location preference must be set before posting. If it is empty, the
                // user is sent to the Preferences workspace and nothing is posted.
                if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty() == true)
                {
                    _messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
                    NavigationController.NavigateToWorkspace(Workspace.Preferences);
                    return;
                }

                // When the user lacks the right, HasPermision opens the override window. Posting
                // continues only if that override succeeds.
                if (HasPermision(RightConstants.PostReceipt, "Post Receipt") == false) { return; }

                var Parm = Entity;

                #region Validation
                if (Parm.Receipt.ReceiptPayments.Count == 0) { _messageBoxService.Show("Cannot Post: A Receipt needs at least one payment", "Cannot Post"); return; } // must have at least one payment

                // Each payment is checked in turn, and the first failing check shows its message
                // and ends the whole post.
                foreach (var payment in Parm.Receipt.ReceiptPayments)
                {
                    if (payment.PaymentTypeId.GetValueOrDefault() == 0) { _messageBoxService.Show("Cannot Post: Payment Type not Selected.", "Cannot Post"); return; }
                    if (payment.PaymentAmount.GetValueOrDefault() <= 0) { _messageBoxService.Show("Cannot Post: All Payments must have Amounts greater than zero.", "Cannot Post"); return; }

                    // The credit card details are required only while the receipt number is still
                    // 0, and only for a payment type whose program control is creditonline.
                    if (Parm.Receipt.ReceiptNumber == 0)
                    {
                        var paymentType = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == payment.PaymentTypeId.GetValueOrDefault());
                        if (paymentType != null)
                        {
                            if (paymentType.ProgramControl.CompareValue() == "creditonline")
                            {
                                if (payment.CreditInfo == null) { _messageBoxService.Show("Cannot Post: Credit Card Info Not Filled Out.", "Cannot Post"); return; } // must have credit info filled out if credit selected
                            }
                        }
                    }

                    // The escrow deposit receipt type is looked up again for every payment.
                    // EscrowDepositPayment is true only when such a type exists, its Id is
                    // positive and it is this receipt's type.
                    var paymenttypeEscrowDeposit = ServiceLocator.ReceiptTypeService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "escrowdeposit");
                    bool EscrowDepositPayment = (paymenttypeEscrowDeposit != null && paymenttypeEscrowDeposit.Id > 0 && Parm.Receipt.ReceiptTypeId == paymenttypeEscrowDeposit.Id) ? true : false;
                    PaymentType GetPaymentTypesType = null;
                    GetPaymentTypesType = PaymentTypes.FirstOrDefault(t => t.Id == payment.PaymentTypeId.GetValueOrDefault());
                    
                    if (GetPaymentTypesType != null)
                    {
                        if (GetPaymentTypesType.ProgramControl.CompareValue() == "escrow")
                        {
                            if (EscrowDepositPayment) { _messageBoxService.Show("Cannot Post: Cannot use an Escrow Payment to Pay for Escrow Despoit", "Cannot Post"); return; }
                            PartyLookup EscrowPayee = null; ;
                            // The party comes from Entity.CaseReceipt and must resolve to a party
                            // lookup record. If it does not, EscrowPayee stays null and the escrow
                            // payment is rejected.
                            Party casePayee = SelectedCase.Parties.FirstOrDefault(t => t.Id == Entity.CaseReceipt.PartyId.GetValueOrDefault());
                            if (casePayee != null && casePayee.PartyLookupId > 0) { EscrowPayee = ServiceLocator.PartyLookupService.ById(casePayee.PartyLookupId.GetValueOrDefault()); }
                            // The payment is rejected unless the party may pay from escrow and
                            // keeps at least its minimum balance afterward. For example, a balance
                            // of 500, a payment of 200 and a minimum of 400 give 300, which is
                            // below 400, so it is rejected. A null minimum counts as 0.
                            if (EscrowPayee == null || (!EscrowPayee.CanEscrowPayment.GetValueOrDefault() || (EscrowPayee.EscrowBalance.GetValueOrDefault() - payment.PaymentAmount.GetValueOrDefault()) < EscrowPayee.MinAllowedEscrowBalance.GetValueOrDefault()))
                            { _messageBoxService.Show("Cannot Post: Party cannot make escrow payments or does not have enough funds in escrow.", "Cannot Post"); return; }
                        }
                    }

                    if (GetPaymentTypesType != null)
                    {
                        if (GetPaymentTypesType.ProgramControl.CompareValue() == "check")
                        {
                            PartyLookup checkPayee = null; ;
                            // The check test resolves the party through SelectedCaseReceipt rather
                            // than Entity.CaseReceipt. A party with no lookup record is allowed to
                            // pay by check.
                            Party casePayee = SelectedCase.Parties.FirstOrDefault(t => t.Id == SelectedCaseReceipt.PartyId.GetValueOrDefault());
                            if (casePayee != null && casePayee.PartyLookupId > 0) { checkPayee = ServiceLocator.PartyLookupService.ById(casePayee.PartyLookupId.GetValueOrDefault()); }
                            if (checkPayee != null)
                            {
                                if (checkPayee.BadCheck.GetValueOrDefault() == true)
                                { _messageBoxService.Show("Cannot Post: Party cannot make check payments.", "Cannot Post"); return; }
                            }
                        }
                    }

                    // This runs inside the payment loop, so a receipt carrying escrow fees has the
                    // party's escrow permission tested once per payment. The continue only moves
                    // on to the next payment.
                    if (FeeCalculation.TotalReceiptEscrowFees(Parm) != 0) // there is an escrow fee
                    {
                        PartyLookup EscrowFeePayee = null;
                        Party casePayee = SelectedCase.Parties.FirstOrDefault(t => t.Id == Entity.CaseReceipt.PartyId.GetValueOrDefault());
                        if (casePayee != null && casePayee.PartyLookupId > 0) { EscrowFeePayee = ServiceLocator.PartyLookupService.ById(casePayee.PartyLookupId.GetValueOrDefault()); }
                        if (EscrowFeePayee != null) { if (EscrowFeePayee.CanEscrowPayment.GetValueOrDefault() == true) { continue; } }
                        _messageBoxService.Show("Cannot Post: Party is not marked to allow escrow.", "Cannot Post"); return;
                    }
                }

                // These receipt-wide checks run only after every payment has passed.
                if (Entity.Cases.Count == 0) { _messageBoxService.Show("Cannot Post: At least one case is needed on receipt.", "Cannot Post"); return; }
                if (Entity.CaseReceipt.PartyId.GetValueOrDefault() == 0) { _messageBoxService.Show("Cannot Post: Party is missing on receipt.", "Cannot Post"); return; }
                if (Parm.Receipt.ReceiptName.IsEmpty()) { _messageBoxService.Show("Cannot Post: Name is missing on receipt.", "Cannot Post"); return; }

                foreach (var item in Entity.CaseReceipts)
                {
                    // Each case on the receipt needs at least one paid-for fee row, and each row
                    // must point to a case fee. The message names the case by the configured case
                    // number label.
                    if (item.CaseReceiptFees.Count == 0) { _messageBoxService.Show(string.Format("Cannot Post: Paid For Item must be assigned to the receipt on {0} ", Singleton.Setting.CaseNumberLabel) + item.CaseObject.CaseNumber, "Cannot Post"); return; }
                    foreach (var feeitem in item.CaseReceiptFees)
                    {
                        if (feeitem.CaseFeeId.GetValueOrDefault() == 0) { _messageBoxService.Show(string.Format("Cannot Post: Paid For Items must select a fee on {0} ", Singleton.Setting.CaseNumberLabel) + item.CaseObject.CaseNumber, "Cannot Post"); return; }
                    }
                    // A fee row is rejected if the case fee it points to is already marked as
                    // paid, which stops one fee from being paid on two receipts.
                    foreach (var feeitem in item.CaseReceiptFees)
                    {
                        foreach (var casefee in item.CaseObject.CaseFees)
                        {
                            if (casefee.Id == feeitem.CaseFeeId.GetValueOrDefault() && casefee.HasBeenPaid == true)
                            {
                                _messageBoxService.Show(string.Format("This Receipt contains a fee which was been paid on another Receipt on {0} ", Singleton.Setting.CaseNumberLabel) + item.CaseObject.CaseNumber, "Cannot Post"); return;
                            }
                        }
                    }
                }

                decimal TotalPayments = Parm.TotalPayments();
                decimal TotalFees = Parm.TotalFees();
                // Negating the balance has no effect on the zero test below. The receipt posts
                // only when the payments exactly cover the fees.
                decimal balance = (Parm.Balance() * -1);
                //receipt should always balance 
                if (balance != 0) { _messageBoxService.Show("Cannot Post: Balance must be zero.", "Cannot Post"); return; }
                #endregion Validation

                // This block applies only when the receipt holds a payment of the configured "pay
                // auction from applicant funds" type. It further requires a receipt type of
                // BuyerAuctionPayment and a positive total for that payment type.
                var paymenttypeApplicantDisbursment = PaymentTypes.FirstOrDefault(p => p.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());
                if (paymenttypeApplicantDisbursment != null && (paymenttypeApplicantDisbursment.Id > 0 && SelectedCaseReceipt.Receipt.ReceiptPayments.Any(t => t.PaymentTypeId.GetValueOrDefault() == paymenttypeApplicantDisbursment.Id) == true))
                {
                    bool IsReceiptTypeBuyerAuctionPayment = false;
                    var receiptType = ReceiptTypes.FirstOrDefault(t => t.Id == SelectedCaseReceipt?.Receipt?.ReceiptTypeId);
                    IsReceiptTypeBuyerAuctionPayment = receiptType?.ProgramControl?.NullSafeTrimToLower() == "BuyerAuctionPayment".NullSafeTrimToLower();
                    if (IsReceiptTypeBuyerAuctionPayment == true)
                    {
                        decimal totalDisbursmentPayment = Entity.Receipt.ReceiptPayments.Where(t => t.PaymentTypeId.GetValueOrDefault() == paymenttypeApplicantDisbursment.Id)?.Sum(t => t.PaymentAmount.GetValueOrDefault()) ?? 0;
                        if (totalDisbursmentPayment > 0)
                        {
                            var checkRequestDisbursementForPurchaseType = CheckRequestTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());
                            // There must be an open disbursement-for-purchase check request on the
                            // selected case, meaning one with no cashier date. Without it the user
                            // is told to remove and re-apply the disbursement payment.
                            if (checkRequestDisbursementForPurchaseType != null && checkRequestDisbursementForPurchaseType.Id > 0 && SelectedCase.CaseCheckRequests.Any(t => t.CheckRequest.CashierDate.HasValue == false && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == checkRequestDisbursementForPurchaseType.Id) == true)
                            {
                                decimal totalAmount = 0;
                                decimal totalBalanceBefore = 0;
                                foreach (var caseReceipt in Entity.CaseReceipts)
                                {
                                    // SelectedCaseReceipt is switched to each case receipt before
                                    // the selected case's check requests are summed. It stays on
                                    // the last case receipt afterward. The amount sums include all
                                    // check requests of that type, cashiered or not.
                                    SelectedCaseReceipt = caseReceipt;
                                    totalAmount += SelectedCase.CaseCheckRequests.Where(t => t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == checkRequestDisbursementForPurchaseType.Id).Sum(x => x.Amount.GetValueOrDefault());
                                    totalBalanceBefore += SelectedCase.CaseCheckRequests.Where(t => t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == checkRequestDisbursementForPurchaseType.Id).Sum(x => x.CheckRequest.EscrowBalanceBefore.GetValueOrDefault());

                                }
                                // The check request amounts may not exceed the escrow balances
                                // recorded before them. The disbursement payment must then equal
                                // them exactly. For example, requests of 300 and 200 with prior
                                // balances of 600 and 100 give 500 against 700, so the payment
                                // must be exactly 500.
                                if (totalAmount > totalBalanceBefore)
                                {
                                    _messageBoxService.Show($"Payment Amount Used to offset Disbursment Amount does not match Check Request Amount: {totalAmount.ToString("c")}.", "Payment Amount Invalid");
                                    return;
                                }
                                if (totalDisbursmentPayment != totalAmount)
                                {
                                    _messageBoxService.Show($"Payment Amount Used to offset Disbursment Amount does not match Check Request Amount: {totalAmount.ToString("c")}.", "Payment Amount Invalid");
                                    return;
                                }
                            }
                            else
                            {
                                _messageBoxService.Show("Cannot find Disbursement Used for Purchase Check Request, please remove the disbursement payment and re-apply 'Pay Using Applicant Disbursement Funds'.", "Missing Check Request");
                                return;
                            }
                        }
                    }
                }


                // The operation is marked on the receipt before the confirmation prompt and before
                // it is handed to ProcessReceipt.
                Parm.GLOperation = ReceiptGLOperation.PostReceipt;
                if (ContinuePost(Parm) == false) { return; } // post receipt message

                _postDateOverride = Parm.PostDateOverride;
                try
                {
                    // This is read before Save and ProcessReceipt run, so the auction date
                    // reminder below reflects whether a prior cashier date existed before this
                    // post.
                    bool priorCashierDateSet = Parm.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue;
                    IsBusy = true;
                    DoEvents();
                    Save();
                    // IsBusy is set again after Save, so it is true while the receipt is
                    // processed, whatever Save left it at.
                    IsBusy = true;
                    // These flags go on the receipt object passed to ProcessReceipt. They are set
                    // after the Save above, so they apply only to that call.
                    Parm.SkipCaseSaves = true;
                    Parm.CheckForAuctionDepositReceipt = true;
                    ServiceLocator.CaseManagementService.ProcessReceipt(Parm);

                    // Auto-disbursement and the reload check run only after ProcessReceipt returns
                    // without an exception.
                    AutoDisburse(Parm);
                    CheckToReloadCase();
                    bool AddedANewCase = false;
                    // A case on the receipt without an auction date counts as a new case. One such
                    // case is enough to trigger the reminder.
                    foreach (var item in Parm.Cases)
                    {
                        if (item.AuctionDateId.GetValueOrDefault() == 0)
                        {
                            AddedANewCase = true; break;
                        }
                    }
                    // The reminder appears only on a first post, for a receipt of the
                    // applicantbill type, when the setting is on.
                    if (priorCashierDateSet == false && AddedANewCase == true && Setting.ShowAuctionDateReminder == true)
                    {
                        if (Parm.Receipt.ReceiptTypeId.GetValueOrDefault() == ReceiptTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "applicantbill").Id)
                        {
                            _messageBoxService.Show("Auction Date Needs to be set.", "Auction Date Reminder");
                        }
                    }
                    CheckToProcessAutoApplicantDisbursementForAllCases();
                    // Imaging uses the id of the currently selected case receipt. It calls
                    // ImageReport, which saves again and switches to the Reports workspace.
                    if (Singleton.Setting.AutoImageReceiptOnPost)
                    {
                        ImageReport("receipts", "receiptid", SelectedCaseReceipt.Receipt.Id.ToString());
                    }
                }
                catch (CreditCardException ex)
                {
                    // A credit card failure shows the processor's message and reloads. It is not
                    // rethrown, so the property notifications below still run.
                    _messageBoxService.Show(ex.ProcessMessage, "Credit Card Issue");
                    try
                    { ReLoad(); }
                    catch (Exception exr) { TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exr.ToString()); _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down"); System.Windows.Application.Current.Shutdown(); return; }
                }
                catch (Exception ex)
                {
                    // Any other failure reloads the data and then rethrows. If the reload itself
                    // fails, the error is logged, the user is told, and the application shuts
                    // down.
                    try
                    { ReLoad(); }
                    catch (Exception exr) { TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + exr.ToString()); _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down"); System.Windows.Application.Current.Shutdown(); return; }
                    throw ex;
                }
                finally
                {
                    IsBusy = false;
                }
                // These notifications refresh the bindings whose values depend on CanPost and on
                // the receipt's posted state, such as editability, NSF visibility and receipt
                // information.
                PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
                PropertyChanged(this, new PropertyChangedEventArgs("ReceiptInfo"));
                PropertyChanged(this, new PropertyChangedEventArgs("ApplicantPayAuctionFromFundsEnabled"));
                PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                UpdateReceiptBalanceAmounts();
                return;
            }
            finally
            {
                _postingReceipt = false;
            }
        }

        /// <summary>
        /// Saves, switches to the Reports workspace and publishes an ImageReportWithParms event.
        /// The event carries the report's program control, one parameter name and value, and the
        /// case ids. Elapsed time is logged, and IsBusy is cleared in the finally even when a step
        /// throws.
        /// </summary>
        private void ImageReport(string programcontrol, string param, string value)
        {

            try
            {
                IsBusy = true;

                TraceLogging.LogInfo("ImageReport - START");
                var dtstart = DateTime.Now;
                Save();
                NavigationController.NavigateToWorkspace(Workspace.Reports);

                // With a buffer of 3, the loop keeps calling DoEvents for about three seconds
                // before publishing. A buffer of 0 or less skips the wait.
                if (Singleton.Setting.ImageReceiptBuffer > 0)
                {
                    // add buffer because slow to generate new id
                    var end = DateTime.Now.AddSeconds(Singleton.Setting.ImageReceiptBuffer);
                    while (DateTime.Now < end)
                    {
                        DoEvents();  //let system finish
                    }
                }

                // The report parameters are built at publish time, so GetCaseIds reflects the
                // cases held after the Save above.
                this.GetEvent<ImageReportWithParms>().Publish(ReportParms.Create(programcontrol, param, value, GetCaseIds()));

                var dtend = DateTime.Now;

                // The logged time covers the save, the navigation, the buffer wait and the
                // publish.
                var diff = dtend.Subtract(dtstart);
                var timetext = $" ImageReport - Time: {diff.TotalMilliseconds} Miliseconds  ({diff.TotalSeconds} Seconds)  ({diff.TotalMinutes} Minutes)";

                TraceLogging.LogInfo("ImageReport - END"); TraceLogging.LogInfo(timetext);
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Marks the active case for reload when any case on this receipt is the one currently
        /// open. The flag is only set and never cleared here.
        /// </summary>
        void CheckToReloadCase()
        {
            foreach (var item in Entity.Cases)
            {
                if (item.Id == Singleton.ActiveCaseId) { Singleton.NeedToReloadCase = true; }
            }
        }

        /// <summary>
        /// A payment can be edited only on an unposted, unvoided receipt, with a payment selected,
        /// and when the payment is not a cash or check payment in a reconciled closeout.
        /// </summary>
        public bool CanEditReceiptPayment
        {
            get
            {
                if (CanPost() == false) { return false; }
                if (SelectedReceiptPayment == null) { return false; }
                return PaymentofTypeCashOrCheckIsNotReconciled();
            }
        }

        /// <summary>
        /// Returns false only for a cash or check payment whose closeout was reconciled by the
        /// cashier or a supervisor. No selection, an unknown payment type, another type or a
        /// missing closeout all give true.
        /// </summary>
        bool PaymentofTypeCashOrCheckIsNotReconciled()
        {
            if (SelectedReceiptPayment == null) { return true; }
            var payment = ServiceLocator.PaymentTypeService.ById(SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());
            if (payment != null)
            {
                if (payment.ProgramControl.CompareValue() == "cash" || payment.ProgramControl.CompareValue() == "check")
                {
                    var closeout = ServiceLocator.CloseOutService.ById(SelectedReceiptPayment.CloseOutId.GetValueOrDefault());
                    if (closeout != null)
                    {
                        if (closeout.CashierReconciled.GetValueOrDefault() == true || closeout.SupervisorReconciled.GetValueOrDefault() == true)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Both flags come straight from CanPost, so they change together. PostReceipt raises
        /// notifications for both after posting.
        /// </summary>
        public bool CanEditReceipt { get { return CanPost(); } }
        public bool CanNotEditReceipt { get { return !CanPost(); } }

        private bool CanPost()
        {
            if (SelectedReceipt == null) { return false; }
            return !SelectedReceipt.IsPosted() && !SelectedReceipt.IsVoided();
        }

        /// <summary>
        /// Revising is offered only for posted receipts, the opposite of CanPost apart from voided
        /// ones.
        /// </summary>
        public bool CanReviseReceipt()
        {
            if (SelectedReceipt == null) { return false; }
            return (SelectedReceipt.IsPosted());
        }

        public bool CanUnVoidReceipt()
        {
            if (SelectedReceipt == null) { return false; }
            return (SelectedReceipt.IsVoided());
        }

        /// <summary>
        /// Each read of the property builds a new command bound to ReviseReceipt and to
        /// CanReviseReceipt for its enabled state.
        /// </summary>
        public ICommand ReviseReceiptCommand { get { return new DelegateCommand(ReviseReceipt, CanReviseReceipt); } }

        /// <summary>
        /// The override window opens when the user lacks the right or when forceOverride is true.
        /// The result is read from OverrideSucceeded on the same parameter object after the window
        /// call, and the receipt id is passed along only when a case receipt is selected.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {
            if (ServiceLocator.PermissionService.DoesHavePermission(right) == false || forceOverride == true)
            {
                var overrideparms = new OverrideParams();
                overrideparms.Permissions = right.ToString();
                overrideparms.Prompt = rightDescription;
                overrideparms.ForceOverride = forceOverride;
                if (SelectedCaseReceipt != null) { overrideparms.ReceiptId = SelectedCaseReceipt.ReceiptId.GetValueOrDefault(); }
                NavigationController.ShowOverrideWindow(overrideparms);
                if (overrideparms.OverrideSucceeded == false) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Adds a new document to the selected case, with its type found by program control. The
        /// sequence is one past the current count, so a case with 3 documents gets sequence 4.
        /// </summary>
        public void AddDocument(string programcontrol)
        {
            Document DocType = new Document();
            DocType.CreateDate = DateTime.Now;
            DocType.Description = "";
            var item = Singleton.DocumentTypes.Where(t => t.ProgramControl.CompareValue() == programcontrol.CompareValue()).FirstOrDefault();
            DocType.Description = item.Description;
            DocType.DocumentTypeId = item.Id;
            DocType.Sequence = SelectedCase.Documents.Count + 1;
            SelectedCase.Documents.Add(DocType);
        }

        /// <summary>
        /// Recomputes the case fee totals and receipt balances, then notifies the CaseFeeOverriden
        /// binding.
        /// </summary>
        void UpdateCaseFeesTotal()
        {
            if (SelectedCase != null) { SelectedCase.OnTotalFeesChange(); }
            UpdateReceiptBalanceAmounts();
            PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeOverriden"));
        }

        /// <summary>
        /// The NSF fee is added only when a fee with program control nsffee exists and has a
        /// nonzero Id. The NSF document is added only when its document type is configured.
        /// </summary>
        private void CheckToAddNSFFee()
        {
            var nsf = FeeCalculation.Fees.Where(t => t.ProgramControl.NullSafeTrimToLower() == "nsffee").FirstOrDefault();
            if (nsf == null || nsf.Id == 0) { return; }

            DocumentType DocType = Singleton.DocumentTypes.Where(t => t.ProgramControl.NullSafeTrimToLower() == "nsfdoc").FirstOrDefault();
            if (DocType != null && DocType.Id > 0) { AddDocument("nsfdoc"); }

            // The new case fee is checked by the fee calculation service before it is added to the
            // selected case and the fees are updated.
            CaseFee cfee = CaseFee.CreateNew();
            cfee.FeeId = nsf.Id;
            ServiceLocator.FeeCalculationService.CheckCaseFee(cfee);
            SelectedCase.AddFee(cfee);
            SelectedCase.UpdateFees();

            UpdateCaseFeesTotal();
            // The case is saved before the receipt fee row is added, and the new row then takes
            // cfee.Id as the fee it pays.
            Save();

            AddCaseReceiptFee();
            SelectedCaseReceiptFee.CaseFeeId = cfee.Id;
            CheckReceiptFeeRowEditComplete();
            // AmountBeforeRevising is set from the fee's quantity total after the row edit has
            // been completed.
            SelectedCaseReceiptFee.AmountBeforeRevising = cfee.QuantityTotal;
        }
        #endregion Methods
    }
}
