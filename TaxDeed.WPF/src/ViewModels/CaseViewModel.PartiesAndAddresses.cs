/*
 * Handles a case screen's parties and their addresses, the document import and e-record status
 * actions, and the keyboard commands that switch tabs or act on the current tab. SelectedParty and
 * SelectedPartyAddress are the shared state. Most party and address edits add or remove through
 * SelectedCase.Parties or SelectedParty.PartyAddresses, then raise PropertyChanged for the CanEdit
 * flags and recompute fees with CheckMailFees followed by UpdateCaseFees. Changing SelectedParty
 * always clears SelectedPartyAddress. TabIndex decides what the generic add, post and add-child
 * commands do, so the same key acts on the party, document, receipt and other lists depending on
 * the visible tab.
 */
using Microsoft.Practices.Prism.Events;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.ImageViewer;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using System.Windows.Resources;


namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Address



        /// <summary>
        /// Copies the selected address into a new address on the same party. Address text is
        /// trimmed and uppercased, while mail, foreign and sheriff settings are copied unchanged.
        /// Does nothing when no address is selected.
        /// </summary>
        private void DuplicatePartyAddress()
        {
            if (SelectedPartyAddress == null)
            {
                return;
            }

            // Keeps a reference to the source address, because AddPartyAddress changes the
            // selection and every assignment below writes to the new address.
            PartyAddress dup = SelectedPartyAddress;
            AddPartyAddress();

            // Text fields are normalized on copy, so " main st" becomes "MAIN ST" in the duplicate
            // even when the source was stored in mixed case.
            SelectedPartyAddress.Address1 = dup.Address1.NullSafeTrim().ToUpper();
            SelectedPartyAddress.Address2 = dup.Address2.NullSafeTrim().ToUpper();
            SelectedPartyAddress.City = dup.City.NullSafeTrim().ToUpper();
            SelectedPartyAddress.State = dup.State.NullSafeTrim().ToUpper();
            SelectedPartyAddress.Zip = dup.Zip.NullSafeTrim().ToUpper();
            // fees
            SelectedPartyAddress.Country = dup.Country;
            // Mail flags and the foreign fee are copied as they are, so the duplicate starts with
            // the same mailing choices before CheckMailFees runs.
            SelectedPartyAddress.RegularMail = dup.RegularMail;
            SelectedPartyAddress.CertifiedMail = dup.CertifiedMail;
            SelectedPartyAddress.ForeignAddress = dup.ForeignAddress;
            SelectedPartyAddress.ForeignMailFee = dup.ForeignMailFee;

            // Sheriff service settings travel with the address as well.
            SelectedPartyAddress.SheriffId = dup.SheriffId;
            SelectedPartyAddress.SheriffFee = dup.SheriffFee;
            SelectedPartyAddress.LocalSheriff = dup.LocalSheriff;
            

            // Address should already be updated as AddPartyAddress triggers it refresh on Set
            // so all of this follows normal functionality when address is typed in
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddress"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));

            // The same pair of calls ends most party and address changes in this file: mail fees
            // first, then case fees.
            CheckMailFees();
            UpdateCaseFees();
        }

        /// <summary>
        /// Each read of a command property builds a new command object, and so do the other command
        /// properties below.
        /// </summary>
        public ICommand DeletePartyAddressCommand
        {
            get { return new Utility.SimpleDelegateCommand(DeletePartyAddress); }
        }

        /// <summary>
        /// Removes the selected address from the selected party after a Yes/No confirmation that
        /// quotes Address1. Returns without change if nothing is selected or the user answers No.
        /// </summary>
        private void DeletePartyAddress()
        {
            if (SelectedPartyAddress == null)
            {
                return;
            }

            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedPartyAddress.Address1 + "?",
                                       "Confirm Delete",
                                       MessageboxService.GenericMessageBoxButton.YesNo)
                == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            // UpdateAddress runs while the removed address is still selected, so both the party
            // and that address get their change notification before the selection is cleared.
            SelectedParty.PartyAddresses.Remove(SelectedPartyAddress);
            UpdateAddress();

            // Clearing the selection here makes the CanEdit notifications below reflect a state
            // with no selected address.
            SelectedPartyAddress = null;

            

            CheckMailFees();
            UpdateCaseFees();
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddress"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));

            // Runs after the fee recalculation, once the address is gone from the party.
            AddSheriffsIfNeeded();
        }

        public ICommand ShowHotkeysCommand
        {
            get { return new DelegateCommand(ShowHotkeys); }
        }

        /// <summary>
        /// Opens hotkeys.txt from the folder holding the executing assembly, with the shell's
        /// default handler for the file type.
        /// </summary>
        private void ShowHotkeys()
        {
            string exeLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string textFile = exeLocation + @"\hotkeys.txt";

            // Process.Start with a document path hands the file to its associated application
            // rather than running it.
            System.Diagnostics.Process.Start(textFile);
        }



        public ICommand NoPartyAddressCommand
        {
            get { return new Utility.SimpleDelegateCommand(NoPartyAddress); }
        }


        /// <summary>
        /// Marks the selected address as having no address. Address1 is replaced with the
        /// configured no-address text and every mailing option is switched off. Runs only on the
        /// Parties tab and only when an address is selected.
        /// </summary>
        private void NoPartyAddress()
        {
            if (SelectedPartyAddress == null)
            {
                return;
            }

            // only Parties tab
            if (TabIndex != (int)TabIndexEnum.Partys)
            {
                return;
            }

            // Reads all settings through the service on each call and wraps them so the no-address
            // text can be looked up.
            Retriever setting = new Retriever(ServiceLocator.SettingService.GetAll());

            SelectedPartyAddress.Address1 = setting.GetNoAddressText().NullSafeTrim().ToUpper();
            UpdateAddress();

            // Mail flags are cleared after UpdateAddress, and the foreign fee is set to 0 here,
            // whereas UpdateCountryAddress sets it to null.
            SelectedPartyAddress.CertifiedMail = false;
            SelectedPartyAddress.RegularMail = false;
            SelectedPartyAddress.ForeignAddress = false;
            SelectedPartyAddress.ForeignMailFee = 0;

            CheckMailFees();
            UpdateCaseFees();
        }

        #endregion

        public ICommand UpdateAddressCommand
        {
            get { return new Utility.SimpleDelegateCommand(UpdateAddress); }
        }

        /// <summary>
        /// Tells the selected party and then the selected address that address data changed. Either
        /// call is skipped when its object is null.
        /// </summary>
        public void UpdateAddress()
        {
            SelectedParty?.OnAddressChange();

            SelectedPartyAddress?.OnAddressChange();
        }

        public ICommand UpdateCountryAddressCommand
        {
            get { return new Utility.SimpleDelegateCommand(UpdateCountryAddress); }
        }

        /// <summary>
        /// When the AutoSelectForeignMail setting is on, sets the foreign-mail flag from the
        /// selected address's country. UpdateAddress is always called afterwards, even when the
        /// setting is off or no address is selected.
        /// </summary>
        private void UpdateCountryAddress()
        {
            if (SelectedPartyAddress != null && Singleton.Setting.AutoSelectForeignMail )
            {
                // An empty country or one that normalizes to "united states" counts as domestic.
                // Any other value, such as "Canada", takes the else branch and marks the address
                // foreign.
                if (SelectedPartyAddress.Country.IsEmpty() || SelectedPartyAddress.Country.NullSafeTrimToLower() == "united states")
                {
                    SelectedPartyAddress.ForeignAddress = false;
                    // A domestic address loses its foreign fee entirely (null) rather than keeping
                    // a zero amount.
                    SelectedPartyAddress.ForeignMailFee = null;
                }
                else
                {
                    // The foreign fee is left as it was, so a previously entered amount survives
                    // switching between foreign countries.
                    SelectedPartyAddress.ForeignAddress = true;
                }
            }

            UpdateAddress();
        }

        /// <summary>
        /// True only when a party is selected, its type id is set and non-zero, and that id equals
        /// the case's applicant party type. A null PartyTypeId reads as 0 and yields false.
        /// </summary>
        public bool IsCurrentPartyAnApplicant
        {
            get
            {
                if (SelectedParty == null || SelectedParty.PartyTypeId.GetValueOrDefault() == 0)
                {
                    return false;
                }

                return SelectedParty.PartyTypeId.GetValueOrDefault() == SelectedCase.PartyTypeForApplicant;
            }
        }

        /// <summary>
        /// True for a selected party that is not the applicant and has no sheriff. SheriffId null
        /// or 0 both count as no sheriff.
        /// </summary>
        public bool PartySelectedAndNotALookup
        {
            get
            {
                if (SelectedParty == null)
                {
                    return false;
                }

                if (IsCurrentPartyAnApplicant)
                {
                    return false;
                }

                // Any non-zero SheriffId marks the party as a sheriff entry, and the result is
                // then false.
                return (SelectedParty.SheriffId.GetValueOrDefault(0) == 0); 
            }
        }

        /// <summary>
        /// False when no party is selected or the party has a sheriff. An applicant-type party
        /// stays true unless it is tied to a lookup whose own type is also the applicant type.
        /// Every other party is true.
        /// </summary>
        public bool PartySelectedAndNotFirstApplicantorSheriff
        {
            get
            {
                if (SelectedParty == null)
                {
                    return false;
                }

                if (SelectedParty.SheriffId.GetValueOrDefault() != 0)
                {
                    return false;
                }

                if (SelectedParty.PartyTypeId.GetValueOrDefault() == SelectedCase.PartyTypeForApplicant)
                {
                    // An applicant with no lookup id (null or 0) counts as entered by hand, so it
                    // qualifies.
                    if (SelectedParty.PartyLookupId.GetValueOrDefault() == 0)
                    {
                        return true;
                    }


                    // Finds the party's lookup in the cached list held by Singleton and checks
                    // whether that lookup is itself registered as an applicant.
                    PartyLookup toRet = Singleton.PartyLookups.FirstOrDefault(t => t.Id == SelectedParty.PartyLookupId.GetValueOrDefault());
                    if (toRet.PartyTypeId.GetValueOrDefault() == SelectedCase.PartyTypeForApplicant)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool PartySelected
        {
            get { return SelectedParty != null; }
        }

        /// <summary>
        /// Current party on the Parties tab. Reading it with nothing selected picks the case's
        /// first party, if the case has any parties.
        /// </summary>
        public Party SelectedParty
        {
            get
            {
                // Lazy default: after the selection is cleared, for example by DeleteParty, the
                // next read selects element 0 of the remaining parties.
                if (_selectedParty == null && SelectedCase != null && SelectedCase.Parties != null && SelectedCase.Parties.Count > 0)
                {
                    _selectedParty = SelectedCase.Parties.ElementAt(0);
                }
                return _selectedParty;
            }
            set
            {

                _selectedParty = value;
                // Notifications are raised only when something is listening and a case is loaded.
                // The stored value changes either way.
                if (PropertyChanged != null && _selectedCase != null)
                {
                    // _selectingParty is true only while these notifications are raised, and false
                    // again afterwards.
                    _selectingParty = true;
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedParty"));
                    PropertyChanged(this, new PropertyChangedEventArgs("PartySelected"));
                    PropertyChanged(this, new PropertyChangedEventArgs("PartyTypeHasLookups"));
                    PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotALookup"));
                    PropertyChanged(this, new PropertyChangedEventArgs("PartySelectedAndNotFirstApplicantorSheriff"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));


                    _selectingParty = false;
                }

                // Any change of party, including setting the same party again, drops the address
                // selection so an address from another party is never left selected.
                SelectedPartyAddress = null;
            }
        }


        #region KeyPressEvents

        public ICommand PostKeyPressCommand
        {
            get { return new DelegateCommand(PostKeyPress); }
        }

        /// <summary>
        /// Posts the current receipt or check request depending on the active tab. The key does
        /// nothing on any other tab.
        /// </summary>
        private void PostKeyPress()
        {
            switch ((TabIndexEnum)TabIndex)
            {
                case TabIndexEnum.Receipts:
                    PostReceipt();
                    break;
                case TabIndexEnum.CheckRequest:
                    PostCheckRequest();
                    break;
            }
        }



        public ICommand AddNewCommand
        {
            get { return new DelegateCommand(AddNew); }
        }

        /// <summary>
        /// Routes the add-new key to the add method for the visible tab. Tabs without a case here,
        /// such as General, DR513 and Ledger, ignore the key.
        /// </summary>
        private void AddNew()
        {
            switch ((TabIndexEnum)TabIndex)
            {
                case TabIndexEnum.Partys:
                    AddParty();
                    break;
                case TabIndexEnum.Documents:
                    AddDocument();
                    break;
                case TabIndexEnum.Notes:
                    AddNote();
                    break;
                case TabIndexEnum.Claims:
                    AddClaim();
                    break;
                case TabIndexEnum.Tasks:
                    AddTask();
                    break;
                case TabIndexEnum.Fees:
                    AddCaseFee();
                    break;
                case TabIndexEnum.Receipts:
                    AddReceipt();
                    break;
                case TabIndexEnum.CheckRequest:
                    AddCheckRequest();
                    break;
            }
        }

        public ICommand AddNewChildCommand
        {
            get { return new DelegateCommand(AddNewChild); }
        }

        /// <summary>
        /// Adds a child row to the current parent: an address on the Parties tab, a payment on the
        /// Receipts tab. Other tabs ignore it.
        /// </summary>
        private void AddNewChild()
        {
            switch ((TabIndexEnum)TabIndex)
            {
                case TabIndexEnum.Partys:
                    AddPartyAddress();
                    break;
                case TabIndexEnum.Receipts:
                    AddReceiptPayment();
                    break;
            }
        }

        public ICommand EditCreditCardInfoCommand
        {
            get { return new DelegateCommand(EditCreditCardInfo); }
        }

        /// <summary>
        /// Opens a modal dialog prefilled with the selected payment's card details and writes the
        /// results back only when the dialog returns true.
        /// </summary>
        private void EditCreditCardInfo()
        {
            ReceiptPayment selItem = SelectedReceiptPayment;

            if (selItem != null)
            {
                CreditCardInfoWindow window = new CreditCardInfoWindow(selItem.CreditInfo, selItem.CreditCardFirstName, selItem.CreditCardLastName, selItem.CreditCardPhoneNumber);
                // Setting the owner keeps the dialog tied to the main window while it is modal.
                window.Owner = MainWindow.GetInstance();

                window.ShowDialog();
                // DialogResult is nullable. Closing without an explicit result gives null, which
                // GetValueOrDefault treats as cancel.
                if (window.DialogResult.GetValueOrDefault())
                {
                    selItem.CreditInfo = window.GetCreditInfo();

                    // The separate name and phone fields are refreshed from the returned credit
                    // info so both representations agree.
                    selItem.CreditCardFirstName = selItem.CreditInfo.FirstName;
                    selItem.CreditCardLastName = selItem.CreditInfo.LastName;
                    selItem.CreditCardPhoneNumber = selItem.CreditInfo.PhoneNumber;

                    // Only a payment that already has a positive Id triggers Save. A new payment
                    // keeps the edited values on the object without a save here.
                    if (selItem.Id > 0)
                    {
                        Save();
                    }
                }
            }
        }


        #endregion

        #region TabCommands
        /// <summary>
        /// Each numbered tab command sets TabIndex to one fixed tab. Tab1 through Tab9 follow the
        /// tab order, Tab0 selects Ledger and Tab11 selects Claims.
        /// </summary>
        public ICommand Tab1Command
        {
            get { return new DelegateCommand(Tab1); }
        }

        private void Tab1()
        {
            TabIndex = (int)TabIndexEnum.General;
        }


        public ICommand Tab2Command
        {
            get { return new DelegateCommand(Tab2); }
        }

        private void Tab2()
        {
            TabIndex = (int)TabIndexEnum.Partys;
        }

        public ICommand Tab3Command
        {
            get { return new DelegateCommand(Tab3); }
        }

        private void Tab3()
        {
            TabIndex = (int)TabIndexEnum.Documents;
        }

        public ICommand Tab4Command
        {
            get { return new DelegateCommand(Tab4); }
        }

        private void Tab4()
        {
            TabIndex = (int)TabIndexEnum.Notes;
        }

        public ICommand Tab5Command
        {
            get { return new DelegateCommand(Tab5); }
        }

        private void Tab5()
        {
            TabIndex = (int)TabIndexEnum.DR513;
        }

        public ICommand Tab6Command
        {
            get { return new DelegateCommand(Tab6); }
        }

        private void Tab6()
        {
            TabIndex = (int)TabIndexEnum.Tasks;
        }

        public ICommand Tab7Command
        {
            get { return new DelegateCommand(Tab7); }
        }

        private void Tab7()
        {
            TabIndex = (int)TabIndexEnum.Fees;
        }

        public ICommand Tab8Command
        {
            get { return new DelegateCommand(Tab8); }
        }

        private void Tab8()
        {
            TabIndex = (int)TabIndexEnum.Receipts;
        }

        public ICommand Tab9Command
        {
            get { return new DelegateCommand(Tab9); }
        }

        private void Tab9()
        {
            TabIndex = (int)TabIndexEnum.CheckRequest;
        }

        public ICommand Tab0Command
        {
            get { return new DelegateCommand(Tab0); }
        }

        private void Tab0()
        {
            TabIndex = (int)TabIndexEnum.Ledger;
        }

        public ICommand Tab11Command
        {
            get { return new DelegateCommand(Tab11); }
        }

        private void Tab11()
        {
            TabIndex = (int)TabIndexEnum.Claims;
        }
        #endregion


        #region Party

        public ICommand AddPartyCommand
        {
            get { return new Utility.SimpleDelegateCommand(AddParty); }
        }

        /// <summary>
        /// Creates a party with a default type, adds it to the case, selects it and gives it one
        /// empty address. Publishes a focus event for the party controls at the end.
        /// </summary>
        private void AddParty()
        {
            Party toRet = Party.CreateNew();

            // set default new party type
            try
            {
                // The type comes from the party type whose ProgramControl equals the lowercased
                // AddNewPartyType setting. If no type matches, FirstOrDefault returns null,
                // reading Id throws, and the empty catch leaves the id as CreateNew set it.
                toRet.PartyTypeId = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(t => t.ProgramControl == Setting.AddNewPartyType.ToLower()).Id;
            }catch
            {

            }

            // The fallback to the "interestedparty" type applies only when the id compares equal
            // to 0 after that attempt.
            if (toRet.PartyTypeId == 0)
            {
                toRet.PartyTypeId = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(t => t.ProgramControl == "interestedparty").Id;                
            }

            // Order matters: the party must be in the case and selected before AddPartyAddress,
            // which works on SelectedParty.
            SelectedCase.Parties.Add(toRet);
            SelectedParty = toRet;

            AddPartyAddress();

            // this is done to give the correct party type, name, address filter for clicking mouse on a new address and
            // party combo list
            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Party, this));
        }

        public ICommand DuplicatePartyCommand
        {
            get { return new Utility.SimpleDelegateCommand(DuplicateParty); }
        }

        /// <summary>
        /// Duplicates the selected party within the same case, without occupant conversion.
        /// </summary>
        private void DuplicateParty()
        {
            DuplicateParty(SelectedParty, false, false);
        }

        /// <summary>
        /// Creates a new party and copies into it the contact details and every address of the
        /// given party. party is the source throughout, even though AddParty changes SelectedParty
        /// to the new copy. Returns without change for a null source.
        /// </summary>
        private void DuplicateParty(Party party, bool checkforOccupant, bool copyingFromOtherCase)
        {
            if (party == null)
            {
                return;
            }

            // Creates the new party, selects it and gives it one blank address, which is removed
            // further down.
            AddParty();

            // The lookup link is copied only across cases, and the escrow flag is reset so
            // RefreshAgentEscrowBalances works from a fresh state for the copied party.
            if (copyingFromOtherCase)
            {
                SelectedParty.PartyLookupId = party.PartyLookupId;
                SelectedParty.AgentEscrowBalanceLoaded = false;
            }
            SelectedParty.SheriffId = party.SheriffId;
            SelectedParty.PartyTypeId = party.PartyTypeId;
            // Text fields are trimmed and uppercased. Business, Fax and Phone are copied
            // unchanged.
            SelectedParty.Address1 = party.Address1.NullSafeTrim().ToUpper();
            SelectedParty.Address2 = party.Address2.NullSafeTrim().ToUpper();
            SelectedParty.Business = party.Business;
            SelectedParty.CareOf = party.CareOf.NullSafeTrim().ToUpper();
            SelectedParty.City = party.City.NullSafeTrim().ToUpper();
            SelectedParty.Email = party.Email.NullSafeTrim().ToUpper();
            SelectedParty.Fax = party.Fax;
            SelectedParty.PartyName = party.PartyName.NullSafeTrim().ToUpper();
            SelectedParty.Phone = party.Phone;
            SelectedParty.State = party.State.NullSafeTrim().ToUpper();
            SelectedParty.Zip = party.Zip.NullSafeTrim().ToUpper();

            bool isOccupant = false;
            // With occupant checking on, an owner becomes an "OCCUPANT" party of the case's
            // occupant type, but only if the case defines an occupant type above 0. Otherwise the
            // owner type stays.
            if (checkforOccupant)
            {
                if (SelectedParty.PartyTypeId.GetValueOrDefault() == SelectedCase.PartyTypeForOwner && SelectedCase.PartyTypeForOccupant > 0)
                {
                    isOccupant = true;
                    SelectedParty.PartyTypeId = SelectedCase.PartyTypeForOccupant;
                    SelectedParty.PartyName = "OCCUPANT";
                }
            }


            // remove any existing addresses
            while (SelectedParty.PartyAddresses.Count > 0)
            {
                // Always removes the first element until none remain, which clears the blank
                // address that AddParty created.
                SelectedParty.PartyAddresses.Remove(SelectedParty.PartyAddresses.ElementAt(0));
            }


            // Each source address becomes a new address on the copy, normalized the same way as in
            // DuplicatePartyAddress.
            foreach (PartyAddress pa in party.PartyAddresses)
            {
                AddPartyAddress();

                SelectedPartyAddress.Address1 = pa.Address1.NullSafeTrim().ToUpper();
                SelectedPartyAddress.Address2 = pa.Address2.NullSafeTrim().ToUpper();
                SelectedPartyAddress.City = pa.City.NullSafeTrim().ToUpper();
                SelectedPartyAddress.State = pa.State.NullSafeTrim().ToUpper();
                SelectedPartyAddress.Zip = pa.Zip.NullSafeTrim().ToUpper();
                // fees
                SelectedPartyAddress.Country = pa.Country;
                SelectedPartyAddress.RegularMail = pa.RegularMail;
                SelectedPartyAddress.CertifiedMail = pa.CertifiedMail;
                SelectedPartyAddress.ForeignAddress = pa.ForeignAddress;
                SelectedPartyAddress.ForeignMailFee = pa.ForeignMailFee;

                SelectedPartyAddress.SheriffId = pa.SheriffId;
                SelectedPartyAddress.SheriffFee = pa.SheriffFee;
                SelectedPartyAddress.LocalSheriff = pa.LocalSheriff;


                // overrides above - only wanted for first time during check
                if (isOccupant)
                {
                    // For an occupant copy, every address loses its sheriff assignment and fee,
                    // whatever the source held.
                    SelectedPartyAddress.SheriffId = 0;
                    SelectedPartyAddress.SheriffFee = 0;
                    SelectedPartyAddress.LocalSheriff = false;
                }
            }

            // Address should already be updated as AddPartyAddress triggers it refresh on Set
            // so all of this follows normal functionality when address is typed in
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddress"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditAddressAndNotALookup"));

            CheckMailFees();
            UpdateCaseFees();
            // Escrow balances are refreshed after fees, once the copied party and its lookup link
            // are in place.
            RefreshAgentEscrowBalances();

            // Again do this for the combo lists when a new party is added
            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Party, this));
        }


        public ICommand DeletePartyCommand
        {
            get { return new Utility.SimpleDelegateCommand(DeleteParty); }
        }

        /// <summary>
        /// Deletes the selected party after confirmation. Deletion is refused with a message when
        /// any receipt or check request in the case names this party.
        /// </summary>
        private void DeleteParty()
        {
            if (SelectedParty == null)
            {
                return;
            }

            // established receipts or checkrequests against this party - then do not allow delete
            long? partyId;
            // The first receipt that matches stops the deletion, before the check requests are
            // examined.
            foreach (CaseReceipt cr in SelectedCase.CaseReceipts)
            {
                partyId = cr.PartyId;
                // Nullable comparison: a receipt with no PartyId never matches a party.
                if (partyId == SelectedParty.Id)
                {
                    _messageBoxService.Show("Cannot Delete Party that is on a Receipt", "Cannot Delete");
                    return;
                }
            }

            foreach (CaseCheckRequest ccr in SelectedCase.CaseCheckRequests)
            {
                partyId = ccr.PartyId;
                if (partyId == SelectedParty.Id)
                {
                    _messageBoxService.Show("Cannot Delete Party that is on a Check Request", "Cannot Delete");
                    return;
                }
            }

            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedParty.PartyName + "?",
                                       "Confirm Delete",
                                       MessageboxService.GenericMessageBoxButton.YesNo)
                == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            // Removing the party also removes its addresses from the case view, since they live in
            // the party's collection.
            SelectedCase.Parties.Remove(SelectedParty);
            // Clearing the selection lets the getter fall back to the first remaining party, if
            // there is one, on the next read.
            SelectedParty = null;


            CheckMailFees();
            UpdateCaseFees();
            AddSheriffsIfNeeded();
        }

        #endregion
        #region Documents

        /// <summary>
        /// Created on first read when nothing has been assigned, so bindings never see null.
        /// Assigning it raises its change notification.
        /// </summary>
        public ImageViewModel ImageViewModel
        {
            get
            {
                if (_imageViewModel == null)
                {
                    _imageViewModel = new ImageViewModel();
                }

                return _imageViewModel;
            }
            set
            {
                _imageViewModel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImageViewModel"));
                }
            }
        }

        /// <summary>
        /// Current document. A read with nothing selected picks the case's first document. Setting
        /// it updates the redaction flag, raises notifications and points the image viewer at the
        /// document.
        /// </summary>
        public Document SelectedDocument
        {
            get
            {
                if (_selectedDocument == null && SelectedCase != null && SelectedCase.Documents != null && SelectedCase.Documents.Count > 0)
                {
                    _selectedDocument = SelectedCase.Documents.ElementAt(0);
                }
                return _selectedDocument;
            }
            set
            {
                _selectedDocument = value;

                // Runs for every assignment, including null, before any notification goes out.
                Singleton.SetRequiresRedactionOnDocument(_selectedDocument);
                
                if (PropertyChanged != null && _selectedCase != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocument"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanEditDocumentDescription"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditDocumentDescription"));

                }

                // IsBusy is set and cleared around the viewer update in the same call, with no
                // exception handling in between.
                IsBusy = true;

                // The viewer's image collection is replaced only when _fixedImageScollIssue is
                // true. The viewer's Case is updated in every case.
                if (_fixedImageScollIssue)
                {
                    ImageViewModel.ImageCollection = _selectedDocument;
                }
                
                ImageViewModel.Case = SelectedCase;

                IsBusy = false;
            }
        }

        public ICommand BulkImportCommand
        {
            get { return new DelegateCommand(BulkImport, CanBulkImport); }
        }

        /// <summary>
        /// Disables the import command while an import is running.
        /// </summary>
        public bool CanBulkImport()
        {
            return !_importing;
        }

        /// <summary>
        /// Imports the chosen PDF and TIFF files. Each file becomes a new document named "Misc N",
        /// and its images are split into single-page images. Once all files are done, the first new
        /// document is selected again.
        /// </summary>
        private void BulkImport()
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            dlg.Filter = "PDFs (*.pdf)|*.pdf|Tiffs (*.tif;*.tiff)|*.tif;*.tiff;";
            dlg.Multiselect = true;

            if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
            {
                try
                {
                    // Both flags are cleared in the finally block, so a failing file still
                    // re-enables the command and the viewer.
                    _importing = true;
                    ImageViewModel.IsBusy = true;
                    // DoEvents lets the busy state render before the long file processing on the
                    // same thread.
                    DoEvents();


                    Document toUse = null;

                    int count = 0;
                    foreach (string fileName in dlg.FileNames)
                    {
                        AddDocument(true);

                        // Remembers the first document created so the selection can return to it
                        // after the loop.
                        if (toUse == null)
                        {
                            toUse = SelectedDocument;
                        }

                        count++;
                        // The count goes up for every file, including unsupported ones. Files
                        // a.pdf, b.doc and c.tif produce "Misc 1", "Misc 2" (no images) and "Misc
                        // 3".
                        SelectedDocument.Description = "Misc " + count;

                        byte[] toAdd = null;

                        // Extension matching ignores case, so ".TIF" and ".tif" both read as TIFF.
                        switch (Path.GetExtension(fileName).ToLowerInvariant())
                        {
                            case ".tiff":
                            case ".tif":
                                toAdd = File.ReadAllBytes(fileName);
                                break;
                            case ".pdf":
                                // A PDF is converted to TIFF bytes first, so both paths hand TIFF
                                // data to the page splitter.
                                toAdd = TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif.PDFConverter.GetTifFromPDF(File.ReadAllBytes(fileName));
                                break;
                            default:
                                toAdd = null;
                                // The document for an unsupported file is still created and
                                // stamped, just without images.
                                _messageBoxService.Show("Unsupported File Extension: " + Path.GetExtension(fileName), "Unsupported File Extension");
                                break;
                        }

                        if (toAdd != null)
                        {
                            // A multi-page TIFF is split into one byte array per page, and each
                            // page becomes its own image on the document.
                            List<byte[]> pages = TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation.Tiff.ToSinglePages(toAdd);

                            foreach (byte[] page in pages)
                            {
                                IImage image = SelectedDocument.CreateNewImage();
                                image.SetImageBytes(page, GetSaveProps());
                            }
                        }

                        // The stamped document returned by the service replaces the current
                        // selection before the next file is handled.
                        SelectedDocument = ServiceLocator.ImageManagementService.StampDocumentImage(SelectedCase, SelectedDocument);
                    }


                    // When the dialog is cancelled this code is skipped and the selection stays
                    // unchanged.
                    SelectedDocument = toUse;
                }
                finally
                {
                    ImageViewModel.IsBusy = false;
                    _importing = false;
                }
            }
            // The dialog is disposed on both the OK and the cancel paths.
            dlg.Dispose();
            dlg = null;
        }

        public ICommand ShowDocStatusCommand
        {
            get { return new DelegateCommand(ShowDocStatus); }
        }

        /// <summary>
        /// Shows the e-recording status of the selected document, refreshing the local status from
        /// the e-record first. Returns silently when no document is selected or the document has no
        /// e-record id.
        /// </summary>
        private void ShowDocStatus()
        {
            if (SelectedDocument == null || SelectedDocument.ERecordId.GetValueOrDefault() == 0)
            {
                return;
            }

            string message = "";
            ERecord er = ServiceLocator.ERecordService.ById(SelectedDocument.ERecordId.GetValueOrDefault());
            // A missing record still raises the document's state-change notification, and the
            // message names the id that was looked up.
            if (er == null)
            {
                message = "Cannot find E-Record data where ID = " + SelectedDocument.ERecordId.GetValueOrDefault();
                SelectedDocument.OnDocumentStateChange();
            }
            else
            {
                if (er.Status != SelectedDocument.ERecordStatus)
                {
                    // A new status of "recorded" saves and reloads the whole case, then returns
                    // without showing the status box.
                    if (er.Status.CompareValue() == "recorded")
                    {
                        _messageBoxService.Show("Document has been recorded, this Case will now reload to update recorded images", "Document Record - Refreshing Case");
                        Save();
                        ReLoad();

                        return;
                    }

                    // Any other new status is stored on the document before the message is built,
                    // so the message shows the updated value.
                    SelectedDocument.ERecordStatus = er.Status;
                    SelectedDocument.OnDocumentStateChange();
                }


                message = "E-Record Status = " + SelectedDocument.ERecordStatus;

                // The transaction id appears only when it is positive.
                if (er.TransactionId > (long)0)
                {
                    message += "\n\nTransaction ID = " + er.TransactionId;
                }

                if (SelectedDocument.ERecordStatus.CompareValue() == "recorded")
                {
                    // A missing record date formats as the default DateTime, which prints
                    // "01/01/0001".
                    message += "\n\nRecord Date = " + er.RecordDate.GetValueOrDefault().ToString("MM/dd/yyyy");

                    message += "\n\nClerk File Number = " + er.ClerkNumber;

                    message += "\n\nBook Type = " + er.BookType;


                    message += "\n\nBook = " + er.BookNumber;
                    message += "\n\nPage = " + er.PageNumber;
                }


                // Errors are appended only when the text is not empty.
                if (!er.Errors.IsEmpty())
                {
                    message += "\n\nErrors = " + er.Errors;
                }
            }

            _messageBoxService.Show(message, "E-Record Status");
        }


        /// <summary>
        /// Each read returns a new command that calls ERecord.
        /// </summary>
        public ICommand ERecordCommand
        {
            get { return new DelegateCommand(ERecord); }
        }
        #endregion



    }
}
