/*
 * Manages receipt editing: creating and deleting receipts, adding and removing payment lines,
 * showing formatted payment, fee and balance totals, and moving a receipt's money between the
 * cases it covers. Each command property returns a new DelegateCommand that calls a private
 * handler. Most handlers act on the current SelectedReceipt, SelectedReceiptPayment or
 * SelectedCaseReceipt, so these selections act as shared state. The overage routines loop over
 * every case receipt and set SelectedCaseReceipt to each in turn before calling
 * RemoveOverpaymentFeeFromReceipt, which reads that selection, or AddOverPaymentFeeForSingleCase.
 * After amounts change, UpdateReceiptBalanceAmounts raises change notifications so the bound
 * totals refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using Telerik.Windows.Controls.TreeListView;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels {
    public partial class ReceiptViewModel : ViewModelBase {
        #region Commands

        /// <summary>
        /// Saves the current work before the selection is replaced. After CreateReceipt supplies
        /// the new receipt, GetReceiptEntity runs and the totals are refreshed before
        /// AddReceiptPayment adds one payment line, so the user starts with a line ready to fill
        /// in.
        /// </summary>
        private void AddReceipt()
        {
            Save();            

            SelectedReceipt = null;
            SelectedReceipt = ServiceAgent.ServiceLocator.CaseManagementService.CreateReceipt();
            GetReceiptEntity();
            UpdateReceiptBalanceAmounts();
            // AddReceiptPayment returns at once when SelectedReceipt is null, so this step relies
            // on the receipt assigned above.
            AddReceiptPayment();
        }

        public ICommand DeleteReceiptCommand
        {
            get
            {
                // A new command object is built on every read of the property; IsReceiptSelected
                // decides whether it can execute.
                return new DelegateCommand(DeleteReceipt, IsReceiptSelected);
            }
        }
        private void DeleteReceipt()
        {
            if (SelectedReceipt == null)
                return;

            // Posted, revised and voided receipts are refused with a message and nothing is
            // deleted; only receipts in none of those states reach the confirmation prompt.
            if (SelectedReceipt.IsPosted() || SelectedReceipt.IsRevised() || SelectedReceipt.IsVoided())
            {
                _messageBoxService.Show("Receipt cannot be deleted once it has been posted, use void instead.",
                     "Cannot Delete");
                return;
            }

            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedReceipt.Note + "?", "Confirm Delete",
                      GenericMessageBoxButton.YesNo) == GenericMessageBoxResult.No)
                return;
            try
            {
                // IsBusy is raised before the deletes and cleared in the finally block, so it is
                // reset even when a service call throws.
                IsBusy = true;
                DoEvents();
                CheckToReloadCase();
                // Each case receipt is removed from its owning case's CaseReceipts list as well as
                // deleted through the service, so the case object in memory stops referring to it.
                // All case links are deleted before the receipt itself.
                foreach (var caseReceipt in Entity.CaseReceipts)
                {
                    caseReceipt.CaseObject.CaseReceipts.Remove(caseReceipt);
                    ServiceAgent.ServiceLocator.CaseReceiptService.Delete(caseReceipt);
                }
                ServiceAgent.ServiceLocator.ReceiptService.Delete(SelectedReceipt);
            }
            finally
            {
                IsBusy = false;
            }
            // The selection and Entity are cleared only after every delete succeeds; if a delete
            // throws, the exception leaves the method before these lines and the selection stays.
            SelectedReceipt = null;
            Entity = null;
            
        }

        /// <summary>
        /// This command has no can-execute check; AddReceiptPayment simply does nothing when no
        /// receipt is selected.
        /// </summary>
        public ICommand AddReceiptPaymentCommand => new DelegateCommand(AddReceiptPayment);
        private void AddReceiptPayment()
        {
            if (SelectedReceipt == null)
                return;
            var tmpReceiptPayment = ReceiptPayment.CreateNew();
            // When a default payment type code is set, the matching payment type is used.
            // If none matches, the payment type is left empty.
            if (!Setting.DefaultPaymentTypeCode.IsEmpty())
            {
                // CompareValue is applied to both codes, so the match depends on that helper's
                // normalisation rather than on the raw strings. GetAll is not filtered on Active
                // here, unlike the PaymentTypes list.
                tmpReceiptPayment.PaymentTypeId =
                    ServiceAgent.ServiceLocator.PaymentTypeService.GetAll().FirstOrDefault(
                        t => t.Code.CompareValue() == Setting.DefaultPaymentTypeCode.CompareValue())?.Id;
            }
            // The new line is appended and then made the selected payment, so the payment commands
            // and bindings act on it next.
            SelectedReceipt.ReceiptPayments.Add(tmpReceiptPayment);
            SelectedReceiptPayment = tmpReceiptPayment;    
            
        }

        public ICommand DeleteReceiptPaymentCommand
        {
            get
            {
                return new DelegateCommand(DeleteReceiptPayment, IsReceiptPaymentSelected);
            }
        }
        /// <summary>
        /// Refuses to remove a cash or check payment whose close-out has been reconciled by either
        /// the cashier or the supervisor, and shows the close-out information instead. Every other
        /// payment is removed from the receipt's collection; nothing is saved here.
        /// </summary>
        private void DeleteReceiptPayment()
        {
            if (SelectedReceiptPayment == null)
                return;
            // A missing PaymentTypeId or CloseOutId is looked up as 0. When a lookup returns null,
            // the checks below are skipped and the payment is removed.
            var pType = ServiceAgent.ServiceLocator.PaymentTypeService.ById(SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());
            if (pType != null)
            {
                // Only the program controls "cash" and "check" are subject to the close-out check.
                // Credit and other payment types are removed no matter what their close-out state
                // is.
                if (pType.ProgramControl.CompareValue() == "cash" ||
                    pType.ProgramControl.CompareValue() == "check")
                {
                    var closeOut = ServiceAgent.ServiceLocator.CloseOutService.ById(
                        SelectedReceiptPayment.CloseOutId
                            .GetValueOrDefault());
                    if (closeOut != null)
                    {
                        // A null reconciliation flag counts as not reconciled, so a close-out with
                        // neither flag set does not block the removal.
                        if (closeOut.CashierReconciled.GetValueOrDefault() ||
                            closeOut.SupervisorReconciled.GetValueOrDefault())
                        {
                            ShowCloseOutInfo(true);
                            return;
                        }
                    }
                }
            }
            SelectedReceipt.ReceiptPayments.Remove(SelectedReceiptPayment);
        }

        public bool IsReceiptPaymentSelected()
        {
            return SelectedReceiptPayment != null;
        }

        /// <summary>
        /// Built on first read and cached afterwards. It keeps only payment types whose Active flag
        /// is true, treats a null flag as inactive, and sorts them by Description. The setter
        /// replaces the cached list and raises PropertyChanged for this property.
        /// </summary>
        public ObservableCollection<PaymentType> PaymentTypes
        {
            get
            {
                if (_paymentTypes == null)
                    _paymentTypes =
                        new ObservableCollection<PaymentType>(
                            ServiceAgent.ServiceLocator.PaymentTypeService.GetAll().Where(t => t.Active.HasValue && t.Active.Value).OrderBy(t => t.Description));
                return _paymentTypes;
            }
            set
            {
                _paymentTypes = value;
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PaymentTypes"));
            }
        }

        
        public ObservableCollection<string> States
        {
            get
            {
                // The list is loaded from Singleton.GetStates on first read and reused after that;
                // the setter replaces it and notifies.
                if (_states == null)
                    _states = Singleton.GetStates();
                return _states;
            }
            set
            {
                _states = value;
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("States"));
            }
        }


        public ICommand UpdateReceiptAmountCommand
        {
            get
            {
                return new DelegateCommand(UpdateReceiptAmount);
            }
        }
        /// <summary>
        /// Only recomputes and re-announces the totals; it changes no amounts itself.
        /// </summary>
        private void UpdateReceiptAmount()
        {
            UpdateReceiptBalanceAmounts();
        }

        public string ReceiptPayments
        {
            get
            {
                var result = Entity;

                // For a voided receipt, the voided payment total is shown instead of the live
                // payments. Both branches format with the "c" currency format of the current
                // culture.
                if (result != null && result.Receipt != null && result.Receipt.IsVoided())
                    return result.Receipt.TotalVoidedPayments().ToString("c");
                else
                    return result.TotalPayments().ToString("c");
            }
        }
        public string ReceiptFees
        {
            get
            {
                var result = Entity;
                return result.TotalFees().ToString("c");
            }
        }
        public string ReceiptBalance
    {
        get
        {
            var result = Entity;
                // Balance() is positive when payments fall short (AdjustFeesForShortage reports a
                // positive balance as a shortage), so negating it shows a shortage as negative and
                // an overpayment as positive. For example, a Balance() of -20 displays as a 20
                // overpayment. The voided branch gives the same sign by subtracting the fees from
                // the voided payments.
                if (result != null && result.Receipt != null && result.Receipt.IsVoided())
                    return (result.Receipt.TotalVoidedPayments() - result.TotalFees()).ToString("c");
                else
                    return (result.Balance() * -1).ToString("c");
        }
        }

        /// <summary>
        /// Returns the same figure as ReceiptBalance without currency formatting, so both
        /// properties have to be changed together.
        /// </summary>
        public decimal ReceiptBalanceDecimal
        {
            get
            {
                var result = Entity;
                if (result != null && result.Receipt != null && result.Receipt.IsVoided())
                    return (result.Receipt.TotalVoidedPayments() - result.TotalFees());
                else
                    return (result.Balance() * -1);
            }
        }

        private void UpdateReceiptBalanceAmounts()
        {
            // The case receipt and its receipt are told about the change first, so their own
            // totals recalculate before the view model's display properties are read again.
            if (SelectedCaseReceipt != null)
            {
                if (SelectedCaseReceipt.Receipt != null)
                    SelectedCaseReceipt.Receipt.OnReceiptAmountChange();
                SelectedCaseReceipt.OnTotalPaidForItemsChanged();
            }
            // The check avoids raising events when no one is subscribed. Exactly these four
            // display properties are announced here.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReceiptPayments"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReceiptFees"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReceiptBalance"));
                PropertyChanged( this,new System.ComponentModel.PropertyChangedEventArgs("ReceiptInfo"));
            }
        }

        public string ReceiptInfo
        {

            get
            {
                string retVal = "";
                if (SelectedReceipt != null)
                {
                    // The receipt number is shown only when it is greater than zero. A null number
                    // becomes 0 and is left out.
                    if (SelectedReceipt.ReceiptNumber.GetValueOrDefault() > 0)
                    {
                        retVal += (SelectedReceipt.ReceiptNumberFormatted + "   ");
                    }
                    retVal += (SelectedReceipt.Status + "   ");
                    // A void date takes priority over the cashier date, and DateTime.MinValue is
                    // treated as unset. The time uses a 12-hour clock with an AM/PM designator.
                    if (SelectedReceipt.VoidDate.HasValue && SelectedReceipt.VoidDate.GetValueOrDefault() != DateTime.MinValue)
                    {
                        retVal += (
                            SelectedReceipt.VoidDate.Value.ToString("MM/dd/yyyy hh:mm:ss tt"));
                    }
                    else if (SelectedReceipt.CashierDate.HasValue && SelectedReceipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                    {
                        retVal += (
                            SelectedReceipt.CashierDate.Value.ToString("MM/dd/yyyy hh:mm:ss tt"));
                    }
                }
                return retVal;
            }
        }

        public ICommand EditCreditCardInfoCommand
        {
            get
            {
                return new DelegateCommand(EditCreditCardInfo);
            }
        }
        /// <summary>
        /// Opens the credit card dialog modally with the payment's current card and contact
        /// details. On OK, the returned CreditInfo replaces the old one and its first name, last
        /// name and phone number are copied onto the payment's own fields.
        /// </summary>
        private void EditCreditCardInfo()
        {
            var selectedReceiptPayment = SelectedReceiptPayment;
            if (selectedReceiptPayment != null)
            {
                var window = new CreditCardInfoWindow(selectedReceiptPayment.CreditInfo, selectedReceiptPayment.CreditCardFirstName, selectedReceiptPayment.CreditCardLastName, selectedReceiptPayment.CreditCardPhoneNumber)
                {
                    Owner = MainWindow.GetInstance()
                };

                window.ShowDialog();
                if (window.DialogResult.GetValueOrDefault())
                {
                    selectedReceiptPayment.CreditInfo = window.GetCreditInfo();
                    selectedReceiptPayment.CreditCardFirstName = selectedReceiptPayment.CreditInfo.FirstName;
                    selectedReceiptPayment.CreditCardLastName = selectedReceiptPayment.CreditInfo.LastName;
                    selectedReceiptPayment.CreditCardPhoneNumber = selectedReceiptPayment.CreditInfo.PhoneNumber;

                    // An immediate save happens only for payments with a positive Id. Other
                    // payments keep the edit in memory until the next save.
                    if (selectedReceiptPayment.Id > 0)
                        Save();
                }
            }
        }

        public bool PaymentIsOnLineCreditCard
        {
            get
            {
                // Returns false when no payment is selected, or when the type id is missing or
                // zero, before any lookup is made.
                if (SelectedReceiptPayment == null || SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() == 0)
                    return false;
                // The lookup uses the FeeCalculation.PaymentTypes list rather than the active-only
                // PaymentTypes property. A type that is not found gives false.
                var paymentType = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());
                if (paymentType == null)
                    return false;
                return paymentType.ProgramControl.CompareValue() == "creditonline";
            }
        }

        public bool IsCaseReceiptFeeSelected()
        {
            return CaseReceiptFeeSelected;
        }

        public bool CaseReceiptFeeSelected => SelectedCaseReceiptFee != null;

        public ICommand AdjustFeesForShortageCommand
        {
            get
            {
                return new DelegateCommand(AdjustFeesForShortage);
            }
        }
        /// <summary>
        /// Works out how much of the receipt's payments is left for the selected case by
        /// subtracting what the receipt's other case receipts have paid for items. For example,
        /// with total payments of 300 and other cases that paid 120 and 80, 100 is passed on as
        /// this case's payment.
        /// </summary>
        private void AdjustFeesForShortage()
        {
            if (SelectedCaseReceipt == null)
                return;
            decimal paidForOtherCases = 0;
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                if (caseReceipt.Id != SelectedCaseReceipt.Id)
                {
                    paidForOtherCases += caseReceipt.TotalPaidForItems;
                }
            }
            decimal payment = Entity.TotalPayments() - paidForOtherCases;

            AdjustFeesForShortage(payment, false);
        }
        /// <summary>
        /// Spends the payment across the selected case receipt's fees in order. A fee the payment
        /// cannot fully cover is reduced to what is left, and its unpaid rest is moved to another
        /// case fee of the same fee type. Fees after that are unlinked from this receipt. With
        /// skipChecks set to true, the balance checks are bypassed so the even-split routines can
        /// force a given share.
        /// </summary>
        private void AdjustFeesForShortage(decimal payment, bool skipChecks)
        {
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null)
                return;

            // Posted and voided receipts are left unchanged without any message.
            if (SelectedCaseReceipt.Receipt.IsPosted() || SelectedCaseReceipt.Receipt.IsVoided())
                return;

            if (!skipChecks)
            {
                if (Entity.Balance() == 0)
                {
                    _messageBoxService.Show("The receipt balance is zero, no need to adjust for a shortage.", "No Shortage Exists");
                    return;
                }
                // Reached only when the balance is not zero, so this branch in effect rejects a
                // negative balance, meaning an overpayment.
                if (Entity.Balance() <= 0)
                {
                    _messageBoxService.Show("The receipt has an overpayment, no need to adjust for a shortage.", "No Shortage Exists");
                    return;
                }
            }
            CaseFee caseFee = null;
            DateTime feeDate = DateTime.Now;
            var caseReceitFeesToDelete = new List<CaseReceiptFee>();

            //check for and reduce existing amounts or create new case fees if current case fees have been paid
            decimal overageAmount = 0;
            // Example: payment 150 and linked fees of 100, 80 and 40. The first is covered and
            // payment drops to 50. The second is queued, its QuantityTotal becomes 50,
            // overageAmount becomes 30 and payment becomes 0. The third is queued with nothing
            // more, because 0 < 40.
            foreach (var receiptFee in
                SelectedCaseReceipt.CaseReceiptFees)
            {
                foreach (var fee in
                    SelectedCase.CaseFees.Where(t => t.Id == receiptFee.CaseFeeId))
                {
                    if (payment < fee.DisburseAmount)
                    {
                        caseReceitFeesToDelete.Add(receiptFee);
                        // Only the first shortfall can reach here, since payment is set to 0
                        // inside. As a result, overageAmount and caseFee always describe that
                        // single partly paid fee.
                        if (payment > 0)
                        {
                            overageAmount = fee.DisburseAmount;
                            feeDate = fee.FeeDate.GetValueOrDefault();
                            caseFee = fee;
                            caseFee.QuantityTotal = payment;
                            SelectedCase.UpdateFees();
                            SelectedCase.OnTotalFeesChange();
                            caseFee.OnTotalFeesChange();
                            overageAmount -= payment;
                            payment = 0;
                        }
                    }
else
                    {
                        // Once any fee has been queued, later fees that still fit (for example a
                        // zero amount when payment is 0) do not reduce payment any further.
                        if (caseReceitFeesToDelete.Count == 0)
                        {
                            payment -= fee.DisburseAmount;
                        }
                    }
                }
            }
            //check for case fee records with Fee Types that are in the case reciept fees
            //where each case fee record = case receipt fee record
            //if they are not there add them
            long feeId = 0;
            // The partly paid fee stays linked to this receipt and gets a feeId. The fully unpaid
            // fees find overageAmount already reset to 0 and are unlinked from the receipt. If the
            // payment ran out exactly on a fee boundary, every queued fee is unlinked.
            foreach (var receiptFee in caseReceitFeesToDelete)
            {
                feeId = 0;
                foreach (var fee in
                    SelectedCase.CaseFees.Where(t => t.Id == receiptFee.CaseFeeId))
                {
                    if (overageAmount == 0)
                    {
                        SelectedCaseReceipt.CaseReceiptFees.Remove(receiptFee);
                        feeId = 0;
                        break;
                    }
                    // Only the first matching case fee is used, because each branch breaks out
                    // after one pass.
                    feeId = fee.FeeId.GetValueOrDefault();
                    break;
                }
                if (feeId > 0)
                {
                    // Tries to reuse an unpaid case fee of the same fee type that no case receipt
                    // fee and no check request fee points to. If one is found, its existing amount
                    // is added to the unpaid remainder; otherwise a new case fee is created.
                    bool addNewFee = true;
                    //check for fee type in case without a 
                    //receipt fee with a case fee id
                    //then update amount
                    // if there is no fee with a blank amount then add a new one
                    bool feeWithNoPayments = false;
                    foreach (var fee in SelectedCase.CaseFees.Where(t =>
                                               t.FeeId.GetValueOrDefault() == feeId))
                    {
                        feeWithNoPayments = false;
                        // The flag is set when any receipt or check request references this case
                        // fee. Only an unreferenced, unpaid fee is taken for reuse.
                        if (!fee.HasBeenPaidOrDisbursed) //there can be more than one of these
                        {
                            foreach (var receipt in SelectedCase.CaseReceipts)
                            {
                                foreach (var caseFees in receipt.CaseReceiptFees)
                                {
                                    if (caseFees.CaseFeeId == fee.Id)
                                    {
                                        feeWithNoPayments = true;
                                        break;
                                    }
                                }
                            }
                            foreach (var request in SelectedCase.CaseCheckRequests)
                            {
                                foreach (var caseFees in request.CaseCheckRequestFees)
                                {
                                    if (caseFees.CaseFeeId == fee.Id)
                                    {
                                        feeWithNoPayments = true;
                                        break;
                                    }
                                }
                            }
                            if (!feeWithNoPayments)
                            {
                                caseFee = fee;
                                overageAmount += fee.DisburseAmount;
                                addNewFee = false;
                                break;
                            }
                        }
                    }
                    if (addNewFee)
                    {
                        //add new case fee
                        caseFee = CaseFee.CreateNew();
                        caseFee.FeeDate = feeDate;
                        // A new case fee gets the partly paid fee's date and the next sequence
                        // number after the current count. For example, a case with 4 fees gets
                        // sequence 5.
                        caseFee.Sequence = SelectedCase.CaseFees.Count + 1;
                        SelectedCase.CaseFees.Add(caseFee);
                        SelectedCase.OnTotalFeesChange();
                        caseFee.OnTotalFeesChange();
                        caseFee.FeeId = feeId;
                        ServiceAgent.ServiceLocator.FeeCalculationService.CheckCaseFee(caseFee);
                        ServiceAgent.ServiceLocator.FeeCalculationService.UpdateCaseFees(SelectedCase);
                        SelectedCase.OnTotalFeesChange();
                        caseFee.OnTotalFeesChange();
                    }

                    //update amount
                    caseFee.QuantityTotal = overageAmount;
                    SelectedCase.UpdateFees();
                    SelectedCase.OnTotalFeesChange();
                    caseFee.OnTotalFeesChange();
                    // The reused or new case fee takes the whole unpaid remainder as its
                    // QuantityTotal. overageAmount is then reset, so any later queued fees are
                    // unlinked instead of carried over.
                    overageAmount = 0;
                }
            }

            // Case changes are saved first, and then the receipt totals and their display
            // properties are refreshed.
            SaveCases();
            UpdateReceiptAmount();
        }
        public ICommand AddOverPaymentFeeCommand
        {
            get
            {
                return new DelegateCommand(AddOverPaymentFee);
            }
        }
        /// <summary>
        /// Saves before the fees are changed. Depending on the setting, the overage is either
        /// spread over every case receipt or given to one case, and the cases are saved afterwards.
        /// </summary>
        private void AddOverPaymentFee()
        {
            Save();

            if (Setting.GetDistributeMultiCaseOverageEvenly())
            {
                AddOverPaymentFeeEvenlyForMultiCases();
            }
            else
            {
                AddOverPaymentFeeForSingleCase(0, false);
            }
            SaveCases();
        }
        public ICommand ApplyingPaymentEvenlyToAllCasesCommand
        {
            get
            {
                return new DelegateCommand(ApplyingPaymentEvenlyToAllCases);
            }
        }
        public ICommand ApplyOverageEvenlytoAllCasesCommand
        {
            get
            {
                return new DelegateCommand(ApplyOverageEvenlytoAllCases);
            }
        }
        public ICommand AddOveragetoOneCaseCommand
        {
            get
            {
                return new DelegateCommand(AddOveragetoOneCase);
            }
        }
        private void ApplyingPaymentEvenlyToAllCases()
        {
            decimal balanceAmount = 0;
            // The receipt is marked multi-case only when it covers more than one case.
            Entity.Receipt.IsMultiCase = Entity.Cases.Count > 1;
            //remove all overage fees
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                SelectedCaseReceipt = caseReceipt;
                RemoveOverpaymentFeeFromReceipt();
                caseReceipt.OnTotalPaidForItemsChanged();
            }
            // The even share is read after every overpayment fee has been removed, so existing
            // overage fees do not affect it.
            decimal evenPaymentAmount = Entity.EvenPaymentAmount();
            //shortage adjustments
            var cnt = 0;
            // Counted before the shortage pass. Case receipts whose fees exactly equal the share
            // are neither shortened nor given an overpayment fee.
            var underShareCaseCount = Entity.CaseReceipts.Count(t => t.TotalFees < evenPaymentAmount);
            // Each case receipt with fees above the share is cut down to exactly the share. The
            // balance checks are skipped because the receipt as a whole may not show a shortage.
            foreach (var caseReceipt in Entity.CaseReceipts.Where(t => t.TotalFees > evenPaymentAmount))
            {
                cnt++;
                SelectedCaseReceipt = caseReceipt;
                AdjustFeesForShortage(evenPaymentAmount, true);
                caseReceipt.OnTotalPaidForItemsChanged();
            }

            //overage adjustments
            var overageApplied = Entity.EvenOverageAmount();
            cnt = 0;
            foreach (var caseReceipt in Entity.CaseReceipts.Where(t => t.TotalFees < evenPaymentAmount))
            {
                cnt++;
                SelectedCaseReceipt = caseReceipt;
                // Every under-share case except the last gets its own computed overage. The last
                // one gets the receipt's whole remaining Balance(), so it takes whatever the
                // earlier cases left.
                if (cnt < underShareCaseCount)
                {
                    balanceAmount = Entity.OverageFromEvenPaymentAmount(caseReceipt);
                }
                else
                {
                    balanceAmount = Entity.Balance();
                }
                AddOverPaymentFeeForSingleCase(balanceAmount, true);
                caseReceipt.OnTotalPaidForItemsChanged();
            }
        }
        /// <summary>
        /// Works like the even payment split but without the shortage pass. Every under-share case
        /// except the last gets the negated even overage amount, and the last gets whatever
        /// Balance() remains.
        /// </summary>
        void ApplyOverageEvenlytoAllCases()
        {
            decimal balanceAmount = 0;
            Entity.Receipt.IsMultiCase = Entity.Cases.Count > 1;
            //remove all overage fees
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                SelectedCaseReceipt = caseReceipt;
                RemoveOverpaymentFeeFromReceipt();
                caseReceipt.OnTotalPaidForItemsChanged();
            }
            //overage adjustments
            decimal overageApplied = Entity.EvenOverageAmount();

            // Computed after the overpayment fees are removed, so the set of under-share cases
            // reflects fees without overage.
            decimal evenPaymentAmount = Entity.EvenPaymentAmount();
            var cnt = 0;
            var underShareCaseCount = Entity.CaseReceipts.Count(t => t.TotalFees < evenPaymentAmount);
            foreach (var caseReceipt in Entity.CaseReceipts.Where(t => t.TotalFees < evenPaymentAmount))
            {
                cnt++;
                SelectedCaseReceipt = caseReceipt;
                if (cnt < underShareCaseCount)
                {
                    balanceAmount = overageApplied * -1;
                }
                else
                {
                    balanceAmount = Entity.Balance();
                }
                AddOverPaymentFeeForSingleCase(balanceAmount, true);
                caseReceipt.OnTotalPaidForItemsChanged();
            }
        }
        void AddOveragetoOneCase()
        {
            if (SelectedCaseReceipt == null)
                return;

            // This flag is set the same way as in the even-split routines, so it is set correctly
            // even when only one case is given the overage.
            Entity.Receipt.IsMultiCase = Entity.Cases.Count > 1;

            //remove all overage fees
            var selectedCase = SelectedCaseReceipt;
            // This loop leaves SelectedCaseReceipt on the last case receipt, so the chosen one
            // saved above has to be restored before the overage is applied to it.
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                SelectedCaseReceipt = caseReceipt;
                RemoveOverpaymentFeeFromReceipt();
                caseReceipt.OnTotalPaidForItemsChanged();
            }
            SelectedCaseReceipt = selectedCase;
            // Runs a second removal on the chosen case receipt after it is restored as the
            // selection. It then receives the receipt's entire remaining balance as its
            // overpayment fee.
            RemoveOverpaymentFeeFromReceipt();
            SelectedCaseReceipt.OnTotalPaidForItemsChanged();
            //overage adjustments
            AddOverPaymentFeeForSingleCase(Entity.Balance(), true);
            SelectedCaseReceipt.OnTotalPaidForItemsChanged();
        }
        /// <summary>
        /// Removes all overpayment fees and then gives each case receipt an overpayment fee. Every
        /// case receipt except the last gets its own per-case Balance(caseReceipt), and the last
        /// gets the receipt's total Balance(), so any rest lands on the final case.
        /// </summary>
        private void AddOverPaymentFeeEvenlyForMultiCases()
        {
            decimal balanceAmount = 0;
            //remove all overage fees
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                SelectedCaseReceipt = caseReceipt;
                RemoveOverpaymentFeeFromReceipt();
                caseReceipt.OnTotalPaidForItemsChanged();
            }
            var cnt = 0;
            foreach (var caseReceipt in Entity.CaseReceipts)
            {
                cnt++;
                SelectedCaseReceipt = caseReceipt;
                if (cnt < Entity.CaseReceipts.Count)
                {
                    balanceAmount = Entity.Balance(SelectedCaseReceipt);
                }
                else
                {
                    balanceAmount = Entity.Balance();
                }
                AddOverPaymentFeeForSingleCase(balanceAmount, true);
                caseReceipt.OnTotalPaidForItemsChanged();
            }
        }
        /// <summary>
        /// Removes at most one overpayment case fee from SelectedCase for SelectedCaseReceipt,
        /// along with this receipt's link to it. It does nothing unless the case still has an
        /// overpayment fee amount left to disburse. Nothing is saved here; callers such as
        /// AddOverPaymentFee save the cases afterwards.
        /// </summary>
        private void RemoveOverpaymentFeeFromReceipt()
        {
            // The fee definition is matched by comparing its CompareValue-processed program
            // control with the lowercased literal.
            var overageFee = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.CompareValue() == "OVERPAYMENTFEE".ToLower());
            CaseFee caseFee = null;
            if (SelectedCase.AmountLeftToDisburse("OVERPAYMENTFEE") > decimal.Zero)
            {
                bool feeWithNoPayments = false;
                foreach (var fee in SelectedCase.CaseFees.Where(t =>
                                           t.FeeId.GetValueOrDefault() == overageFee.Id))
                {
                    feeWithNoPayments = false;
                    // Only fees that have not been paid or disbursed are candidates. A fee linked
                    // from another case receipt or from any check request is kept.
                    if (!fee.HasBeenPaidOrDisbursed) //there can be more than one of these
                    {
                        // The current case receipt is excluded here, so its own link does not stop
                        // the fee from being removed.
                        foreach (var receipt in SelectedCase.CaseReceipts.Where(t => t.Id != SelectedCaseReceipt.Id))
                        {
                            foreach (var caseFees in receipt.CaseReceiptFees)
                            {
                                if (caseFees.CaseFeeId == fee.Id)
                                {
                                    feeWithNoPayments = true;
                                    break;
                                }
                            }
                        }
                        foreach (var request in SelectedCase.CaseCheckRequests)
                        {
                            foreach (var caseFees in request.CaseCheckRequestFees)
                            {
                                if (caseFees.CaseFeeId == fee.Id)
                                {
                                    feeWithNoPayments = true;
                                    break;
                                }
                            }
                        }
                        if (!feeWithNoPayments)
                        {
                            caseFee = fee;
                            CaseReceiptFee foundReceiptFee = null;
                            //get the case receipt fee
                            foreach (var receipt in SelectedCase.CaseReceipts.Where(t =>
                                                       t.Id == SelectedCaseReceipt.Id))
                            {
                                foreach (var receiptFee in receipt.CaseReceiptFees)
                                {
                                    if (receiptFee.CaseFeeId == caseFee.Id)
                                    {
                                        foundReceiptFee = receiptFee;
                                        break;
                                    }
                                }
                            }

                            //remove case receipt fee
                            if (foundReceiptFee != null)
                            {
                                // The link from this case receipt is removed before the case fee,
                                // so the receipt does not keep pointing at a removed fee.
                                SelectedCaseReceipt.CaseReceiptFees.Remove(foundReceiptFee);
                            }
                            // The case fee is removed from the case entirely, and the break ends
                            // the search after this first eligible fee.
                            SelectedCase.CaseFees.Remove(caseFee);
                            break;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
