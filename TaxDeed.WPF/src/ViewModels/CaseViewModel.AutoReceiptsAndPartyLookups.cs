/*
 * Holds the automated receipt revisions and the party lookup commands for the case screen. Surplus
 * revision checks the case's surplus fees, saves unsaved fees and revises the payment receipt. It
 * then re-posts the receipt and refreshes fees before disbursing surplus clerk fees. The
 * advertising rate change and the re-advertising receipt work the same way on a posted receipt:
 * revise it, update an advertising fee, then post again. The rate comes from a Telerik prompt
 * whose Closed handler writes _advertisingRate. Party lookup copies a party picked in a selection
 * window into SelectedParty and its single address. It then refreshes dependent bindings and,
 * where the receipt type allows it, the receipt's party.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;
using ViewModelBase = TaxDeed.WPF.Utility.ViewModelBase;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region AUTO

        /// <summary>
        /// Moves surplus fees onto the payment receipt. It stops with a message at the first failed
        /// check, in this order: no surplus fee, no positive surplus amount, nothing unreceipted,
        /// no payment receipt, or too little payment.
        /// </summary>
        void AutoReviseReceiptForSurplusFunds()
        {
            bool foundFee;

            foundFee = false;
            // Breaks on the first item, so this only tests whether any surplus fee exists at all.
            foreach (CaseFee cf in SelectedCase.CaseFees.Where(t => t.Surplus.GetValueOrDefault()))
            {
                foundFee = true;
                break;
            }
            if (!foundFee)
            {
                _messageBoxService.Show(
                    "There are no Surplus Fees on this case to move." +
                    "\n\n" +
                    "Please add any surplus fees, update their amounts, and then perform this action.",
                    "Missing Surplus Fees");
                return;
            }

            // The loop stops at the first surplus fee with a positive amount; later surplus fees
            // are not looked at here.
            foundFee = false;
            foreach (CaseFee cf in SelectedCase.CaseFees.Where(t => t.Surplus.GetValueOrDefault()))
            {
                if (cf.TotalAmount > 0)
                {
                    foundFee = true;
                    break;
                }
            }
            if (!foundFee)
            {
                _messageBoxService.Show(
                    "The amount of Surplus Fees on this case is zero." +
                    "\n\n" +
                    "Please update their amounts, and then perform this action." ,
                    "Surplus Fee Missing Amount");
                return;
            }

            // Saves once if any fee still has Id 0, before fee ids are compared with receipt fee
            // rows below.
            foreach (CaseFee cf in SelectedCase.CaseFees)
            {
                if (cf.Id == 0)
                {
                    Save();
                    break;
                }
            }

            bool found;

            found = false;
            // found ends true only when every surplus fee is on some non-voided receipt. The first
            // surplus fee not found breaks with found false. For example, fee A on a receipt sets
            // true, then fee B on none resets it to false and stops, so the move goes ahead.
            foreach (CaseFee cf in SelectedCase.CaseFees.Where(t => t.Surplus.GetValueOrDefault()))
            {
                found = false;
                foreach (CaseReceipt cr in SelectedCase.CaseReceipts)
                {
                    if (!cr.Receipt.IsVoided())
                        foreach (CaseReceiptFee crf in cr.CaseReceiptFees)
                        {
                            if (crf.CaseFeeId == cf.Id)
                            {
                                found = true;
                                break;
                            }
                        }
                    if (found)
                        break;
                }
                if (!found)
                    break;
            }

            if (found)
            {
                _messageBoxService.Show("There are no Surplus Fee(s) that are not already on a receipt, nothing to move.", "Surplus Fee(s) Already Exist on Receipt");
                return;
            }

            // The receipt returned here becomes SelectedCaseReceipt below; with none there is
            // nothing to revise.
            var receipt = SelectedCase.GetPaymentReceipt();

            if (receipt == null)
            {
                _messageBoxService.Show("There is no payment receipt on this case, cannot move fees.", "No Payment Receipt");
                return;
            }

            decimal amtSurplus = 0;

            // Sums only surplus fees not yet on a non-voided receipt. For example, surplus fees of
            // 100 (already receipted) and 250 (not) give amtSurplus 250.
            foreach (CaseFee cf in SelectedCase.CaseFees.Where(t => t.Surplus.GetValueOrDefault()))
            {
                found = false;
                foreach (CaseReceipt cr in SelectedCase.CaseReceipts)
                {
                    if (!cr.Receipt.IsVoided())
                        foreach (CaseReceiptFee crf in cr.CaseReceiptFees)
                        {
                            if (crf.CaseFeeId == cf.Id)
                            {
                                found = true;
                                break;
                            }
                        }
                    if (found)
                        break;
                }
                if (!found)
                {
                    amtSurplus += cf.TotalAmount;
                }
            }

            // Checks the whole auction payment first, then what is still undisbursed. A 1000
            // payment with 800 already disbursed leaves 200, so a 250 surplus fails the second
            // check.
            if (SelectedCase.TotalFee("auctionpayment") < amtSurplus)
            {
                _messageBoxService.Show("The surplus amount is greater than the payment amount, cannot move fees", "Surplus Amount too much");
                return;
            }

            if (SelectedCase.AmountLeftToDisburseToCheckRequest("auctionpayment") < amtSurplus)
            {
                _messageBoxService.Show("The surplus amount is greater than the payment amount remaining to be disbursed, cannot move fees", "Surplus Amount too much");
                return;
            }

            // ReviseReceipt and the calls after it work on the receipt through
            // SelectedCaseReceipt, so it must be set first.
            SelectedCaseReceipt = receipt;

            try
            {
                TraceLogging.LogInfo("AutoReviseForSurplusFunds - START", SelectedCase);
                ReviseReceipt(true, false, false);
                // If the revision did not take effect, the method returns here. The finally still
                // clears IsBusy, but the surplus disbursement below is skipped.
                if (!SelectedCaseReceipt.Receipt.IsRevised())
                    return;

                // force certain things
                FeeAmountChanged();
                ReceiptChanged(false);
                PostReceipt(true, _lastDateOverrideUsed, false);
                UpdateCaseFeesPaidDisbursed();
                UpdateCaseFees();
                PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
                TraceLogging.LogInfo("AutoReviseForSurplusFunds - END", SelectedCase);
            }
            finally
            {
                // Clears the busy flag on every exit from the try, including the early return and
                // exceptions.
                IsBusy = false;
            }
            // Runs only when the try block finished without returning or throwing.
            AutoDisburseSuplusClerkFees(false);
        }

        /// <summary>
        /// Resets the field to 0 before prompting. Cancelled, empty or unparsable input therefore
        /// returns 0, which callers treat as no rate.
        /// </summary>
        decimal GetAdvertisingRate()
        {
            _advertisingRate = 0;

            PromptForAdvertisingRate();

            return _advertisingRate;
        }

        public ICommand ChangeAdvertisingRateCommand
        {
            // A new command is built on each get; it is enabled according to CanReviseReceipt.
            get { return new DelegateCommand(ChangeAdvertisingRate, CanReviseReceipt); }
        }

        void ChangeAdvertisingRate()
        {
            // Acts only on a receipt that is posted and neither revised nor voided.
            if (SelectedCaseReceipt == null ||
                SelectedCaseReceipt.Receipt == null ||
                !SelectedCaseReceipt.Receipt.IsPosted() || SelectedCaseReceipt.Receipt.IsRevised() || SelectedCaseReceipt.Receipt.IsVoided())
            {
                return;
            }

            string pc = "";
            // Looks through the receipt's fee lines for a case fee with one of the three
            // advertising program controls. pc keeps the fee's own ProgramControl text, not the
            // compared form, for UpdateFee. The search stops after the first receipt line that
            // yields a match.
            foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
            {
                foreach (var sf in SelectedCase.CaseFees)
                {
                    if (sf.Id == crf.CaseFeeId.GetValueOrDefault())
                    {
                        string feePC = sf.ProgramControl.CompareValue();
                        if (feePC == "dr513.10" || feePC == "dr513.10.1" || feePC == "dr513.10.2")
                        {
                            pc = sf.ProgramControl;
                        }
                    }
                }

                if (!pc.IsEmpty())
                    break;
            }

            if (pc.IsEmpty())
            {
                return;
            }

            decimal newRate = GetAdvertisingRate();

            // A rate of 0 means the prompt was cancelled or gave no number, so the receipt is left
            // untouched.
            if (newRate > 0)
            {
                ReviseReceipt(true, false, false);
                if (!SelectedCaseReceipt.Receipt.IsRevised())
                    return;
                SelectedCase.UpdateFee(pc, newRate);
                UpdateCaseFees();
                AddOverPaymentFee(true);
                // Raises the total change on the case fee behind each receipt fee line, so their
                // totals reflect the new rate before posting.
                foreach (var crf in SelectedCaseReceipt.CaseReceiptFees)
                {
                    var caseFee = SelectedCase.CaseFees.FirstOrDefault(t => t.Id == crf.CaseFeeId.GetValueOrDefault());
                    caseFee.OnTotalFeesChange();
                }
                PostReceipt();

            }
        }

        void PromptForAdvertisingRate()
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Content = "Enter Advertising Rate";

            parameters.Closed += OnPromptAdvertisingRate;
            // The prompt is owned by the main window and uses the dark Expression theme.
            parameters.Owner = System.Windows.Application.Current.MainWindow;
            parameters.Theme = new Expression_DarkTheme();

            RadWindow.Prompt(parameters);
        }

        /// <summary>
        /// Stores the parsed prompt text in _advertisingRate, which GetAdvertisingRate reads right
        /// after RadWindow.Prompt returns. A null or empty result leaves the field at 0; text that
        /// fails to parse also gives 0. For example, "12.50" gives 12.50 and "abc" gives 0.
        /// </summary>
        void OnPromptAdvertisingRate(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                string result = e.PromptResult;
                decimal newAmount = 0;
                decimal.TryParse(result, out newAmount);
                _advertisingRate = newAmount;
            }
        }

        /// <summary>
        /// Pays re-advertising costs out of the deposit by revising the first deposit receipt
        /// without re-advertising fees. adRate is used only when the prompt setting is on; 0 there
        /// means ask the user.
        /// </summary>
        void AutoAddReAdReceipt(decimal adRate = 0)
        {
            decimal ReAdAmountToPayFromDeposit = SelectedCase.ReAdvertisingCostsLeftToDisburse;

            CaseReceipt DepositReceipt = SelectedCase.GetFirstDepositReceiptWithoutReadvertisingFees();
            if (DepositReceipt == null)
                return;

            // Needs deposits strictly above the re-advertising amount still to disburse. Deposits
            // of 500 against 300 proceed; 300 against 300 do nothing.
            if (SelectedCase.Deposits > 0
                && ReAdAmountToPayFromDeposit > 0
                && SelectedCase.Deposits > ReAdAmountToPayFromDeposit)
            {
                // With the setting off, no rate is asked for and the advertising fee is not
                // updated below.
                if (Setting.GetPromptForAdRateWhenPayingFromDeposit())
                {
                    if (adRate == 0)
                    {
                        adRate = GetAdvertisingRate();
                        if (adRate == 0)
                            return;
                    }
                }

                // Saves before the revision so the receipt is revised from stored case data.
                Save();

                try
                {
                    TraceLogging.LogInfo("Auto Add ReAdvertising Receipt - Start", SelectedCase);
                    IsBusy = true;
                    DoEvents();

                    // ReviseReceipt works on SelectedCaseReceipt, so the deposit receipt is
                    // selected first.
                    SelectedCaseReceipt = DepositReceipt;
                    ReviseReceipt(true, false, false);
                    if (!SelectedCaseReceipt.Receipt.IsRevised())
                        return;

                    if (Setting.GetPromptForAdRateWhenPayingFromDeposit())
                    {
                        SelectedCase.UpdateFee("dr513.10.2", adRate);
                    }
                    // The fee added here is reached through SelectedCaseFee and given the bid
                    // credit fee's id before EditCaseFee and the totals update.
                    AddCaseFee(false);
                    Fee feeBidCredit = FeeCalculation.Fees.FirstOrDefault(t => t.ProgramControl.CompareValue() == "bidcredit");
                    SelectedCaseFee.FeeId = feeBidCredit.Id;
                    EditCaseFee();
                    UpdateCaseFeesTotal();
                    Save();

                    ReceiptChanged(false);

                    // when paying with the deposit balance remove the Deposit Fee
                    // since that was already paid on the deposit receipt
                    CaseReceiptFee crfDep = null;
                    long caseFeeDepID = 0;
                    // Finds the deposit receipt's fee line for the auctiondeposit fee. The line is
                    // always taken for removal. The case fee's id is kept for deletion only when
                    // that fee has not been paid or disbursed.
                    foreach (CaseReceiptFee crf in DepositReceipt.CaseReceiptFees)
                    {
                        foreach (CaseFee cf in SelectedCase.CaseFees)
                        {
                            if (cf.Id == crf.CaseFeeId.GetValueOrDefault()
                                && cf.ProgramControl.CompareValue() == "auctiondeposit")
                            {
                                crfDep = crf;
                                if (!cf.HasNotBeenPaidOrDisbursed)
                                {
                                    break;
                                }
                                caseFeeDepID = cf.Id;
                                break;
                            }
                        }

                        if (crfDep != null)
                            break;
                    }
                    if (crfDep != null)
                    {
                        DepositReceipt.CaseReceiptFees.Remove(crfDep);
                        if (caseFeeDepID > 0)
                        {
                            // Any other receipt fee or check request fee that still points at the
                            // deposit fee zeroes the id. The fee itself is removed only when
                            // nothing references it.
                            foreach (CaseReceipt cr in SelectedCase.CaseReceipts)
                            {
                                foreach (CaseReceiptFee crf in cr.CaseReceiptFees)
                                {
                                    if (crf.CaseFeeId.GetValueOrDefault() == caseFeeDepID)
                                        caseFeeDepID = 0;
                                }
                            }
                            foreach (CaseCheckRequest ccr in SelectedCase.CaseCheckRequests)
                            {
                                foreach (CaseCheckRequestFee ccrf in ccr.CaseCheckRequestFees)
                                {
                                    if (ccrf.CaseFeeId.GetValueOrDefault() == caseFeeDepID)
                                        caseFeeDepID = 0;
                                }
                            }
                            if (caseFeeDepID > 0)
                                SelectedCase.CaseFees.Remove(SelectedCase.CaseFees.FirstOrDefault(t => t.Id == caseFeeDepID));
                        }
                        // Refreshes fee lists and receipt balances after the deposit line is
                        // removed and before posting.
                        UpdateCaseFees();
                        PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
                        UpdateReceiptBalanceAmounts();
                    }

                    PostReceipt(true, _lastDateOverrideUsed, true);

                    UpdateCaseFeesPaidDisbursed();
                    UpdateCaseFees();
                    PropertyChanged(this, new PropertyChangedEventArgs("FeeList"));
                    TraceLogging.LogInfo("Auto Add ReAdvertising Receipt - End", SelectedCase);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        #endregion

        #region Party Lookups

        /// <summary>
        /// Always returns true, so LookupPartyCommand is always enabled and PartyTypeHasLookups is
        /// always true.
        /// </summary>
        public bool DoesPartyTypeHaveLookups()
        {
            return true;
        }

        public ICommand UpdatePartyTypeLookupsCommand
        {
            get { return new DelegateCommand(UpdatePartyTypeLookups); }
        }

        void UpdatePartyTypeLookups()
        {
            // Raised before the _selectingParty check, so this binding refreshes even while a
            // party is being selected.
            PropertyChanged(this, new PropertyChangedEventArgs("PartyTypeHasLookups"));

            // While a party is being selected, the party type's mail defaults are not copied onto
            // the address.
            if (_selectingParty)
                return;

            PartyType PType = null;
            if (SelectedParty != null)
            {
                // Loads the party type by id, with 0 when none is set. Its default regular and
                // certified mail flags go onto the selected address, and null flags become false.
                PType = ServiceLocator.PartyTypeService.ById(SelectedParty.PartyTypeId.GetValueOrDefault());

                if (SelectedPartyAddress != null)
                {
                    SelectedPartyAddress.RegularMail = PType.DefaultRegularMail.GetValueOrDefault();
                    SelectedPartyAddress.CertifiedMail = PType.DefaultCertifiedMail.GetValueOrDefault();
                }
            }

            PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotALookup"));
            PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotFirstApplicantorSheriff"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));
        }

        public bool PartyTypeHasLookups
        {
            get { return DoesPartyTypeHaveLookups(); }
            // The setter discards any value; the getter reads DoesPartyTypeHaveLookups.
            set
            {
                // do nothing
            }
        }

        public ICommand LookupPartyCommand
        {
            get { return new DelegateCommand(LookupParty, DoesPartyTypeHaveLookups); }
        }

        void LookupParty()
        {
            if (SelectedParty == null)
            {
                _messageBoxService.Show("Please select a Party before attempting a lookup", "Party Not Selected");
                return;
            }

            // Missing lookup and party type ids are sent to the selection window as 0.
            SelectPartyParams request = new SelectPartyParams();
            request.PartyLookupID = SelectedParty.PartyLookupId.GetValueOrDefault(0);
            request.PartyTypeId = SelectedParty.PartyTypeId.GetValueOrDefault(0);

            // The window's returned request replaces the one sent, and its flags decide the path
            // below.
            request = NavigationController.ShowSelectPartyWindow(request);

            // Clearing returns at once, so fee updates, escrow refresh and the admin screen are
            // skipped.
            if (request.ClearParty)
            {
                ClearParty();
                return;
            }
            else if (request.PartySet)
            {
                // Most text fields are trimmed and uppercased. Fax, Phone, Business and BadCheck
                // are copied as they are, and OnLineAuctionNumber is trimmed but keeps its case.
                // AgentEscrowBalanceLoaded is reset so the balance is loaded again by
                // RefreshAgentEscrowBalances.
                SelectedParty.PartyLookupId = request.SelectedParty.Id;
                SelectedParty.AgentEscrowBalanceLoaded = false;
                SelectedParty.Address1 = request.SelectedParty.Address1.NullSafeTrim().ToUpper();
                SelectedParty.Address2 = request.SelectedParty.Address2.NullSafeTrim().ToUpper();
                SelectedParty.Business = request.SelectedParty.Business;
                SelectedParty.CareOf = request.SelectedParty.CareOf.NullSafeTrim().ToUpper();
                SelectedParty.City = request.SelectedParty.City.NullSafeTrim().ToUpper();
                SelectedParty.Email = request.SelectedParty.Email.NullSafeTrim().ToUpper();
                SelectedParty.Fax = request.SelectedParty.Fax;
                SelectedParty.PartyName = request.SelectedParty.PartyName.NullSafeTrim().ToUpper();
                SelectedParty.Phone = request.SelectedParty.Phone;
                SelectedParty.State = request.SelectedParty.State.NullSafeTrim().ToUpper();
                SelectedParty.TaxNumber = request.SelectedParty.TaxNumber.NullSafeTrim().ToUpper();
                SelectedParty.OnLineAuctionNumber = request.SelectedParty.OnLineAuctionNumber.NullSafeTrim();
                SelectedParty.Zip = request.SelectedParty.Zip.NullSafeTrim().ToUpper();
                SelectedParty.BadCheck = request.SelectedParty.BadCheck;
                // Keeps only the first address; three addresses lose index 1 twice and leave one.
                // An empty list gets a new address, so index 0 always exists below.
                while (SelectedParty.PartyAddresses.Count > 1)
                {
                    SelectedParty.PartyAddresses.Remove(SelectedParty.PartyAddresses.ElementAt(1));
                }
                if (SelectedParty.PartyAddresses.Count == 0)
                {
                    SelectedParty.PartyAddresses.Add(PartyAddress.CreateNew(SelectedCase));
                }
                PartyAddress pa = SelectedParty.PartyAddresses.ElementAt(0);
                pa.Address1 = request.SelectedParty.Address1.NullSafeTrim().ToUpper();
                pa.Address2 = request.SelectedParty.Address2.NullSafeTrim().ToUpper();
                pa.City = request.SelectedParty.City.NullSafeTrim().ToUpper();
                pa.State = request.SelectedParty.State.NullSafeTrim().ToUpper();
                pa.Zip = request.SelectedParty.Zip.NullSafeTrim().ToUpper();
                pa.Country = request.SelectedParty.Country;

                PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotALookup"));
                PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotFirstApplicantorSheriff"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));

                // update the receipt if the receipt allows it and there is only one receipt
                if (SelectedCase.CaseReceipts.Count == 1)
                {
                    ReceiptType RType = null;
                    foreach (CaseReceipt x in SelectedCase.CaseReceipts)
                    {
                        // Only a receipt for this party whose receipt type has AddAndPostOnNewCase
                        // set becomes the selected receipt and has its party updated.
                        if (x.PartyId == SelectedParty.Id)
                        {
                            RType = ReceiptTypes.FirstOrDefault(t => t.Id == x.Receipt.ReceiptTypeId.GetValueOrDefault());
                            if (RType != null)
                                if (RType.AddAndPostOnNewCase.GetValueOrDefault())
                                {
                                    SelectedCaseReceipt = x;
                                    UpdateReceiptParty();
                                }
                        }
                    }
                }
            }
            // Runs both after a party is set and when the window closed without setting or
            // clearing one.
            UpdateCaseFees();
            RefreshAgentEscrowBalances();
            // The lookup admin screen opens only after the party and fees have been updated.
            if (request.GotoAdmin)
            {
                ShowPartyLookupAdmin();
            }
        }        
        #endregion

    }
}
