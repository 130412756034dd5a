/*
 * Decides what the case screen may do with its selected receipt and check request, and gathers the
 * posting date before a post goes ahead. The two ContinuePost overloads read the accounting-date
 * setting and the user's rights, and may open a date-picker window. They fill PostDateOverride on
 * the post parameters and return false to cancel the post. The CanX predicates and visibility
 * properties all read the selected receipt and payment. HasPermision falls back to an override
 * window and remembers a granted VoidReceipt right in _sessionRights for later calls. The NSF and
 * UnNSF commands call ReviseReceipt with flags, then refresh the two visibility bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Xps.Packaging;
using ImageGear.Core;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.Utility;
using ServiceLocator = TaxDeed.ServiceAgent.ServiceLocator;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Provides a method to simply automatically create check request if they should apply funds to 
        /// auction.
        /// </summary>
        private void CheckToProcessAutoApplicantDisbursement()
        {
            // When the setting is off, nothing below runs and no check request is touched.
            if (!Singleton.Setting.ApplicantPayAuctionFromFundsEnabled)
            {
                return;
            }

            // A non-null CashierDate marks the receipt as posted, and the disbursement is only
            // attempted for a receipt that has been posted. A type id of zero or less means no
            // receipt type is chosen.
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null || SelectedCaseReceipt.Receipt.CashierDate == null || SelectedCaseReceipt.Receipt.ReceiptTypeId <= 0)
            {
                return;
            }

            // The null checks above already passed, so the ?. operators here never short-circuit.
            // With no matching type, rt is null and the next test returns.
            var rt = ReceiptTypes.FirstOrDefault(t => t.Id == SelectedCaseReceipt?.Receipt?.ReceiptTypeId);

            // Both sides go through NullSafeTrimToLower, so case and surrounding spaces in
            // ProgramControl do not matter. A null rt or ProgramControl fails the comparison and
            // returns.
            if (rt?.ProgramControl?.NullSafeTrimToLower() != "BuyerAuctionPayment".NullSafeTrimToLower())
            {
                return;
            }

            // The payment type is looked up by the ProgramControl held in the setting, matched the
            // same case-insensitive way. A type with Id 0 is treated as no match below.
            PaymentType pt = PaymentTypesAll.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());

            if (pt == null || pt.Id == 0)
            {
                return;
            }

            // The receipt must include at least one payment of that configured type. Otherwise no
            // funds apply to the auction and no disbursement is posted.
            if (!SelectedCaseReceipt.Receipt.ReceiptPayments.Any(t => t.PaymentTypeId == pt.Id))
            {
                return;
            }

            //find the current checkrequesttype
            CheckRequestType acr = CheckRequestTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());

            // Only a check request of this type with no CashierDate, meaning not yet posted,
            // qualifies. If the type is missing, has Id 0 or less, or has no open request, the
            // else branch asks the user to post by hand.
            if (acr != null && acr.Id > 0 && SelectedCase.CaseCheckRequests.Any(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId == acr.Id))
            {
                // This changes the screen's selected check request as a side effect. The change
                // stays even when the amount check below stops the post. PostCheckRequest acts on
                // this selection.
                SelectedCaseCheckRequest = SelectedCase.CaseCheckRequests.FirstOrDefault(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId == acr.Id);

                // EscrowBalanceBefore is nullable, and a lifted comparison with null is false, so
                // a missing balance lets the post proceed. Example: Amount 500 against a balance
                // of 400 shows "exceeds" with 400 formatted as currency and returns without
                // posting.
                if (SelectedCaseCheckRequest.CheckRequest.Amount > SelectedCaseCheckRequest.CheckRequest.EscrowBalanceBefore)
                {
                    _messageBoxService.Show($"Disbursment Used For Purchase Amount exceeds {SelectedCaseCheckRequest.CheckRequest.EscrowBalanceBefore.GetValueOrDefault().ToString("c")}.", "Check Request Amount Invalid", GenericMessageBoxButton.Ok, null);

                    return;
                }
            }
            else
            {
                this._messageBoxService.Show("Cannot find Disbursement Used for Purchase Check Request, please create and post this check request manually.", "Missing Check Request", GenericMessageBoxButton.Ok, null);

                return;
            }

            // This is reached only when the open check request passed the amount check.
            PostCheckRequest();
        }

        public bool ContinuePost(ReceiptPostParams entity)
        {
            // The override is cleared first so a value left from an earlier call cannot leak into
            // this post. The fallback at the end then fills it if no branch set one.
            entity.PostDateOverride = null;
            // Settings 1 and 3 require the right: HasPermision may open an override window, and if
            // the user neither has the right nor gets an override, the post is cancelled. Settings
            // 2 and 4 only offer the picker to users who already hold the right. Any other value
            // skips picking.
            if (Setting.GetPickAccountingDate() == 1 || Setting.GetPickAccountingDate() == 3)
            {
                if (HasPermision(RightConstants.PickAccountingDate, "Pick Accounting Date", false))
                {
                    SelectGLDateParams p = SelectGLDateParams.CreateNew();
                    p.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    p.OriginalCashierID = entity.Receipt.CashierByUserId.GetValueOrDefault();
                    switch (entity.GLOperation)
                    {
                        case ReceiptGLOperation.Void:
                            // For a void, the picker is seeded with the prior posting date. A null
                            // date becomes DateTime.MinValue and leaves OriginalDate unset.
                            if (entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.Receipt.PriorCashierDate.GetValueOrDefault();
                            }
                            break;
                        case ReceiptGLOperation.Receipt:
                        case ReceiptGLOperation.PartialReturn:
                            // Receipt and partial-return operations seed the picker with the
                            // current CashierDate. Any other operation leaves OriginalDate unset.
                            if (entity.Receipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.Receipt.CashierDate.GetValueOrDefault();
                            }
                            break;
                    }
                    p.Message = "Select Posting Date";
                    // When the parameters offer no choice of date, the post continues with a
                    // not-overridden date and no window opens.
                    if (p.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        _lastDateOverrideUsed = entity.PostDateOverride;
                        return true;
                    }
                    p = NavigationController.ShowSelectGLDateWindow(p);
                    // DateSet false means the user closed the picker without choosing a date, and
                    // the whole post is cancelled.
                    if (!p.DateSet)
                    {
                        return false;
                    }
                    // The chosen date, the chosen cashier and the DateSet flag travel with the
                    // post as its override.
                    entity.PostDateOverride = PostDateOverride.CreateNew(p.Date, p.CashierID, p.DateSet);
                }
                else
                {
                    return false;
                }
            }
            if (Setting.GetPickAccountingDate() == 2 || Setting.GetPickAccountingDate() == 4)
            {
                // Unlike the 1/3 branch, a user without the right gets no override prompt here.
                // The branch is skipped, and the post continues with the not-overridden default
                // set below.
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.PickAccountingDate))
                {
                    SelectGLDateParams p = SelectGLDateParams.CreateNew();
                    p.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    p.OriginalCashierID = entity.Receipt.CashierByUserId.GetValueOrDefault();
                    switch (entity.GLOperation)
                    {
                        case ReceiptGLOperation.Void:
                            if (entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.Receipt.PriorCashierDate.GetValueOrDefault();
                            }
                            break;
                        case ReceiptGLOperation.Receipt:
                        case ReceiptGLOperation.PartialReturn:
                            if (entity.Receipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.Receipt.CashierDate.GetValueOrDefault();
                            }
                            break;
                    }
                    p.Message = "Select Posting Date";
                    if (p.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        _lastDateOverrideUsed = entity.PostDateOverride;
                        return true;
                    }
                    p = NavigationController.ShowSelectGLDateWindow(p);
                    if (!p.DateSet)
                    {
                        return false;
                    }
                    entity.PostDateOverride = PostDateOverride.CreateNew(p.Date, p.CashierID, p.DateSet);
                }
            }
            // This is reached when the setting value matched neither pair, or when a 2/4 user
            // lacks the right.
            if (entity.PostDateOverride == null)
            {
                entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
            }
            
            // The override used for this receipt post is kept in _lastDateOverrideUsed. The early
            // NoOptions returns keep it too.
            _lastDateOverrideUsed = entity.PostDateOverride;            
            return true;
        }

        /// <summary>
        /// This follows the same flow as the receipt overload, but for a check request. Stop
        /// payment also seeds the picker from CashierDate. Unlike the receipt overload, it leaves
        /// _lastDateOverrideUsed unchanged.
        /// </summary>
        public bool ContinuePost(CheckRequestPostParms entity)
        {
            entity.PostDateOverride = null;
            // Settings 1/3 prompt for an override and cancel when it is refused. Settings 2/4
            // offer the picker only to users who already hold the right.
            if (Setting.GetPickAccountingDate() == 1 || Setting.GetPickAccountingDate() == 3)
            {
                if (HasPermision(RightConstants.PickAccountingDate, "Pick Accounting Date", false))
                {
                    SelectGLDateParams p = SelectGLDateParams.CreateNew();
                    p.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    p.OriginalCashierID = entity.CheckRequest.CashierByUserId.GetValueOrDefault();
                    switch (entity.GLOperation)
                    {
                        case CheckRequestGLOperation.Void:
                            if (entity.CheckRequest.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.CheckRequest.PriorCashierDate.GetValueOrDefault();
                            }
                            break;
                        case CheckRequestGLOperation.CheckRequest:                        
                        case CheckRequestGLOperation.PartialReturn:
                        case CheckRequestGLOperation.StopPayment:
                            if (entity.CheckRequest.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.CheckRequest.CashierDate.GetValueOrDefault();
                            }
                            break;
                    }
                    p.Message = "Select Posting Date";
                    // No choice of date means the post continues with a not-overridden date.
                    if (p.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                    }
                    p = NavigationController.ShowSelectGLDateWindow(p);
                    if (!p.DateSet)
                    {
                        return false;
                    }
                    entity.PostDateOverride = PostDateOverride.CreateNew(p.Date, p.CashierID, p.DateSet);
                }
                else
                {
                    return false;
                }
            }
            // A user without the right passes through this branch silently and gets the default
            // override below.
            if (Setting.GetPickAccountingDate() == 2 || Setting.GetPickAccountingDate() == 4)
            {
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.PickAccountingDate))
                {
                    SelectGLDateParams p = SelectGLDateParams.CreateNew();
                    p.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    p.OriginalCashierID = entity.CheckRequest.CashierByUserId.GetValueOrDefault();
                    switch (entity.GLOperation)
                    {
                        case CheckRequestGLOperation.Void:
                            if (entity.CheckRequest.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.CheckRequest.PriorCashierDate.GetValueOrDefault();
                            }
                            break;
                        case CheckRequestGLOperation.CheckRequest:
                        case CheckRequestGLOperation.PartialReturn:
                        case CheckRequestGLOperation.StopPayment:
                            if (entity.CheckRequest.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                p.OriginalDate = entity.CheckRequest.CashierDate.GetValueOrDefault();
                            }
                            break;
                    }
                    p.Message = "Select Posting Date";
                    if (p.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                    }
                    p = NavigationController.ShowSelectGLDateWindow(p);
                    if (!p.DateSet)
                    {
                        return false;
                    }
                    entity.PostDateOverride = PostDateOverride.CreateNew(p.Date, p.CashierID, p.DateSet);
                }
            }
            // Any path that reaches here without a picked date still posts, with a not-overridden
            // date.
            if (entity.PostDateOverride == null)
            {
                entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
            }
            return true;
        }

        /// <summary>
        /// A payment may be edited only while the receipt itself is postable and a payment is
        /// selected. A cash or check payment is also locked once its close-out is reconciled.
        /// </summary>
        public bool CanEditReceiptPayment
        {
            get
            {
                if (!CanPost() || SelectedReceiptPayment == null)
                {
                    return false;
                }

                if (!PaymentofTypeCashOrCheckIsNotReconciled())
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// checks if closeout has checks or cash and if the closeout has been reconciled
        /// returns true if payment NOT cash or check 
        /// and if cash or check, if not reconciled
        /// </summary>
        private bool PaymentofTypeCashOrCheckIsNotReconciled()
        {
            // With nothing selected there is no close-out to protect, so the answer is true.
            if (SelectedReceiptPayment == null)
            {
                return true;
            }

            // A null PaymentTypeId is passed as 0. If the lookup gives null, the payment counts as
            // editable.
            var paymentType = ServiceLocator.PaymentTypeService.ById(SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());

            if (paymentType != null)
            {
                // Only payment types whose ProgramControl gives "cash" or "check" through
                // CompareValue are tied to close-out reconciliation. Every other type returns
                // true.
                if (paymentType.ProgramControl.CompareValue() == "cash" ||
                    paymentType.ProgramControl.CompareValue() == "check")
                {
                    // Reconciliation by either the cashier or a supervisor locks the payment. A
                    // close-out that is not found does not.
                    CloseOut closeOut = ServiceLocator.CloseOutService.ById(SelectedReceiptPayment.CloseOutId.GetValueOrDefault());
                    if (closeOut != null)
                    {
                        if (closeOut.CashierReconciled.GetValueOrDefault() || closeOut.SupervisorReconciled.GetValueOrDefault())
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public bool CanEditReceipt
        {
            get
            {
                // This is the same test as CanPost, exposed for binding. CanNotEditReceipt is its
                // inverse.
                return CanPost();
            }
        }

        public bool CanNotEditReceipt
        {
            get
            {
                return !CanPost();
            }
        }

        /// <summary>
        /// A receipt is postable, and so editable, only while it is neither posted nor voided and
        /// belongs to a single case. A missing selection gives false.
        /// </summary>
        private bool CanPost()
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null)
            {
                return false;
            }
            return !SelectedCaseReceipt.Receipt.IsPosted()
                && !SelectedCaseReceipt.Receipt.IsVoided()
                && !SelectedCaseReceipt.Receipt.IsMultiCase;
        }

        /// <summary>
        /// Revising is the counterpart of posting: it needs an already posted receipt, and
        /// multi-case receipts are excluded here as well.
        /// </summary>
        public bool CanReviseReceipt()
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null)
            {
                return false;
            }
            return SelectedCaseReceipt.Receipt.IsPosted()
                   && !SelectedCaseReceipt.Receipt.IsMultiCase;
        }

        /// <summary>
        /// Un-voiding needs a voided, single-case receipt.
        /// </summary>
        public bool CanUnVoidReceipt()
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null)
            {
                return false;
            }
            return SelectedCaseReceipt.Receipt.IsVoided()
                   && !SelectedCaseReceipt.Receipt.IsMultiCase;
        }

        public ICommand ReviseReceiptCommand
        {
            get
            {
                // Each read of the property builds a new command bound to the parameterless
                // ReviseReceipt.
                return new DelegateCommand(ReviseReceipt, CanReviseReceipt);
            }
        }

        /// <summary>
        /// The method returns true when the user holds the right or an override window succeeds.
        /// forceOverride shows the window even to a user who has the right. Only VoidReceipt is
        /// cached per session.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {
            // Once VoidReceipt has been granted, later checks return here at once. This holds even
            // with forceOverride, so no second prompt appears.
            if (right == RightConstants.VoidReceipt && _sessionRights.Contains(right))
            {
                return true;
            }

            if (!ServiceLocator.PermissionService.DoesHavePermission(right) || forceOverride)
            {
                OverrideParams p = new OverrideParams();
                p.Permissions = right.ToString();
                p.Prompt = rightDescription;
                p.ForceOverride = forceOverride;
                if (SelectedCase != null)
                {
                    p.CaseId = SelectedCase.Id;
                }
                // For receipt-related rights, the override request carries the selected receipt
                // id. For check-request rights, it carries the selected check request id. Other
                // rights send only the case id.
                switch (right)
                {
                    case RightConstants.defaultoverride:
                    case RightConstants.returnreceipt:
                    case RightConstants.voidchk:
                    case RightConstants.returnchk:
                    case RightConstants.redepref:
                    case RightConstants.repostref:
                        if (SelectedCaseReceipt != null)
                        {
                            p.ReceiptId = SelectedCaseReceipt.ReceiptId.GetValueOrDefault();
                        }
                        break;
                    case RightConstants.VoidCheckRequest:
                    case RightConstants.returncheckrequest:
                    case RightConstants.stoppaymentcheckrequest:
                    case RightConstants.ReviseCheckRequest:
                        if (SelectedCaseCheckRequest != null)
                        {
                            p.CheckRequestId = SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault();
                        }
                        break;
                }
                NavigationController.ShowOverrideWindow(p);
                // The override window reports its result through the same parameter object, so
                // OverrideSucceeded is read from p after the call.
                if (!p.OverrideSucceeded)
                {
                    return false;
                }
            }
            // This is reached after the user held VoidReceipt or an override succeeded. Recording
            // it spares the user repeat prompts for the rest of the session.
            if (right == RightConstants.VoidReceipt && _sessionRights.Contains(right) == false)
            {
                _sessionRights.Add(right);
            }
            return true;
        }

        /// <summary>
        /// NSF and un-NSF share this guard: the command is enabled for any selected single-case
        /// receipt. Posting state and payment type are left to the visibility properties.
        /// </summary>
        public bool CanNSFUNNSF()
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null)
            {
                return false;
            }
            return !SelectedCaseReceipt.Receipt.IsMultiCase;
        }

        public ICommand NSFCommand
        {
            get
            {
                return new DelegateCommand(NSF, CanNSFUNNSF);
            }
        }
        /// <summary>
        /// The second flag of ReviseReceipt selects the NSF path.
        /// </summary>
        private void NSF()
        {
            try
            {
                ReviseReceipt(false, true, false);
            }
            finally
            {
                // The finally block clears ProcessNSFOrUnNSFCheck on every payment of the receipt,
                // whether the revision succeeds or throws, so none stays set afterwards.
                foreach(ReceiptPayment rp in SelectedCaseReceipt.Receipt.ReceiptPayments)
                {
                    rp.ProcessNSFOrUnNSFCheck = false;
                }
            }

            // If ReviseReceipt throws, execution never gets here, so the visibility bindings are
            // not refreshed.
            if(PropertyChanged!=null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(NSFVisibility)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(UnNSFVisibility)));
            }
        }

        public ICommand UnNSFCommand
        {
            get
            {
                return new DelegateCommand(UnNSF, CanNSFUNNSF);
            }
        }
        /// <summary>
        /// This mirrors NSF, but the third flag of ReviseReceipt selects the un-NSF path.
        /// </summary>
        private void UnNSF()
        {
            try
            {
                ReviseReceipt(false, false, true);
            }
            finally
            {
                // As in NSF, the per-payment flags are cleared even when the revision throws.
                foreach (ReceiptPayment rp in SelectedCaseReceipt.Receipt.ReceiptPayments)
                {
                    rp.ProcessNSFOrUnNSFCheck = false;
                }
            }

            // The revision can flip the payment's NSF flag, so both buttons are re-evaluated.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(NSFVisibility)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(UnNSFVisibility)));
            }
        }

        /// <summary>
        /// The NSF button shows only for a posted receipt whose selected payment is a check not
        /// already marked NSF, and only when the NSF option is not NoNSF.
        /// </summary>
        public bool NSFVisibility
        {
            get
            {
                if (Singleton.Setting.NSFOption == NSFOption.NoNSF)
                {
                    return false;
                }

                // SelectedCaseReceipt.Receipt is dereferenced once a payment is selected.
                if (SelectedReceiptPayment == null || !SelectedCaseReceipt.Receipt.IsPosted())
                {
                    return false;
                }
                if(SelectedPaymentType != "check")
                {
                    return false;
                }
                return (!SelectedReceiptPayment.NSF.GetValueOrDefault());
            }
        }

        /// <summary>
        /// This mirrors NSFVisibility for a payment already marked NSF. It does not consult
        /// NSFOption, so the button can show while the NSF option is NoNSF.
        /// </summary>
        public bool UnNSFVisibility
        {
            get
            {
                if (SelectedReceiptPayment == null || !SelectedCaseReceipt.Receipt.IsPosted())
                {
                    return false;
                }
                if(SelectedPaymentType != "check")
                {
                    return false;
                }
                return (SelectedReceiptPayment.NSF.GetValueOrDefault());
            }
        }

        /// <summary>
        /// This is the plain revise used by ReviseReceiptCommand, with all three flags false.
        /// </summary>
        private void ReviseReceipt()
        {
            ReviseReceipt(false, false, false);
        }
    }
}
