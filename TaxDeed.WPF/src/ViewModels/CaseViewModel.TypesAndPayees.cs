/*
 * Keeps the case screen's lookup lists and its receipt and check-request editing in step with the
 * case's parties. User, payment, receipt and check-request type lists are read from ServiceLocator
 * services on first access and cached until a setter replaces them and raises PropertyChanged.
 * When a receipt or check request changes, the party type tied to its type is resolved, the
 * matching party is copied in, and fees or fee links are recomputed through CaseManagementService.
 * Agent escrow balances are fetched per party only while flagged unloaded, and tab changes either
 * refresh those balances or save unsaved parties and fees first.
 */
using Microsoft.Practices.Prism.Events;
using SAPBusinessObjects.WPF.Viewer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.ImageViewer;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Flags a party for escrow load
        /// </summary>
        private void FlagPartyEscrowToReload(bool receiptChange = true)
        {
            // receiptChange picks which selection names the party: the selected receipt when true,
            // the selected check request when false; only a positive PartyId is looked up.
            if (receiptChange)
            {
                if (SelectedCaseReceipt != null)
                {
                    if (SelectedCaseReceipt.PartyId > 0)
                    {
                        // Clearing AgentEscrowBalanceLoaded makes the next
                        // RefreshAgentEscrowBalances call fetch this party's balance again.
                        var party = SelectedCase.Parties.FirstOrDefault(t => t.Id == SelectedCaseReceipt.PartyId);
                        if (party != null) party.AgentEscrowBalanceLoaded = false;
                    }

                }
            }
            else
            {
                if (SelectedCaseCheckRequest != null)
                {
                    if (SelectedCaseCheckRequest.PartyId > 0)
                    {
                        // Same reset as for receipts, keyed on the selected check request's
                        // PartyId.
                        var party = SelectedCase.Parties.FirstOrDefault(t => t.Id == SelectedCaseCheckRequest.PartyId);
                        party.AgentEscrowBalanceLoaded = false;
                    }
                }
            }


        }

        /// <summary>
        /// True whenever the PartyTypesToShowEscrowBalance setting holds any text; the setting is
        /// read on every get, so no change notification is raised for this property.
        /// </summary>
        public bool ShowEscrowBalance
        {
            get
            {
                return !Singleton.Setting.PartyTypesToShowEscrowBalance.IsEmpty();
            }
        }

        private void RefreshAgentEscrowBalances()
        {
            if (SelectedCase == null) return;

            // Only parties linked to a lookup record and not yet loaded are visited, so each
            // balance is fetched once until FlagPartyEscrowToReload clears the flag.
            foreach (var party in SelectedCase.Parties.Where(t => t.PartyLookupId > 0 && t.AgentEscrowBalanceLoaded == false))
            {
                // First needs a matching entry in PartyTypes; a party with no PartyTypeId is
                // matched against Id 0.
                var partyType = PartyTypes.First(t => t.Id == party.PartyTypeId.GetValueOrDefault());
                // Both sides are trimmed and lower-cased and matched as a substring: with the
                // setting "agent,bidder" and ProgramControl " Agent ", "agent" is contained, so
                // the balance is loaded.
                if (partyType.Id != 0 && !partyType.ProgramControl.IsEmpty() && Singleton.Setting.PartyTypesToShowEscrowBalance.NullSafeTrimToLower().Contains(partyType.ProgramControl.NullSafeTrimToLower()))
                {
                    var partyLookup = ServiceLocator.PartyLookupService.ById((long)party.PartyLookupId);
                    // A missing escrow balance on the lookup record becomes 0, and the party is
                    // still marked loaded, so it is not fetched again.
                    party.AgentEscrowBalanceFromMemory = partyLookup.EscrowBalance.GetValueOrDefault();
                    party.AgentEscrowBalanceLoaded = true;
                }
            }
        }

        /// <summary>
        /// Tab changed
        /// </summary>
        private void TabChanged()
        {
            // TabIndex is cast to TabIndexEnum; tabs without a case here do nothing.
            switch ((TabIndexEnum)this.TabIndex)
            {
                case TabIndexEnum.Partys:
                    RefreshAgentEscrowBalances();
                    break;
                case TabIndexEnum.Receipts:
                case TabIndexEnum.CheckRequest:
                    // Before the receipts or check-request tab is used, a party with Id 0 has not
                    // been saved yet; one Save covers all new parties and fees, so the method
                    // returns after it.
                    foreach (Party rec in SelectedCase.Parties)
                    {
                        if (rec.Id == 0)
                        {
                            Save();
                            return;
                        }
                    }
                    // Fees are checked only once every party already has an id.
                    foreach (var fee in SelectedCase.CaseFees)
                    {
                        if (fee.Id == 0)
                        {
                            Save();
                            return;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Fixes image viewer positioning issue
        /// </summary>
        private void DocumentGridFocused()
        {
            // _fixedImageScollIssue lets the scroll-up and image assignment run only on the first
            // focus of the document grid; later focus events do nothing.
            if (_fixedImageScollIssue == false)
            {
                // ScrollUp is published through the ImageAction event for _imageViewModel before
                // the viewer's images and case are set.
                GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ScrollUp, _imageViewModel));
                _fixedImageScollIssue = true;

                if (_fixedImageScollIssue == true)
                {
                    ImageViewModel.ImageCollection = _selectedDocument;
                }

                ImageViewModel.Case = SelectedCase;
            }
        }


        /// <summary>
        /// Users
        /// </summary>
        public ObservableCollection<User> Users
        {
            get
            {
                // Read once from UserService and cached; later gets return the same collection
                // until the setter replaces it.
                if (_users == null)
                {
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                }
                return _users;
            }

            set
            {
                _users = value;
                // Raising PropertyChanged lets bound controls pick up the replacement list.
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }

        /// <summary>
        /// ShowCaseId Command calls method
        /// </summary>
        public ICommand ShowCaseIdCommand => new DelegateCommand(ShowCaseId);

        /// <summary>
        /// Shows case id
        /// </summary>
        private void ShowCaseId()
        {
            _messageBoxService.Show("Case Id = " + SelectedCase.Id, "Case Id");
        }
        private void UpdateReceiptParty(CaseReceipt caseReceipt, Case caseItem)
        {
            // Copies the party's name and first address into the receipt in upper case; nothing
            // changes when PartyId is absent or 0 or no party matches, and LastOrDefault takes the
            // last party when several share the id.
            if (caseReceipt.PartyId.GetValueOrDefault(0) > 0)
            {
                var party = caseItem.Parties.LastOrDefault(t => t.Id == caseReceipt.PartyId.GetValueOrDefault(0));
                if (party != null)
                {
                    caseReceipt.Receipt.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.City = party.FirstCity.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.State = party.FirstState.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.Zip = party.FirstZip.NullSafeTrim().ToUpper();
                    caseReceipt.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// Selects cases for a new receipt
        /// </summary>
        private List<long> GetSearchCases()
        {
           // Returns the same three case ids on every call.
           return new List<long> { 1000912, 1000913, 1000914 };
        }


        /// <summary>
        /// PaymentTypes
        /// </summary>
        public ObservableCollection<PaymentType> PaymentTypes
        {
            get
            {
                if (_paymentTypes == null)
                {
                    // Keeps only types whose Active is set and true, ordered by Description.
                    _paymentTypes =
                        new ObservableCollection<PaymentType>(
                            ServiceLocator.PaymentTypeService.GetAll().Where(t => t.Active.HasValue && t.Active.Value).OrderBy(t => t.Description));
                }
                return _paymentTypes;
            }

            set
            {
                _paymentTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PaymentTypes"));
            }
        }

        /// <summary>
        /// PaymentTypes all
        /// </summary>
        public ObservableCollection<PaymentType> PaymentTypesAll
        {
            get
            {
                if (_paymentTypesAll == null)
                {
                    // Unfiltered and unsorted, so it also holds inactive payment types that
                    // PaymentTypes leaves out.
                    _paymentTypesAll =
                        new ObservableCollection<PaymentType>(ServiceLocator.PaymentTypeService.GetAll());
                }
                return _paymentTypesAll;
            }

            set
            {
                _paymentTypesAll = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PaymentTypesAll"));
            }
        }

        /// <summary>
        /// ReceiptTypes
        /// </summary>
        public ObservableCollection<ReceiptType> ReceiptTypes
        {
            get
            {
                if (_ReceiptTypes == null)
                {
                    // Active types only, with a null Active counted as inactive, sorted by
                    // Sequence with null as 0 and ties by Description: sequences null, 2, 1 come
                    // out as null, 1, 2.
                    _ReceiptTypes =
                        new ObservableCollection<ReceiptType>(
                            ServiceLocator.ReceiptTypeService.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Sequence.GetValueOrDefault()).ThenBy(t => t.Description));
                }
                return _ReceiptTypes;
            }

            set
            {
                _ReceiptTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReceiptTypes"));
            }
        }


        /// <summary>
        /// CheckRequestTypes
        /// </summary>
        public ObservableCollection<CheckRequestType> CheckRequestTypes
        {
            get
            {
                if (_CheckRequestTypes == null)
                {
                    // Same filter and order as ReceiptTypes; CheckRequestChanged,
                    // IsCheckRequestSheriffType and GetPartyTypeForCheckRequest search only this
                    // active list.
                    _CheckRequestTypes =
                        new ObservableCollection<CheckRequestType>(
                            ServiceLocator.CheckRequestTypeService.GetAll().Where(t => t.Active.GetValueOrDefault()).OrderBy(t => t.Sequence.GetValueOrDefault()).ThenBy(t => t.Description));
                }
                return _CheckRequestTypes;
            }

            set
            {
                _CheckRequestTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypes"));
            }
        }

        /// <summary>
        /// Receipt Changed
        /// </summary>
        public ICommand ReceiptChangedCommand => new DelegateCommand(ReceiptChanged);
        /// <summary>
        /// The command handler always resets the receipt's party, then raises a change for
        /// ApplicantPayAuctionFromFundsEnabled so bindings re-read it.
        /// </summary>
        private void ReceiptChanged()
        {
            ReceiptChanged(true);
            PropertyChanged(this, new PropertyChangedEventArgs("ApplicantPayAuctionFromFundsEnabled"));
        }

        /// <summary>
        /// processes a receipt change
        /// </summary>
        private void ReceiptChanged(bool setParty)
        {
            // _selectingCaseReceipt makes any call arriving while the party is being set return at
            // once, so the update is not re-entered; nothing runs when the receipt cannot be
            // edited.
            if (!CanEditReceipt || _selectingCaseReceipt) return;

            _selectingCaseReceipt = true;
            if (setParty)
            {
                SetPartyOnCasesForReceipt();
            }
            // The flag is cleared before fees are added, so only the party assignment is guarded;
            // fees for the selected receipt are then recomputed, followed by the balance amounts.
            _selectingCaseReceipt = false;
            ServiceLocator.CaseManagementService.AddFeesToCaseReceipt(SelectedCaseReceipt, SelectedCase, SelectedCaseReceipt.Receipt);
            UpdateReceiptBalanceAmounts();
        }

        /// <summary>
        /// sets the party id on the cases for the selected receipts
        /// </summary>
        private void SetPartyOnCasesForReceipt()
        {
            // A result of 0 means the receipt type has no resolvable party type, which leads to
            // the cleared-party branch below.
            long ptID = GetPartyTypeForReceipt(SelectedCaseReceipt.Receipt);

            Party party = null;

            if (ptID > 0)

            {
                // Searches the receipt's own CaseObject parties rather than SelectedCase, taking
                // the last party of that type when several exist.
                party = SelectedCaseReceipt.CaseObject.Parties.LastOrDefault(t => t.PartyTypeId == ptID);
            }


            if (party != null)
            {
                SelectedCaseReceipt.PartyId = party.Id;
                SelectedCaseReceipt.Receipt.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.City = party.FirstCity.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.State = party.FirstState.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.Zip = party.FirstZip.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
            }
            else
            {
                // With no matching party the receipt's name and address become empty strings and
                // both ids 0, so the previous party's details are not left behind.
                SelectedCaseReceipt.PartyId = 0;
                SelectedCaseReceipt.Receipt.ReceiptName ="";
                SelectedCaseReceipt.Receipt.Address1 = "";
                SelectedCaseReceipt.Receipt.Address2 = "";
                SelectedCaseReceipt.Receipt.City = "";
                SelectedCaseReceipt.Receipt.State = "";
                SelectedCaseReceipt.Receipt.Zip = "";
                SelectedCaseReceipt.Receipt.PartyLookupId = 0;
            }
        }

        /// <summary>
        /// Get PartyType for receipt
        /// </summary>
        private long GetPartyTypeForReceipt(Receipt receipt)
        {
            // Returns 0 for a null receipt, a missing or non-positive type, a type absent from the
            // active ReceiptTypes, or a party type the service cannot find.
            if (receipt == null || receipt.ReceiptTypeId.GetValueOrDefault() <= 0) return 0;

            var rt = ReceiptTypes.FirstOrDefault(t => t.Id == receipt.ReceiptTypeId.GetValueOrDefault());
            if (rt == null || rt.Id <= 0) return 0;

            // The party type is confirmed through PartyTypeService instead of returning
            // rt.PartyTypeId directly; a null PartyTypeId is looked up as 0.
            var pt = ServiceLocator.PartyTypeService.ById(rt.PartyTypeId.GetValueOrDefault());
            if (pt == null) return 0;
            return pt.Id;
        }

        /// <summary>
        /// Check Request Changed
        /// </summary>
        public ICommand CheckRequestChangedCommand => new DelegateCommand(CheckRequestChanged);
       

        /// <summary>
        /// processes a checkrequest change
        /// </summary>
        private void CheckRequestChanged()
        {
            // Same re-entry guard as ReceiptChanged, using _selectingCaseCheckRequest; the paid-by
            // fee links are recalculated only after the party is set.
            if (!CanEditCheckRequest || _selectingCaseCheckRequest) return;
            _selectingCaseCheckRequest = true;
            SetPartyOnCasesForCheckRequest();
            _selectingCaseCheckRequest = false;
            ServiceLocator.CaseManagementService.UpdateCheckRequestPaidByFeeLink(SelectedCase,
                                                                                 SelectedCaseCheckRequest, false, false);
            // Applies only to the auction-proceeds type; if no type has that ProgramControl, ?.Id
            // yields null and the comparison is false.
            if (SelectedCaseCheckRequest.CheckRequest.CheckRequestTypeId.GetValueOrDefault() ==
                CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "auctionproceeds")?.Id)
            {
                decimal amountUsed = 0;

                var acr = (CheckRequestTypes.FirstOrDefault(
                          x => x.ProgramControl.NullSafeTrimToLower() ==
                              "DisbursmentUsedForPurchase".NullSafeTrimToLower()));

                // Adds up the amounts of posted check requests on the case whose type is the
                // DisbursmentUsedForPurchase one, counting null amounts as 0.
                amountUsed +=
                    (from t in SelectedCase.CaseCheckRequests
                     where t.CheckRequest.IsPosted() &&
                             t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() ==
                             acr.Id
                     select t).Sum(x => x.Amount.GetValueOrDefault());
                

                // Example: an amount of 5000 with 1200 used gives 3800; with 6000 used it would be
                // -1000 and is clamped to 0; the case check request and its CheckRequest then hold
                // the same amount.
                SelectedCaseCheckRequest.Amount = SelectedCaseCheckRequest.Amount - amountUsed;

                if (SelectedCaseCheckRequest.Amount < 0)
                    SelectedCaseCheckRequest.Amount = 0;
                SelectedCaseCheckRequest.CheckRequest.Amount =
                    SelectedCaseCheckRequest.Amount;
            }
        }

        /// <summary>
        /// Returns true if the checkRequest type is sheriff.
        /// </summary>
        private bool IsCheckRequestSheriffType(CheckRequest checkRequest)
        {
            // Returns false for a null request or a missing type, and when no active check-request
            // type reports "sheriff" through CompareValue on its ProgramControl.
            if (checkRequest == null || checkRequest.CheckRequestTypeId.GetValueOrDefault() <= 0) return false;

            var crt = CheckRequestTypes.FirstOrDefault(
            t => t.ProgramControl.CompareValue() == "sheriff");
            if (crt == null || crt.Id <= 0) return false;

            return checkRequest.CheckRequestTypeId.GetValueOrDefault() == crt.Id;
        }

        /// <summary>
        /// Get PartyType for CheckRequest
        /// </summary>
        private long GetPartyTypeForCheckRequest(CheckRequest checkRequest)
        {
            // Same steps as GetPartyTypeForReceipt over the active CheckRequestTypes, returning 0
            // whenever a step finds nothing.
            if (checkRequest == null || checkRequest.CheckRequestTypeId.GetValueOrDefault() <= 0) return 0;

            var rt = CheckRequestTypes.FirstOrDefault(t => t.Id == checkRequest.CheckRequestTypeId.GetValueOrDefault());
            if (rt == null || rt.Id <= 0) return 0;

            var pt = ServiceLocator.PartyTypeService.ById(rt.PartyTypeId.GetValueOrDefault());
            if (pt == null) return 0;
            return pt.Id;
        }
    }
}
