/*
 * Handles the receipt side of the case screen. It pays a receipt's outstanding balance from
 * applicant disbursement funds, shows closeout details for a payment, and repairs a posted
 * receipt's payment from its GL rows. It also keeps receipt notes, GL numbers and party names in
 * step with user edits, and adds or deletes receipts. Most methods act on the shared selection
 * state (SelectedCase, SelectedCaseReceipt, SelectedReceiptPayment, SelectedCaseCheckRequest,
 * SelectedParty) and call helpers such as AddParty, AddCheckRequest and AddReceiptPayment, whose
 * new item is then read back through the matching Selected property. The _selectingReceiptPayment
 * and _updatingPayment flags are set only while notifications fire or a payment is corrected, and
 * are reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : TaxDeed.WPF.Utility.ViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// True only when the setting is on and a receipt is selected that has not been cashiered.
        /// It also needs a positive receipt type id whose type is a buyer auction payment or lands
        /// available. Any failed check returns false rather than throwing.
        /// </summary>
        public bool ApplicantPayAuctionFromFundsEnabled
        {
            get
            {
                if (!Singleton.Setting.ApplicantPayAuctionFromFundsEnabled)
                    return false;

                // A non-null CashierDate or PriorCashierDate means the receipt has been cashiered,
                // so funds can no longer be applied.
                if (SelectedCaseReceipt == null 
                    || SelectedCaseReceipt.Receipt == null 
                    || SelectedCaseReceipt.Receipt.CashierDate != null 
                    || SelectedCaseReceipt.Receipt.PriorCashierDate != null
                    || SelectedCaseReceipt.Receipt.ReceiptTypeId.GetValueOrDefault() <= 0)
                    return false;
                var receiptType = ReceiptTypes.FirstOrDefault(t => t.Id == SelectedCaseReceipt.Receipt.ReceiptTypeId);
                if (receiptType == null)
                    return false;
                // The type is matched on trimmed, lower-cased ProgramControl, so " LandsAvailable"
                // and "landsavailable" both pass.
                var receiptTypePc = receiptType.ProgramControl.NullSafeTrimToLower();
                return receiptTypePc == "buyerauctionpayment" || receiptTypePc == "landsavailable";
            }
        }

        /// <summary>
        /// Each read of the property builds a new DelegateCommand around the private method.
        /// </summary>
        public System.Windows.Input.ICommand PayApplicantPayAuctionFromFundsCommand
        {
            get
            {
                return new DelegateCommand(PayApplicantPayAuctionFromFunds);
            }
        }

        /// <summary>
        /// Runs in a fixed order: configuration checks, balance check, confirmation, party setup,
        /// save, check request lookup or creation, funds calculation, then receipt payment. Any
        /// failed configuration check shows a message and returns before anything is changed. A "no
        /// funds" result, however, comes after the save and after any party or check request was
        /// added.
        /// </summary>
        private void PayApplicantPayAuctionFromFunds()
        {
            // Configuration lookup one of three: the payment type whose ProgramControl matches the
            // configured disbursement payment type, compared trimmed and case-insensitively. A
            // missing match or Id 0 counts as not set up.
            var applicantPaymentType = PaymentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());
            if(applicantPaymentType == null 
                || applicantPaymentType.Id == 0)
            {
                _messageBoxService.Show("Payment Type for Disbursement not found.", "Configuration Not Setup");
                return;
            }

            var applicantCheckRequestType = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());
            if (applicantCheckRequestType == null 
                || applicantCheckRequestType.Id == 0)
            {
                _messageBoxService.Show("Check Request Type for Disbursement not found.", "Configuration Not Setup");
                return;
            }

            // The party lookup comes from the configured id. A match with Id 0 is treated the same
            // as no match.
            var pl = Singleton.PartyLookups.FirstOrDefault(t => t.Id == Singleton.Setting.ApplicantPayAuctionFromFundsPartyLookupId);
            if (pl == null 
                || pl.Id == 0)
            {
                _messageBoxService.Show("Party Lookup for Disbursement not found.", "Configuration Not Setup");
                return;
            }

            // A negative balance means money is still owed; for example -500.00 means 500.00 is
            // due. Zero or positive means the receipt is already covered, so nothing is paid.
            var balanceDue = ReceiptBalanceDecimal;
            if (balanceDue >= 0.00M)
            {
                _messageBoxService.Show("The required payment amount is already met.", "Payment Not Needed");
                return;
            }
            var res  = _messageBoxService.Show("Are you sure you want to pay this receipt using funds for the Applicant Disbursement?", "Confirm Action", MessageboxService.GenericMessageBoxButton.YesNo);
            // Only an explicit No cancels; any other result goes ahead.
            if (res == MessageboxService.GenericMessageBoxResult.No)
                return;

            // A party is created from the lookup only when no party on the case already uses this
            // lookup id, so repeated runs do not add duplicates. Text fields are trimmed and
            // upper-cased, while OnLineAuctionNumber is trimmed only and Fax, Phone, Business and
            // BadCheck are copied unchanged.
            if (!SelectedCase.Parties.Any(t => t.PartyLookupId == pl.Id)){
                AddParty();
                SelectedParty.PartyLookupId = pl.Id;
                SelectedParty.AgentEscrowBalanceLoaded = false;
                SelectedParty.PartyTypeId = pl.PartyTypeId;
                SelectedParty.Address1 = pl.Address1.NullSafeTrim().ToUpper();
                SelectedParty.Address2 = pl.Address2.NullSafeTrim().ToUpper();
                SelectedParty.Business = pl.Business;
                SelectedParty.CareOf = pl.CareOf.NullSafeTrim().ToUpper();
                SelectedParty.City = pl.City.NullSafeTrim().ToUpper();
                SelectedParty.Email = pl.Email.NullSafeTrim().ToUpper();
                SelectedParty.Fax = pl.Fax;
                SelectedParty.PartyName = pl.PartyName.NullSafeTrim().ToUpper();
                SelectedParty.Phone = pl.Phone;
                SelectedParty.State = pl.State.NullSafeTrim().ToUpper();
                SelectedParty.TaxNumber = pl.TaxNumber.NullSafeTrim().ToUpper();
                SelectedParty.OnLineAuctionNumber = pl.OnLineAuctionNumber.NullSafeTrim();
                SelectedParty.Zip = pl.Zip.NullSafeTrim().ToUpper();
                SelectedParty.BadCheck = pl.BadCheck;
                // Cuts the party's addresses down to one, creating one if there are none, and then
                // overwrites it with the lookup's address so the party row and its address row
                // match.
                while (SelectedParty.PartyAddresses.Count > 1)
                    SelectedParty.PartyAddresses.Remove(SelectedParty.PartyAddresses.ElementAt(1));
                if (SelectedParty.PartyAddresses.Count == 0)
                    SelectedParty.PartyAddresses.Add(PartyAddress.CreateNew(SelectedCase));
                var pa = SelectedParty.PartyAddresses.ElementAt(0);
                pa.Address1 = pl.Address1.NullSafeTrim().ToUpper();
                pa.Address2 = pl.Address2.NullSafeTrim().ToUpper();
                pa.City = pl.City.NullSafeTrim().ToUpper();
                pa.State = pl.State.NullSafeTrim().ToUpper();
                pa.Zip = pl.Zip.NullSafeTrim().ToUpper();
                pa.Country = pl.Country;
                // Refreshes bindings whose values depend on the selected party and on whether it
                // comes from a lookup.
                PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotALookup"));
                PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotFirstApplicantorSheriff"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));
            }   
            
            // The case is saved after the optional party insert and before the disbursement check
            // request is found or created.
            Save();

            var applicantFundsCheckRequestType = CheckRequestTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());

            // Reuses the first uncashiered check request of the disbursement type. Only if there
            // is none is a new one added and given that type.
            if (!SelectedCase.CaseCheckRequests.Any(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == applicantFundsCheckRequestType.Id))
            {
                AddCheckRequest();
                SelectedCaseCheckRequest.CheckRequest.CheckRequestTypeId = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower()).Id;
            }
            else
            {
                SelectedCaseCheckRequest = (SelectedCase.CaseCheckRequests.FirstOrDefault(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == applicantFundsCheckRequestType.Id));
            }

            // The service call is relied on to fill the check request's Amount. The absolute value
            // of that Amount is taken as the funds available, and zero stops with a message.
            ServiceLocator.CaseManagementService.UpdateCheckRequestPaidByFeeLink(SelectedCase, SelectedCaseCheckRequest, false, true);
            var paymentAmount = Math.Abs(SelectedCaseCheckRequest.CheckRequest.Amount.GetValueOrDefault());
            if (paymentAmount == 0.00M)
            {
                _messageBoxService.Show("There are no applicant funds available for payment.", "Funds Not Available");
                return;
            }
            // EscrowBalanceBefore records the full funds before any trimming below.
            SelectedCaseCheckRequest.CheckRequest.EscrowBalanceBefore = paymentAmount;
            // Example with 500.00 due. With 800.00 of funds, balance = 500 - 800 = -300, which is
            // at or below zero, so 500.00 is paid and both check request amounts are cut to
            // 500.00. With 300.00 of funds, balance = 200, so all 300.00 is paid, the check
            // request keeps its amount and 200.00 stays due.
            var balance = Math.Abs(balanceDue) - paymentAmount;
            decimal paymentThisReceipt = 0.00M;
            if (balance <= 0.00M)
            {

                paymentThisReceipt = Math.Abs(balanceDue);
                SelectedCaseCheckRequest.CheckRequest.Amount = paymentThisReceipt;
                SelectedCaseCheckRequest.Amount = paymentThisReceipt;
            }
            else
                if (balance > 0.00M)
            {
                paymentThisReceipt = paymentAmount;
            }
            // Reuses the first payment with a zero or null amount so a blank row is filled rather
            // than a second one added. Otherwise AddReceiptPayment creates a payment and selects
            // it.
            ReceiptPayment foundReceiptPayment = null;
            foreach(var t in SelectedCaseReceipt.Receipt.ReceiptPayments)
            {
                if (t.PaymentAmount.GetValueOrDefault() == 0.00M)
                {
                    foundReceiptPayment = t;
                    break;
                }
            }
            if (foundReceiptPayment == null)
            {
                AddReceiptPayment();
            }
            else
                SelectedReceiptPayment = foundReceiptPayment;
            // The type is looked up in PaymentTypesAll, not the PaymentTypes list checked at the
            // start. The receipt is only marked dirty here; it is not saved.
            SelectedReceiptPayment.PaymentTypeId = PaymentTypesAll.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower()).Id;
            SelectedReceiptPayment.PaymentAmount = paymentThisReceipt;
            SelectedCaseReceipt.Dirty = true;
        }

        public System.Windows.Input.ICommand ShowCloseOutInfoCommand
        {
            get
            {
                return new DelegateCommand(ShowCloseOutInfo);
            }
        }

        private void ShowCloseOutInfo()
        {
            ShowCloseOutInfo(false);
        }

        /// <summary>
        /// Exits with a message if the payment has no CloseOutId or the closeout cannot be loaded.
        /// When showdDeleteMessage is true, the text starts with the reason a delete was refused.
        /// </summary>
        private void ShowCloseOutInfo(bool showdDeleteMessage)
        {
            if (SelectedReceiptPayment == null)
                return;
            if (SelectedReceiptPayment.CloseOutId.GetValueOrDefault() == 0)
            {
                _messageBoxService.Show("No Closeout record has been assigned yet.", "Closeout Not Assigned");
                return;
            }
            var closeout = ServiceLocator.CloseOutService.ById(SelectedReceiptPayment.CloseOutId.GetValueOrDefault());
            if (closeout == null)
            {
                _messageBoxService.Show("Closeout record could not be loaded.", "Closeout Cound Not be Loaded");
                return;
            }
            var m = "";
            if (showdDeleteMessage == true)
                m += $"Cannot Delete Payment, the closeout it is attached to has been reconciled.\n\n";
            // A null closeout date prints as 01/01/0001, because GetValueOrDefault yields
            // default(DateTime).
            m += $"Closeout Date: {closeout.CloseoutDate.GetValueOrDefault().ToString("MM/dd/yyyy")}";
            // When the cashier id is not found in Users, the raw id is shown instead of a name,
            // and a null id shows as 0.
            var user = Users.FirstOrDefault(t => t.Id == closeout.CashierUserId.GetValueOrDefault());
            if (user == null)
                m += $"\n\nCashier Not Found ID={closeout.CashierUserId.GetValueOrDefault()}";
            else
                m += $"\n\nCashier: {user.FullName}";
            m += $"\n\nSequence: {closeout.CloseoutSequence.GetValueOrDefault()}";
            if (closeout.CashierReconciled.GetValueOrDefault())
                m += "\n\nCashier Reconciled";
            else
                m += "\n\nNot Reconciled by Cashier";
            if (closeout.SupervisorReconciled.GetValueOrDefault())
                m += "\n\nChief Cashier Reconciled";
            else
                m += "\n\nNot Reconciled by Chief Cashier";
            _messageBoxService.Show(m, $"Closeout Info ({closeout.Id})");
        }

        /// <summary>
        /// The getter has side effects. When nothing is selected and the current receipt has
        /// payments, it selects the first one, runs the correction and raises the NSF visibility
        /// notifications.
        /// </summary>
        public TaxDeed.Domain.Entities.ReceiptPayment SelectedReceiptPayment
        {
            get { 
                if (_selectedReceiptPayment == null 
                        && SelectedCaseReceipt != null 
                        && SelectedCaseReceipt.Receipt != null
                        && SelectedCaseReceipt.Receipt.ReceiptPayments != null && SelectedCaseReceipt.Receipt.ReceiptPayments.Count > 0)
                {
                    _selectedReceiptPayment = SelectedCaseReceipt.Receipt.ReceiptPayments.ElementAt(0);
                    CheckAndCorrectReceiptPayment();
                    PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                    PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                }
                return _selectedReceiptPayment; 
            }
            set { 
                _selectedReceiptPayment = value;
                if (PropertyChanged != null)
                {
                    try
                    {
                        // The flag stays true only while dependent properties are notified. The
                        // finally block clears it even if a handler throws.
                        _selectingReceiptPayment = true;
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptPayment"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CaseReceiptSelected"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
                        PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
                        PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                        PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                    }
                    finally
                    {
                        _selectingReceiptPayment = false;
                    }
                }
                // The correction runs on every assignment, even when no listener is attached to
                // PropertyChanged.
                CheckAndCorrectReceiptPayment();
            }
        }

        /// <summary>
        /// Only runs for a posted receipt that has GL rows and a selected payment. It can make two
        /// repairs: it rebuilds a zero payment amount from GL rows, and it fills a missing payment
        /// type from the latest GL row carrying a known type. If either repair happens, the payment
        /// is written through ReceiptPaymentService and the returned copy becomes the selection.
        /// </summary>
        private void CheckAndCorrectReceiptPayment()
        {
            if (SelectedCaseReceipt == null
                 || SelectedCaseReceipt.Receipt == null
                 || SelectedCaseReceipt.Receipt.ReceiptGLs == null
                 || SelectedCaseReceipt.Receipt.ReceiptGLs.Count == 0
                 || !SelectedCaseReceipt.Receipt.IsPosted()
                 || SelectedReceiptPayment == null)
                return;

            _updatingPayment = true;
            try
            {
                var modified = false;
                if (SelectedReceiptPayment.PaymentAmount.GetValueOrDefault() == 0.00M)
                {
                    decimal fixpayment = 0.00M;
                    // Adds up this payment's GL rows from the highest Id down, stopping at the
                    // first reverse entry. For example, ids 12 (50.00), 11 (30.00) and 10
                    // (reverse) give 80.00. Only a positive total is applied.
                    foreach (var t in SelectedCaseReceipt.Receipt.ReceiptGLs
                        .Where(t => t.ReceiptPaymentId.GetValueOrDefault() == SelectedReceiptPayment.Id)
                        .OrderByDescending(t => t.Id))
                    {
                        if (t.ReverseEntry.GetValueOrDefault())
                            break;
                        else
                            fixpayment += t.Amount.GetValueOrDefault();
                    }
                    if (fixpayment > 0.00M)
                    {
                        SelectedReceiptPayment.PaymentAmount = fixpayment;
                        modified = true;
                    }
                }

                if (SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() == 0)
                {
                    // LastOrDefault takes the last match in collection order, not the highest Id.
                    // The type is used only if it also exists in Singleton.PaymentTypes.
                    var gl = SelectedCaseReceipt.Receipt.ReceiptGLs.LastOrDefault(t => t.ReceiptPaymentId.GetValueOrDefault() == SelectedReceiptPayment.Id && t.PaymentTypeId.GetValueOrDefault() > 0);
                    if (gl != null && gl.PaymentTypeId.GetValueOrDefault() > 0 && Singleton.PaymentTypes.Any(t => t.Id == gl.PaymentTypeId.GetValueOrDefault()))
                    {
                        SelectedReceiptPayment.PaymentTypeId = gl.PaymentTypeId.GetValueOrDefault();
                        modified = true;
                    }
                }
                if (modified)
                {
                    // Assigning the backing field instead of the property keeps the setter from
                    // running this correction again on the returned copy.
                    _selectedReceiptPayment = ServiceLocator.ReceiptPaymentService.ModifyAndUpdateDBCopy(SelectedReceiptPayment);
                    if (PropertyChanged != null)
                    {
                        try
                        {
                            _selectingReceiptPayment = true;
                            PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptPayment"));
                            PropertyChanged(this, new PropertyChangedEventArgs("CaseReceiptSelected"));
                            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
                            PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
                            PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                            PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                        }
                        finally
                        {
                            _selectingReceiptPayment = false;
                        }
                    }
                }
            }
            finally
            {
                _updatingPayment = false;
            }
        }

        public System.Windows.Input.ICommand CheckReceiptFeeRowEditCompleteCommand
        {
            get
            {
                return new DelegateCommand(CheckReceiptFeeRowEditComplete);
            }
        }
        /// <summary>
        /// Balances are recalculated first, even when nothing is selected. Only when the receipt's
        /// note is empty is it filled with the upper-cased description of the case fee the edited
        /// row points to, and the first matching fee wins.
        /// </summary>
        private void CheckReceiptFeeRowEditComplete()
        {
            UpdateReceiptBalanceAmounts();
            if (SelectedCaseReceipt == null
                || SelectedCaseReceipt.Receipt == null
                || SelectedCaseReceiptFee == null)
                return;
            MarkCaseReceiptDirty();
            if (!SelectedCaseReceipt.Receipt.Note.IsEmpty())
                return;
            foreach (var caseFee in SelectedCase.CaseFees)
                if (caseFee.Id == SelectedCaseReceiptFee.CaseFeeId.GetValueOrDefault() && SelectedCaseReceiptFee.CaseFeeId != null)
                {
                    SelectedCaseReceipt.Receipt.Note = caseFee.Description.NullSafeTrim().ToUpper();
                    return;
                }
        }

        public System.Windows.Input.ICommand PaymentTypeChangedCommand
        {
            get
            {
                return new DelegateCommand(PaymentTypeChanged);
            }
        }
        /// <summary>
        /// PaymentIsOnLineCreditCard is refreshed before any early return. The GL number is then
        /// copied from the payment type only when the payment is editable and has a type found in
        /// FeeCalculation.PaymentTypes.
        /// </summary>
        private void PaymentTypeChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
            
            if (!CanEditReceiptPayment)
                return;
            if (SelectedReceiptPayment == null || SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() <= 0)
                return;
            var pt = TaxDeed.Domain.Entities.FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());
            if (pt == null)
                return;
            SelectedReceiptPayment.GLNumberId = pt.GLNumberId;
        }

        public System.Windows.Input.ICommand UpdateReceiptPartyCommand
        {
            get
            {
                return new DelegateCommand(UpdateReceiptParty);
            }
        }

        /// <summary>
        /// Does nothing while _selectingCaseReceipt is set, so loading a receipt leaves its stored
        /// name and address alone. Otherwise it copies the chosen party's name, first address and
        /// lookup id onto the receipt in upper case.
        /// </summary>
        private void UpdateReceiptParty()
        {
            if (_selectingCaseReceipt)
                return;
            if (SelectedCaseReceipt.PartyId.GetValueOrDefault(0) > 0)
            {
                // LastOrDefault is used, so if several parties share the id, the last one in the
                // list supplies the values.
                var party = SelectedCase.Parties.LastOrDefault(t => t.Id == SelectedCaseReceipt.PartyId.GetValueOrDefault(0));
                if (party != null)
                {
                    SelectedCaseReceipt.Receipt.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.City = party.FirstCity.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.State = party.FirstState.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.Zip = party.FirstZip.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
                }
            }
        }

        public System.Windows.Input.ICommand AddReceiptCommand
        {
            get
            {
                return new DelegateCommand(AddReceipt);
            }
        }
        /// <summary>
        /// The service creates the receipt on the case. It is then selected, given a blank payment
        /// through AddReceiptPayment, and keyboard focus is sent to the receipt control through the
        /// ControlFocus event.
        /// </summary>
        private void AddReceipt()
        {
            var r = ServiceLocator.CaseManagementService.CreateReceipt(SelectedCase);
            SelectedCaseReceipt = r;
            AddReceiptPayment();
            GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Receipt, this));
        }

        public System.Windows.Input.ICommand DeleteReceiptCommand
        {
            get
            {
                // The command is enabled only while IsCaseReceiptSelected allows it.
                return new DelegateCommand(DeleteReceipt, IsCaseReceiptSelected);
            }
        }
        /// <summary>
        /// Multi-case, posted, revised and voided receipts cannot be deleted here. A case receipt
        /// whose Receipt is null is removed without asking. Removal only changes the case's
        /// collection and does not save.
        /// </summary>
        private void DeleteReceipt()
        {
            if (SelectedCaseReceipt == null)
                return;
            if (SelectedCaseReceipt.Receipt != null)
            {
                if(SelectedCaseReceipt.Receipt.IsMultiCase)
                {
                    _messageBoxService.Show("This is part of a multi-case receipt and cannot be edited within a case.", "Cannot Delete");
                    return;
                }
                if (SelectedCaseReceipt.Receipt.IsPosted() || SelectedCaseReceipt.Receipt.IsRevised() || SelectedCaseReceipt.Receipt.IsVoided())
                {
                    _messageBoxService.Show("Receipt cannot be deleted once it has been posted, use void instead.", "Cannot Delete");
                    return;
                }

                if (_messageBoxService.Show($"Are you sure you want to delete: {SelectedCaseReceipt.LedgerNote}?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
                    return;
            }
            SelectedCase.CaseReceipts.Remove(SelectedCaseReceipt);
        }

        public System.Windows.Input.ICommand AddReceiptPaymentCommand
        {
            get
            {
                return new DelegateCommand(AddReceiptPayment);
            }
        }
    }
}
