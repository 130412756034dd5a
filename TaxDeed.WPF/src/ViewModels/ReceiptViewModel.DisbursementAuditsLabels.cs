/*
 * Pays the unpaid balance of a receipt out of applicant funds held on a case, then posts the
 * matching disbursement check request. PayApplicantPayAuctionFromFunds resolves the configured
 * payment type, check request type and party lookup. It ensures the case has a party for that
 * lookup and fills an open "DisbursmentUsedForPurchase" check request from it, then writes a
 * receipt payment for the smaller of the amount owed and the funds on hand.
 * CheckToProcessAutoApplicantDisbursement finds that open request again for a cashiered buyer
 * auction receipt and hands it to PostCheckRequest, which validates it before processing. The rest
 * of the file exposes audit and override commands and label strings built from the case label
 * setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public partial class ReceiptViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Each configuration lookup below stops with a message box and no changes when it fails. A
        /// lookup counts as missing when it is absent or has Id 0.
        /// </summary>
        private void PayApplicantPayAuctionFromFunds()
        {
            // Payment types are matched on ProgramControl, trimmed and lower-cased, against the
            // configured payment type setting, so case and padding differences do not matter.
            var paymentType = PaymentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());
            if (paymentType == null || paymentType.Id == 0)
            {
                _messageBoxService.Show("Payment Type for Disbursement not found.", "Configuration Not Setup");
                return;
            }
            var disbursementCheckRequestType = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());
            if (disbursementCheckRequestType == null || disbursementCheckRequestType.Id == 0)
            {
                _messageBoxService.Show("Check Request Type for Disbursement not found.", "Configuration Not Setup");
                return;
            }
            var partyLookUp = Singleton.PartyLookups.FirstOrDefault(t => t.Id == Singleton.Setting.ApplicantPayAuctionFromFundsPartyLookupId);
            if (partyLookUp == null || partyLookUp.Id == 0)
            {
                _messageBoxService.Show("Party Lookup for Disbursement not found.", "Configuration Not Setup");
                return;
            }
            // A negative receipt balance is the amount still owed, and zero or positive means
            // nothing is owed. For example, -500 means 500 is still due, and that 500 becomes the
            // target of the disbursement below.
            var availableReceiptBalance = ReceiptBalanceDecimal;
            if (availableReceiptBalance >= 0)
            {
                _messageBoxService.Show("The required payment amount is already met.", "Payment Not Needed");
                return;
            }
            Party party = null;
            // The case gets at most one party per lookup here: an existing party linked to the
            // lookup is reused, and a new one is created only when none exists.
            if (!SelectedCase.Parties.Any(t => t.PartyLookupId == partyLookUp.Id))
            {
                party = Party.CreateNew();
                SelectedCase.Parties.Add(party);
                party.PartyLookupId = partyLookUp.Id;
                party.PartyTypeId = partyLookUp.PartyTypeId;
                // Text fields copied from the lookup are trimmed and upper-cased. Fax, Phone,
                // Business and BadCheck are copied unchanged, and OnLineAuctionNumber is trimmed
                // but keeps its case.
                party.Address1 = partyLookUp.Address1.NullSafeTrim().ToUpper();
                party.Address2 = partyLookUp.Address2.NullSafeTrim().ToUpper();
                party.Business = partyLookUp.Business;
                party.CareOf = partyLookUp.CareOf.NullSafeTrim().ToUpper();
                party.City = partyLookUp.City.NullSafeTrim().ToUpper();
                party.Email = partyLookUp.Email.NullSafeTrim().ToUpper();
                party.Fax = partyLookUp.Fax;
                party.PartyName = partyLookUp.PartyName.NullSafeTrim().ToUpper();
                party.Phone = partyLookUp.Phone;
                party.State = partyLookUp.State.NullSafeTrim().ToUpper();
                party.TaxNumber = partyLookUp.TaxNumber.NullSafeTrim().ToUpper();
                party.OnLineAuctionNumber = partyLookUp.OnLineAuctionNumber.NullSafeTrim();
                party.Zip = partyLookUp.Zip.NullSafeTrim().ToUpper();
                party.BadCheck = partyLookUp.BadCheck;
                //Address
                while (party.PartyAddresses.Count > 1)
                    party.PartyAddresses.Remove(party.PartyAddresses.ElementAt(1));
                // The loop above removes every address after the first. This line guarantees one
                // exists, so ElementAt(0) below always has a primary address to overwrite with the
                // lookup's address.
                if (party.PartyAddresses.Count == 0)
                    party.PartyAddresses.Add(PartyAddress.CreateNew(SelectedCase));
                var primaryAddress = party.PartyAddresses.ElementAt(0);
                primaryAddress.Address1 = partyLookUp.Address1.NullSafeTrim().ToUpper();
                primaryAddress.Address2 = partyLookUp.Address2.NullSafeTrim().ToUpper();
                primaryAddress.City = partyLookUp.City.NullSafeTrim().ToUpper();
                primaryAddress.State = partyLookUp.State.NullSafeTrim().ToUpper();
                primaryAddress.Zip = partyLookUp.Zip.NullSafeTrim().ToUpper();
                primaryAddress.Country = partyLookUp.Country;
                // Tells bindings that these two computed properties may have changed now that the
                // case has a new lookup-linked party.
                PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotALookup"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));
            }
            else
            {
                party = SelectedCase.Parties.FirstOrDefault(t => t.PartyLookupId == partyLookUp.Id);
            }
            // The case is saved before the party's Id is read below to stamp the check request.
            ServiceLocator.CaseManagementService.Save(SelectedCase);


            //Find Disbursement Used For Purchase Check Request.
            var crt = CheckRequestTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());
            CaseCheckRequest SelectedCaseCheckRequest = null;
            // Only a check request of the disbursement type that has no CashierDate yet (not yet
            // cashiered) is reused. Otherwise a new one is created through the service and given
            // that type.
            if (!SelectedCase.CaseCheckRequests.Any(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == crt.Id))
            {
                SelectedCaseCheckRequest = ServiceLocator.CaseManagementService.CreateCheckRequest(SelectedCase);
                SelectedCaseCheckRequest.CheckRequest.CheckRequestTypeId = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower()).Id;
            }
            else
            {
                SelectedCaseCheckRequest = SelectedCase.CaseCheckRequests.FirstOrDefault(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId == crt.Id);
            }
            SelectedCaseCheckRequest.PartyId = party.Id;
            SelectedCaseCheckRequest.CheckRequest.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
            SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = party.CareOf.NullSafeTrim().ToUpper();
            // With PeopleSoft field lengths enforced, both address lines are joined into Address1
            // with a space and Address2 is blanked. For example, "12 MAIN ST" and "APT 4" become
            // "12 MAIN ST APT 4". The outer trim removes the space when the second line is empty.
            if (this.EnforcePeopleSoftFieldLengths)
            {
                SelectedCaseCheckRequest.CheckRequest.Address1 = (party.FirstAddress1.NullSafeTrim().ToUpper() + (" " + party.FirstAddress2.NullSafeTrim().ToUpper())).NullSafeTrim();
                SelectedCaseCheckRequest.CheckRequest.Address2 = "";
            }
            else
            {
                SelectedCaseCheckRequest.CheckRequest.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                SelectedCaseCheckRequest.CheckRequest.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
            }
            SelectedCaseCheckRequest.CheckRequest.City = party.FirstCity.NullSafeTrim().ToUpper();
            SelectedCaseCheckRequest.CheckRequest.State = party.FirstState.NullSafeTrim().ToUpper();
            SelectedCaseCheckRequest.CheckRequest.Zip = party.FirstZip.NullSafeTrim().ToUpper();
            SelectedCaseCheckRequest.CheckRequest.PartyId = party.Id;
            SelectedCaseCheckRequest.CheckRequest.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
            // The service call runs before the amount is copied, so CheckRequest.Amount takes
            // whatever the case check request amount is after the paid-by-fee link has been
            // updated.
            ServiceLocator.CaseManagementService.UpdateCheckRequestPaidByFeeLink(SelectedCase, SelectedCaseCheckRequest, false, true);
            SelectedCaseCheckRequest.CheckRequest.Amount = SelectedCaseCheckRequest.Amount;
            ServiceLocator.CaseManagementService.Save(SelectedCase);

            //Determine Amount to Pay.
            var availableFundsToDisburse = Math.Abs(SelectedCaseCheckRequest.CheckRequest.Amount.GetValueOrDefault());
            // The check request amount, taken as an absolute value, is the pool of applicant funds
            // that can be disbursed. If it is zero, nothing is paid and the receipt payment is
            // left untouched.
            if (availableFundsToDisburse == 0)
            {
                _messageBoxService.Show($"There are no applicant funds available for payment on {Singleton.Setting.CaseNumberLabel}{SelectedCase.CaseNumber}.", "Funds Not Available");
                return;
            }
            // This records the funds available before the disbursement.
            // CheckToProcessAutoApplicantDisbursement later refuses to post a request whose amount
            // exceeds this figure.
            SelectedCaseCheckRequest.CheckRequest.EscrowBalanceBefore = availableFundsToDisburse;
            // A result of zero or less means the funds cover the whole balance owed. For example,
            // with 500 owed and 800 available, -300 caps the payment at 500. With 1,000 owed and
            // 800 available, 200 remains and the payment is the full 800.
            var amountLeftOnReceiptAfterCheckRequestApplication = Math.Abs(availableReceiptBalance) - availableFundsToDisburse;
            decimal localAmount = 0;
            // Only when the funds cover the debt is the check request amount cut down to the
            // amount owed. Otherwise it keeps the full available amount.
            if (amountLeftOnReceiptAfterCheckRequestApplication <= 0)
            {
                localAmount = Math.Abs(availableReceiptBalance);
                SelectedCaseCheckRequest.CheckRequest.Amount = localAmount;
                SelectedCaseCheckRequest.Amount = localAmount;
            }
            else if (amountLeftOnReceiptAfterCheckRequestApplication > 0)
            {
                localAmount = availableFundsToDisburse;
            }
            //Find ReceiptPayment
            ReceiptPayment receiptPaymentToUse = null;
            // Reuses the first receipt payment whose amount is zero or unset, so an empty payment
            // row is not duplicated.
            foreach (var item in SelectedCaseReceipt.Receipt.ReceiptPayments)
            {
                if (item.PaymentAmount.GetValueOrDefault() == 0)
                {
                    receiptPaymentToUse = item;
                    break;
                }
            }
            // Both branches are followed by writes to SelectedReceiptPayment, which becomes the
            // payment that receives the type and amount below.
            if (receiptPaymentToUse == null)
                AddReceiptPayment();
            else
                SelectedReceiptPayment = receiptPaymentToUse;
            // Sets the same configured payment type that CheckToProcessAutoApplicantDisbursement
            // later looks for on the receipt's payments.
            SelectedReceiptPayment.PaymentTypeId = PaymentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Singleton.Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower()).Id;
            SelectedReceiptPayment.PaymentAmount = localAmount;
        }


        /// <summary>
        /// Points SelectedCaseReceipt at each case receipt in turn so that the single-receipt check
        /// runs against it. SelectedCaseReceipt is left on the last receipt when the loop ends.
        /// </summary>
        private void CheckToProcessAutoApplicantDisbursementForAllCases()
        {
            foreach (var item in Entity.CaseReceipts)
            {
                SelectedCaseReceipt = item;
                CheckToProcessAutoApplicantDisbursement();
            }
        }
        /// <summary>
        /// Runs only when the feature setting is on and the selected receipt is a cashiered buyer
        /// auction payment that already carries the configured applicant-funds payment type. Every
        /// other case returns silently.
        /// </summary>
        private void CheckToProcessAutoApplicantDisbursement()
        {
            if (!Singleton.Setting.ApplicantPayAuctionFromFundsEnabled)
                return;
            // Only receipts already cashiered and with a receipt type set are handled.
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null || (!SelectedCaseReceipt.Receipt.CashierDate.HasValue || (SelectedCaseReceipt?.Receipt?.ReceiptTypeId ?? 0) <= 0))
                return;
            var receiptType = ReceiptTypes.FirstOrDefault(t => t.Id == SelectedCaseReceipt?.Receipt?.ReceiptTypeId);
            // A missing receipt type or ProgramControl yields null here, which fails the
            // comparison and ends processing.
            if (receiptType?.ProgramControl?.NullSafeTrimToLower() != "BuyerAuctionPayment".NullSafeTrimToLower())
                return;
            var paymentType = PaymentTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == Setting.ApplicantPayAuctionFromFundsPaymentType.NullSafeTrimToLower());
            if (paymentType == null || paymentType.Id == 0)
                return;
            //Determine whether there is already a payment made of this type.
            if (!SelectedCaseReceipt.Receipt.ReceiptPayments.Any(t => t.PaymentTypeId == paymentType.Id))
                return;
            //Find Disbursement Used For Purchase Check Request.
            var crt = CheckRequestTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == "DisbursmentUsedForPurchase".NullSafeTrimToLower());
            // Both "not found" paths below show the same message and post nothing, whether the
            // check request type is missing from configuration or the case has no open request of
            // that type.
            CaseCheckRequest SelectedCaseCheckRequest = null;
            if (crt != null && crt.Id > 0)
            {
                if (SelectedCase.CaseCheckRequests.Any(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == crt.Id))
                {
                    SelectedCaseCheckRequest = SelectedCase.CaseCheckRequests.FirstOrDefault(t => t.CheckRequest.CashierDate == null && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == crt.Id);


                    // Rejects a request whose amount is larger than the escrow balance recorded
                    // when it was filled. If either value is null the lifted comparison is false
                    // and posting goes ahead.
                    if (SelectedCaseCheckRequest.CheckRequest.Amount > SelectedCaseCheckRequest.CheckRequest.EscrowBalanceBefore)
                    {
                        _messageBoxService.Show($"Disbursment Used For Purchase Amount exceeds {SelectedCaseCheckRequest.CheckRequest.EscrowBalanceBefore.GetValueOrDefault().ToString("c")}.", "Check Request Amount Invalid", GenericMessageBoxButton.Ok);
                        return;
                    }

                }
                else
                {
                    _messageBoxService.Show("Cannot find Disbursement Used for Purchase Check Request, please create and post this check request manually.", "Missing Check Request", GenericMessageBoxButton.Ok);
                    return;
                }
            }
            else
            {
                _messageBoxService.Show("Cannot find Disbursement Used for Purchase Check Request, please create and post this check request manually.", "Missing Check Request", GenericMessageBoxButton.Ok);
                return;
            }
            // This is reached only with a non-null open check request of the disbursement type.
            PostCheckRequest(SelectedCaseCheckRequest);
        }
        /// <summary>
        /// Validates the check request in a fixed order and stops at the first failure with a
        /// message. Only when every rule passes does it clear the escrow balance and send the
        /// package to ProcessCheckRequest.
        /// </summary>
        private void PostCheckRequest(CaseCheckRequest SelectedCaseCheckRequest)
        {
            // Without a location preference nothing is posted, and the user is sent to the
            // Preferences workspace.
            if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty())
            {
                _messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
                NavigationController.NavigateToWorkspace(Workspace.Preferences);
                return;
            }
            if (!HasPermision(RightConstants.PostCheckRequest, "Post Check Request")) { return; }
            // The package is built before validation. Case saves are skipped, the GL operation is
            // Generic, and the post date override comes from the shared field.
            var pkg = new CheckRequestPostParms();
            pkg.Location = ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
            pkg.CheckRequest = SelectedCaseCheckRequest.CheckRequest;
            pkg.Cases.Add(SelectedCase);
            pkg.LoggedInUser = ConnectionSingleton.Instance.ActiveConnection.UserID;
            pkg.GLOperation = CheckRequestGLOperation.Generic;
            pkg.SkipCaseSaves = true;
            // cr is the same check request object the package carries, so the later change to cr
            // is what gets processed.
            var cr = pkg.CheckRequest;
            pkg.PostDateOverride = _postDateOverride;

            if (SelectedCaseCheckRequest.PartyId == null || SelectedCaseCheckRequest.PartyId == 0)
            {
                _messageBoxService.Show("Cannot Post: Party is missing on Check Request.", "Cannot Post");
                return;
            }
            if (pkg.CheckRequest.ReceiptName.IsEmpty())
            {
                _messageBoxService.Show("Cannot Post: Name is missing on Check Request.", "Cannot Post");
                return;
            }
            if (pkg.CheckRequest.Address1.IsEmpty())
            {
                _messageBoxService.Show("Cannot Post: Address is missing on Check Request.", "Cannot Post");
                return;
            }
            // City, State and Zip may be blank only for a foreign party. Name, Address1 and Party
            // are required in every case.
            if (pkg.CheckRequest.City.IsEmpty() && !SelectedCaseCheckRequest.IsForeignParty)
            {
                _messageBoxService.Show("Cannot Post: City is missing on Check Request.", "Cannot Post");
                return;
            }
            if (pkg.CheckRequest.State.IsEmpty() && !SelectedCaseCheckRequest.IsForeignParty)
            {
                _messageBoxService.Show("Cannot Post: State is missing on Check Request.", "Cannot Post");
                return;
            }
            if (pkg.CheckRequest.Zip.IsEmpty() && !SelectedCaseCheckRequest.IsForeignParty)
            {
                _messageBoxService.Show("Cannot Post: Zip is missing on Check Request.", "Cannot Post");
                return;
            }
            // A null amount counts as zero, so a request with no amount is rejected along with
            // zero or negative amounts.
            if ((SelectedCaseCheckRequest.Amount ?? 0) <= 0)
            {
                _messageBoxService.Show("Cannot Post: Check Amount must be greater than zero.", "Cannot Post");
                return;
            }
            if (pkg.CheckRequest.RequestDate == null || pkg.CheckRequest.RequestDate == DateTime.MinValue)
            {
                _messageBoxService.Show("Cannot Post: Request Date not filled out.", "Cannot Post");
                return;
            }

            // At least one paid-by fee link is required, and each link must have a non-zero
            // CaseFeeId.
            if (SelectedCaseCheckRequest.CaseCheckRequestFees.Count == 0)
            {
                _messageBoxService.Show("Cannot Post: A Paid By Fee be assigned to the check request.", "Cannot Post");
                return;
            }
            foreach (var item in SelectedCaseCheckRequest.CaseCheckRequestFees)
            {
                if ((item.CaseFeeId ?? 0) == 0)
                {
                    _messageBoxService.Show("Cannot Post: Paid By Fee Not Selected.", "Cannot Post");
                    return;
                }
            }

            // Totals what each linked fee still has left to disburse. For example, fees with 300
            // and 200 remaining give 500, so a 600 request falls short by 100.
            decimal amountRemainingToBeDisbursedForAllFees = 0;
            foreach (var x in SelectedCaseCheckRequest.CaseCheckRequestFees)
            {
                if ((x.CaseFeeId ?? 0) > 0)
                {
                    amountRemainingToBeDisbursedForAllFees += SelectedCase.AmountLeftToDisburseToCheckRequest((x.CaseFeeId ?? 0));
                }
            }
            if (amountRemainingToBeDisbursedForAllFees < (SelectedCaseCheckRequest.Amount ?? 0))
            {
                // When the low-funds warning setting is off, a shortfall blocks posting. When it
                // is on, the user may choose to continue anyway.
                if (!Setting.GetCheckRequestWarningForLowFunds())
                {
                    _messageBoxService.Show(@"Check Request Amount cannot Not be greater than amount remaining to be disbursed of the fees it's paid by: " + amountRemainingToBeDisbursedForAllFees.ToString("c"), "Cannot Post");
                    return;
                }
                if (_messageBoxService.Show(@"Check Request Amount should Not be greater than amount remaining to be disbursed of the fees it's paid by: " + amountRemainingToBeDisbursedForAllFees.ToString("c") + "\n\nDo you wish to continue?", "Warning", GenericMessageBoxButton.YesNo) == GenericMessageBoxResult.No)
                    return;
            }

            // Cleared on the object being posted once all checks above have passed.
            cr.EscrowBalanceBefore = 0;
            // The escrow balance cleared above travels with the package into processing.
            ServiceLocator.CaseManagementService.ProcessCheckRequest(pkg);
        }

        #region Commands
        /// <summary>
        /// Each read of the property returns a new DelegateCommand that wraps the method below.
        /// </summary>
        public ICommand ShowReceiptAuditsCommand
        {
            get
            {
                return new DelegateCommand(ShowReceiptAudits);
            }
        }
        /// <summary>
        /// IsBusy is cleared in finally, so it is reset even if building the audit query or opening
        /// the window throws.
        /// </summary>
        private void ShowReceiptAudits()
        {
            try
            {
                IsBusy = true;
                // Audits are shown only for a case receipt that already has a database Id. Unsaved
                // receipts are ignored.
                if (SelectedCaseReceipt != null && SelectedCaseReceipt.Id > 0)
                {
                    // Maps each audited entity name to the Ids of its rows: the receipt, its
                    // payments and GL rows, the case receipt and its fee rows. Any of the lists
                    // may be empty.
                    var eav = new Dictionary<String, List<long>>
                    {
                        {"Receipt",           new List<long>() { SelectedCaseReceipt.ReceiptId.GetValueOrDefault() } },
                        {"ReceiptPayment",    SelectedCaseReceipt.Receipt.ReceiptPayments.Select(x=>x.Id).ToList() },
                        {"ReceiptGL",         SelectedCaseReceipt.Receipt.ReceiptGLs.Select(x=>x.Id).ToList() },
                        {"CaseReceipt",       new List<long>() { SelectedCaseReceipt.Id } },
                        {"CaseReceiptFee",    SelectedCaseReceipt.CaseReceiptFees.Select(x=>x.Id).ToList() }
                    };

                    NavigationController.ShowAuditWindow(eav, "Receipt Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        public ICommand ShowOverridesCommand
        {
            get
            {
                return new DelegateCommand(ShowOverrides);
            }
        }
        private void ShowOverrides()
        {
            // Needs a receipt Id, so nothing opens for a case receipt with no receipt or with
            // ReceiptId 0.
            if (SelectedCaseReceipt == null || SelectedCaseReceipt.ReceiptId.GetValueOrDefault() == 0)
                return;

            // The override view is filtered to entries for this receipt only.
            var f = new LoginfoFilter();
            f.ReceiptId = SelectedCaseReceipt.ReceiptId.GetValueOrDefault();
            NavigationController.ShowOverrideView(f);
        }
        #endregion

        #region Labels
        public string CaseNumberLabel => Singleton.Setting.CaseNumberLabel;
        /// <summary>
        /// The labels are built from the case label setting. CasesLabel only appends "s", so a
        /// label of "Parcel" becomes "Parcels".
        /// </summary>
        public string CasesLabel => $"{Singleton.Setting.CaseLabel}s";
        public string AddCasesLabel => $"Add {Singleton.Setting.CaseLabel} To Receipt";
        public string SearchCasesLabel => $"Lookup {Singleton.Setting.CaseLabel}s To Add To Receipt";
        public string RemoveCasesLabel => $"Remove {Singleton.Setting.CaseLabel} From Receipt";
        #endregion

    }
}
