/*
 * Case fee handling for the case view model: it lists GL numbers and fees, tracks the selected
 * case fee, and exposes flags the view binds to. Its commands add a fee, split fees so a receipt
 * shortage is absorbed, and book or remove an overpayment fee. The commands here select a fee
 * through SelectedCaseFee before changing it, then call UpdateCaseFeesTotal, because the selection
 * setter is what raises the notifications for every derived flag. The receipt commands act only on
 * an unposted, unvoided, single-case receipt, and each finishes by saving, updating the receipt
 * amount and marking the case receipt dirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel
    {
        public ObservableCollection<GLNumber> GLNumbers
        {
            // Loaded from the GL number service on the first read and sorted by description.
            // Assigning a list replaces it and notifies the view. Assigning null makes the next
            // read load it again.
            get => _GLNumbers == null
                ? _GLNumbers = new ObservableCollection<GLNumber>(ServiceLocator.GLNumberService.GetAll().OrderBy(t => t.Description))
                : _GLNumbers;
            set
            {
                _GLNumbers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
            }
        }

        public ObservableCollection<Fee> Fees
        {
            // Same lazy pattern as GLNumbers, filled from the fee calculation service's fee list
            // and sorted by description.
            get => _fees == null
                ? _fees = new ObservableCollection<Fee>(ServiceLocator.FeeCalculationService.GetFees().OrderBy(t => t.Description))
                : _fees;
            set
            {
                _fees = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
            }
        }

        /// <summary>
        /// These flags do not notify on their own; the SelectedCaseFee setter raises a change for
        /// each of them whenever the selection changes. The variable-related flags also turn false
        /// once the selected fee has been paid or disbursed.
        /// </summary>
        public bool CaseFeeSelected => SelectedCaseFee != null;
        public bool CaseFeeSelectedHasOneVariableAndMoreThanOneDetail => SelectedCaseFee != null
                                                                         && SelectedCaseFee.FeeHasOneVariableAndMoreThanOneDetail && SelectedCaseFee.HasNotBeenPaidOrDisbursed;
        public bool CaseFeeSelectedHasOneVariable => SelectedCaseFee != null && SelectedCaseFee.FeeHasOneVariable && SelectedCaseFee.HasNotBeenPaidOrDisbursed;
        public bool CaseFeeSelectedHasTotalVariable => SelectedCaseFee != null && SelectedCaseFee.HasTotalVariable && SelectedCaseFee.HasNotBeenPaidOrDisbursed;

        public bool CaseFeeHasNotBeenPaidOrDisbursed => SelectedCaseFee != null && SelectedCaseFee.HasNotBeenPaidOrDisbursed;
        /// <summary>
        /// Also false for the fee IsCriticalFee marks as critical, for example the only fee on the
        /// case with one of the listed program controls.
        /// </summary>
        public bool CaseFeeHasNotBeenPaidOrDisbursedAndNotCritical => SelectedCaseFee != null && SelectedCaseFee.HasNotBeenPaidOrDisbursed && !IsCriticalFee;

        private bool SelectedFeeWasVoided
        {
            get
            {
                // True when the selected fee is linked to a voided receipt of the case or to a
                // voided check request. Receipts are searched first, and the first match returns.
                if (SelectedCaseFee == null) return false;

                foreach (var caseReceipt in SelectedCase.CaseReceipts)
                {
                    if (caseReceipt.Receipt.IsVoided())
                    {
                        foreach (var caseReceiptFee in caseReceipt.CaseReceiptFees)
                        {
                            if (caseReceiptFee.CaseFeeId == SelectedCaseFee.Id)
                            {
                                return true;
                            }
                        }
                    }
                }

                foreach (var caseCheckRequest in SelectedCase.CaseCheckRequests)
                {
                    if (caseCheckRequest.CheckRequest.IsVoided())
                    {
                        foreach (var caseFeeId in caseCheckRequest.CaseCheckRequestFees)
                        {
                            if (caseFeeId.CaseFeeId == SelectedCaseFee.Id)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        public bool CaseFeeOverriden
        {
            get
            {
                if (SelectedCaseFee == null) return false;
                return SelectedCaseFee.IsTotalDetailLineOverriden;
            }
        }

        public CaseFee SelectedCaseFee
        {
            get
            {
                // With nothing selected, the getter falls back to the case's first fee. So reading
                // it after assigning null returns that first fee whenever the case has fees.
                if (_selectedCaseFee == null
                    && SelectedCase != null
                    && SelectedCase.CaseFees != null
                    && SelectedCase.CaseFees.Count > 0)
                {
                    _selectedCaseFee = SelectedCase.CaseFees.ElementAt(0);
                }
                return _selectedCaseFee;
            }
            set
            {
                _selectedCaseFee = value;
                // The value is always stored, but notifications go out only when a handler is
                // attached and a case is loaded.
                if (PropertyChanged != null && _selectedCase != null)
                {
                    // _selectingCaseFee is true only while these notifications are being raised,
                    // so code reached from the handlers can tell a selection change is in
                    // progress.
                    _selectingCaseFee = true;
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseFee"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeSelected"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeSelectedHasOneVariable"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeSelectedHasOneVariableAndMoreThanOneDetail"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeSelectedHasTotalVariable"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeHasNotBeenPaidOrDisbursed"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeHasNotBeenPaidOrDisbursedAndNotCritical"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseFeeOverriden"));
                    _selectingCaseFee = false;
                }
            }
        }

        #region AddCaseFee
        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand AddCaseFeeCommand => new SimpleDelegateCommand(AddCaseFee);

        private void AddCaseFee()
        {
            AddCaseFee(true);
        }

        /// <summary>
        /// The callers inside the shortage and overpayment code pass false, so fees added as part
        /// of those adjustments skip the Modify Fees permission check.
        /// </summary>
        private void AddCaseFee(bool checkPerms)
        {
            if (checkPerms && !HasPermision(RightConstants.ModifyFees, "Modify Fees", false)) return;

            var caseFee = CaseFee.CreateNew();
            // The sequence continues after the existing fees: with 3 fees on the case, the new one
            // gets 4.
            caseFee.Sequence = (decimal)(SelectedCase.CaseFees.Count + 1);
            SelectedCase.CaseFees.Add(caseFee);
            PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
            // Selecting the new fee raises the flag notifications, and the date update and total
            // recalculation that follow act on this fee.
            SelectedCaseFee = caseFee;
            UpdateAddedFeeDate(SelectedCaseFee);
            UpdateCaseFeesTotal();
            this.GetEvent<Events.ControlFocus>().Publish(Events.ControlFocusAction.CreateControlFocus(Events.ControlFocusEnum.Case_Fee, this));
        }
        #endregion AddCaseFee

        #region AdjustFeesForShortage

        public ICommand AdjustFeesForShortageCommand => new DelegateCommand(AdjustFeesForShortage);

        private void AdjustFeesForShortage()
        {
            // Only an unposted, unvoided receipt that belongs to a single case can be adjusted.
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null) return;
            if (SelectedCaseReceipt.Receipt.IsPosted() || SelectedCaseReceipt.Receipt.IsVoided() || SelectedCaseReceipt.Receipt.IsMultiCase) return;

            var receipt = GetReceiptEntity();
            // A positive balance is a shortage. A zero or negative balance only shows a message
            // and changes nothing.
            if (receipt.Balance() == 0)
            {
                _messageBoxService.Show("The receipt balance is zero, no need to adjust for a shortage.", "No Shortage Exists");
                return;
            }
            else if (receipt.Balance() < 0)
            {
                _messageBoxService.Show("The receipt has an overpayment, no need to adjust for a shortage.", "No Shortage Exists");
                return;
            }

            // Walks the receipt's fees in order, spending the total payment. Each fee that fits is
            // subtracted. The first fee that does not fit is cut down to what is left and its
            // remainder is kept in added_amount. That fee and every later one is collected in
            // change_fees. Example: payments 100 and fees 60, 70, 30. The 60 fits, leaving 40. The
            // 70 is cut to 40 with a remainder of 30. The 30 is collected too.
            var left_to_use = receipt.TotalPayments();
            var change_fees = new List<CaseReceiptFee>();
            decimal added_amount = Decimal.Zero;
            var fee_date = DateTime.Now;
            foreach (var f in SelectedCaseReceipt.CaseReceiptFees)
            {
                foreach (var cf in SelectedCase.CaseFees)
                {
                    if (cf.Id == f.CaseFeeId)
                    {
                        // Once a fee has been cut, left_to_use is zero, so every later fee with a
                        // positive amount lands in change_fees.
                        if (left_to_use < cf.DisburseAmount)
                        {
                            change_fees.Add(f);
                            if (left_to_use > Decimal.Zero)
                            {
                                // reduce the amount and continue on to another fee
                                added_amount = cf.DisburseAmount;
                                // The remainder fee takes its date from the fee being cut.
                                fee_date = cf.FeeDate.GetValueOrDefault();
                                SelectedCaseFee = cf;
                                // EditCaseFee runs on the selected fee before its quantity is
                                // reduced to the payment that is left.
                                EditCaseFee();
                                SelectedCaseFee.QuantityTotal = left_to_use;

                                UpdateCaseFeesTotal();
                                added_amount -= left_to_use;
                                left_to_use = 0;
                            }
                        }
                        else if (change_fees.Count == 0)
                        {
                            left_to_use -= cf.DisburseAmount;
                        }
                    }
                }
            }

            // For each collected fee this loop either moves the remainder onto a fee of the same
            // type or unlinks the fee from the receipt.
            long feeId = 0;
            foreach (var g in change_fees)
            {
                feeId = 0;
                foreach (var cf in SelectedCase.CaseFees)
                {
                    if (cf.Id == g.CaseFeeId)
                    {
                        // After the remainder has been placed, added_amount is zero. So every
                        // later collected fee is only removed from this receipt. All of them are
                        // removed if the payment ran out exactly at a fee boundary, such as
                        // payments of 60 against fees of 60 and 70.
                        if (added_amount == 0)
                        {
                            SelectedCaseReceipt.CaseReceiptFees.Remove(g);
                            feeId = 0;
                            break;
                        }
                        feeId = cf.FeeId.GetValueOrDefault();
                        break;
                    }
                }

                if (feeId > 0)
                {
                    bool add = true;
                    bool pay = false;

                    // Reuses the first unpaid fee of the same type that no receipt or check
                    // request of the case refers to. That fee's own DisburseAmount is added to the
                    // remainder rather than replaced.
                    foreach (var cf in SelectedCase.CaseFees.Where(t => t.FeeId == feeId))
                    {
                        pay = false;
                        if ((cf.HasBeenPaidOrDisbursed == false))
                        {
                            foreach (var cr in SelectedCase.CaseReceipts)
                            {
                                foreach (var crf in cr.CaseReceiptFees)
                                {
                                    if (crf.CaseFeeId == cf.Id)
                                    {
                                        pay = true;
                                        break;
                                    }
                                }
                            }

                            foreach (var cr in SelectedCase.CaseCheckRequests)
                            {
                                foreach (var crf in cr.CaseCheckRequestFees)
                                {
                                    if (crf.CaseFeeId == cf.Id)
                                    {
                                        pay = true;
                                        break;
                                    }
                                }
                            }

                            if (pay == false)
                            {
                                SelectedCaseFee = cf;
                                added_amount += cf.DisburseAmount;
                                add = false;
                                break;
                            }
                        }
                    }

                    // With no fee to reuse, a new fee of the same type is created without a
                    // permission check and dated like the cut fee.
                    if (add)
                    {
                        AddCaseFee(false);
                        SelectedCaseFee.FeeDate = fee_date;
                        SelectedCaseFee.FeeId = feeId;
                        EditCaseFee();
                    }

                    // In the example above, the fee for the remainder ends at 30, or at 30 plus
                    // its own amount if an unlinked fee was reused. added_amount is then cleared
                    // for the next collected fee.
                    SelectedCaseFee.QuantityTotal = added_amount;
                    UpdateCaseFeesTotal();
                    added_amount = 0;
                }
            }
            // Save runs once, after all fee changes, and before the receipt amount is recalculated
            // and the case receipt is marked dirty.
            Save();

            UpdateReceiptAmount();
            MarkCaseReceiptDirty();
        }
        #endregion AdjustFeesForShortage

        #region AddOverPaymentFee

        public ICommand AddOverPaymentFeeCommand => new DelegateCommand(AddOverPaymentFee);

        private void AddOverPaymentFee()
        {
            // The command path shows messages; passing true runs the same logic without any
            // message box.
            AddOverPaymentFee(false);
        }

        private void AddOverPaymentFee(bool noMessages)
        {
            decimal amount = 0;

            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null) return;
            if (SelectedCaseReceipt.Receipt.IsPosted() || SelectedCaseReceipt.Receipt.IsVoided() || SelectedCaseReceipt.Receipt.IsMultiCase) return;

            var receipt = GetReceiptEntity();

            amount = receipt.Balance();
            // The balance is rounded to two decimal places before it is tested, so only the
            // rounded value is compared with zero.
            amount = ExpressMath.ExpressionEngine.RoundData(amount, 2);
            if (amount == 0)
            {
                if (noMessages == false)
                    _messageBoxService.Show("The receipt balance is zero, no need for an overpayment fee.", "No Overpayment Exists");
                return;
            }

            decimal cutoff = Setting.OverPaymentClerkKeepCutoff;

            var overFee = "OVERPAYMENTFEE";
            // A negative balance is an overpayment. When the overpaid amount is at or below a
            // positive cutoff, the clerk-keep fee is used instead. With a cutoff of 5, a balance
            // of -3.50 picks the clerk-keep fee; a balance of -7, or a cutoff of 0, picks the
            // ordinary one.
            if (amount < 0 && amount * -1 <= cutoff && cutoff > 0) { overFee = "OVERPAYMENTFEEClerkKeep"; }
            // The fee definition is found by comparing its program control with the lowercased fee
            // name.
            var fee = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.CompareValue() == overFee.ToLower());
            //  If the person has a shortage they want to correct
            if (amount > 0 && amount > SelectedCase.AmountLeftToDisburse(overFee))
            {
                //  Remove the OverPay amounts in case there is a mix of Shortages and Overpayments.
                if (SelectedCase.AmountLeftToDisburse(overFee) > 0)
                {
                    // Runs only for a shortage larger than the overpayment still to disburse. It
                    // removes one leftover overpayment fee: the first that is unpaid and not
                    // linked to another receipt or to any check request. That fee is unlinked from
                    // this receipt and deleted.
                    bool pay = false;
                    foreach (var cf in SelectedCase.CaseFees.Where(t => t.FeeId == fee.Id))
                    {
                        pay = false;
                        if (cf.HasBeenPaidOrDisbursed == false)
                        {
                            foreach (var cr in SelectedCase.CaseReceipts.Where(t => t.Id != SelectedCaseReceipt.Id))
                            {
                                foreach (var crf in cr.CaseReceiptFees)
                                {
                                    if (crf.CaseFeeId == cf.Id)
                                    {
                                        pay = true;
                                        break;
                                    }
                                }
                            }

                            foreach (var cr in SelectedCase.CaseCheckRequests)
                            {
                                foreach (var crf in cr.CaseCheckRequestFees)
                                {
                                    if (crf.CaseFeeId == cf.Id)
                                    {
                                        pay = true;
                                        break;
                                    }
                                }
                            }

                            if (pay == false)
                            {
                                SelectedCaseFee = cf;
                                CaseReceiptFee d2 = null;
                                foreach (var cr in SelectedCase.CaseReceipts.Where(t => t.Id == SelectedCaseReceipt.Id))
                                {
                                    foreach (var crf in cr.CaseReceiptFees)
                                    {
                                        if (crf.CaseFeeId == SelectedCaseFee.Id)
                                        {
                                            d2 = crf;
                                            break;
                                        }
                                    }
                                }

                                // The fee may have no link on this receipt, so the link is removed
                                // only when one was found.
                                if (d2 != null)
                                    SelectedCaseReceipt.CaseReceiptFees.Remove(d2);

                                DeleteCaseFee(true);
                                break;
                            }
                        }
                    }
                }

                if (noMessages == false)
                    _messageBoxService.Show("The receipt has a shortage, no need for an overpayment fee.", "No Overpayment Exists");
                return;
            }

            // Negating turns an overpayment into a positive amount. A shortage no larger than the
            // overpayment left to disburse also reaches this line and goes negative. For example,
            // a balance of 20 with 50 left gives -20, which lowers the overpayment fee below.
            amount = amount * -1;

            bool add = true;
            bool pay2 = false;
            // Picks an overpayment fee to reuse: unpaid, and not linked to another receipt or any
            // check request. A link to this receipt is allowed, so repeated runs on one receipt
            // keep updating the same fee.
            foreach (var cf in SelectedCase.CaseFees.Where(t => t.FeeId == fee.Id))
            {
                pay2 = false;
                if ((cf.HasBeenPaidOrDisbursed == false))
                {
                    foreach (var cr in SelectedCase.CaseReceipts.Where(t => t.Id != SelectedCaseReceipt.Id))
                    {
                        foreach (var crf in cr.CaseReceiptFees)
                        {
                            if (crf.CaseFeeId == cf.Id)
                            {
                                pay2 = true;
                                break;
                            }
                        }
                    }

                    foreach (var cr in SelectedCase.CaseCheckRequests)
                    {
                        foreach (var crf in cr.CaseCheckRequestFees)
                        {
                            if (crf.CaseFeeId == cf.Id)
                            {
                                pay2 = true;
                                break;
                            }
                        }
                    }

                    if (pay2 == false)
                    {
                        SelectedCaseFee = cf;
                        add = false;
                        break;
                    }
                }
            }

            // No reusable fee exists, so a new one of this fee type is added without a permission
            // check.
            if (add)
            {
                AddCaseFee(false);
                SelectedCaseFee.FeeId = fee.Id;
                EditCaseFee();
            }

            // A reused fee accumulates: a fee of 10 with a further overpayment of 5 becomes 15.
            SelectedCaseFee.QuantityTotal += amount;
            UpdateCaseFeesTotal();
            Save();

            CaseReceiptFee d = null;
            bool found = false;
            foreach (var cr in SelectedCase.CaseReceipts.Where(t => t.Id == SelectedCaseReceipt.Id))
            {
                foreach (var crf in cr.CaseReceiptFees)
                {
                    if (crf.CaseFeeId == SelectedCaseFee.Id)
                    {
                        d = crf;
                        found = true;
                        break;
                    }
                }
            }

            // When the fee is not yet on this receipt, it is linked, and its quantity is reset to
            // this receipt's amount alone. That replaces the value accumulated above.
            if (found == false)
            {
                d = new CaseReceiptFee
                {

                    CaseFeeId = SelectedCaseFee.Id
                };

                SelectedCaseReceipt.CaseReceiptFees.Add(d);

                SelectedCaseFee.QuantityTotal = amount;
                UpdateCaseFeesTotal();
            }

            // A fee reduced to zero is unlinked from the receipt and deleted, so no empty
            // overpayment fee stays on it.
            if (SelectedCaseFee.QuantityTotal == 0)
            {
                SelectedCaseReceipt.CaseReceiptFees.Remove(d);

                DeleteCaseFee(true);
            }
            UpdateReceiptAmount();
            MarkCaseReceiptDirty();
        }

        private void DeleteOverPaymentFee()
        {
            // Unlinks and deletes the selected fee only when it is linked to the selected receipt
            // and its quantity is zero; in every other case nothing changes.
            CaseReceiptFee d = null;
            bool found = false;
            foreach (var cr in SelectedCase.CaseReceipts.Where(t => t.Id == SelectedCaseReceipt.Id))
            {
                foreach (var crf in cr.CaseReceiptFees)
                {
                    if (crf.CaseFeeId == SelectedCaseFee.Id)
                    {
                        d = crf;
                        found = true;
                        break;
                    }
                }
            }

            if (found && SelectedCaseFee.QuantityTotal == 0)
            {
                SelectedCaseReceipt.CaseReceiptFees.Remove(d);

                DeleteCaseFee(true);
            }
        }
        #endregion AddOverPaymentFee

        #region DeleteCaseFee
        /// <summary>
        /// The command goes through the parameterless overload, which passes false. The overpayment
        /// code calls DeleteCaseFee(true) directly.
        /// </summary>
        public ICommand DeleteCaseFeeCommand => new SimpleDelegateCommand(DeleteCaseFee);

        private void DeleteCaseFee()
        {
            DeleteCaseFee(false);
        }

        private bool IsCriticalFee
        {
            get
            {
                if (SelectedCaseFee == null) return false;

                // Only fees whose program control is one of the listed codes can be critical. If
                // the case has just one fee with that code, that fee is critical.
                switch (SelectedCaseFee.ProgramControl.CompareValue())
                {
                    case ("dr513.8"):
                    case ("dr513.9"):
                    case ("dr513.10"):
                    case ("dr513.12"):
                    case ("dr513.12.99"):
                    case ("dr513.13"):
                    case ("dr513.14"):
                    case ("dr513.15"):
                    case ("dr513.16"):
                    case ("dr513.17"):
                    case ("dr513.18"):
                    case ("dr513.19.1"):
                    case ("dr513.19.2"):
                        var matchingProgramControls = SelectedCase.CaseFees
                            .Where(t => t.ProgramControl.CompareValue() == SelectedCaseFee.ProgramControl.CompareValue())
                            .Count();
                        // When several fees share the code, only the first of them in the case's
                        // fee order is critical. The loop breaks at the first match that is not
                        // the selected fee, so selecting the second of two returns false.
                        if (matchingProgramControls > 1)
                        {
                            foreach (var caseFee in SelectedCase.CaseFees)
                            {
                                if (caseFee.ProgramControl.CompareValue() == SelectedCaseFee.ProgramControl.CompareValue())
                                {
                                    if (caseFee.Id != SelectedCaseFee.Id)
                                    {
                                        break;
                                    }
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            return true;
                        }
                        break;
                }

                return false;
            }
        }
        #endregion DeleteCaseFee
    }
}
