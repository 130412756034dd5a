/*
 * Runs a WPF receipt screen. It keeps the selected receipt, the case receipts of the current
 * Entity, the selected payment and fee, and lookup lists that are loaded once from ServiceLocator
 * on first read. Selection setters cascade: a new receipt clears the child selections, and the
 * getters then fall back to the first item of the new data. Navigation commands and the Closing
 * event call Save before leaving. The _selectingCaseReceipt flag is raised while change
 * notifications go out, so UpdateReceiptParty ignores binding refreshes and rewrites party data
 * only on real edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public partial class ReceiptViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Instance Variables

        /// <summary>
        /// Backing field for IsBusy; setting it to true also resets ProcessingMessage to its
        /// default text.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Cache of active receipt types, filled on the first read of ReceiptTypes and reused
        /// afterwards.
        /// </summary>
        private ObservableCollection<ReceiptType> _ReceiptTypes;
        /// <summary>
        /// Backing field for Entity. Whichever instance is held has its TheMessage event wired to
        /// DisplayMessage.
        /// </summary>
        private ReceiptPostParams _entity;
        private Receipt _selectedReceipt;
        private CaseReceipt _selectedCaseReceipt;
        /// <summary>
        /// True while Entity or SelectedCaseReceipt raise their notification bursts.
        /// UpdateReceiptParty returns at once while it is set, so refreshes caused by bindings do
        /// not overwrite receipt name and address fields.
        /// </summary>
        private bool _selectingCaseReceipt;
        private ObservableCollection<User> _users;
        private ReceiptPayment _selectedReceiptPayment;
        /// <summary>
        /// Set only while CheckAndCorrectReceiptPayment runs; its finally block clears it again.
        /// </summary>
        private bool _updatingPayment;
        /// <summary>
        /// Backing cache for the Setting property, built once from every setting the service
        /// returns.
        /// </summary>
        private Retriever _retriever;
        private ObservableCollection<PaymentType> _paymentTypes;
        private ObservableCollection<string> _states;
        private CaseReceiptFee _selectedCaseReceiptFee;
        private bool _postingReceipt;
        private PostDateOverride _postDateOverride;
        private Case _selectedCase;
        /// <summary>
        /// Default progress text. IsBusy restores it each time it turns on, so earlier "Saving i of
        /// n" text does not linger.
        /// </summary>
        private string _processingMessage = "Processing...";
        private ObservableCollection<CheckRequestType> _CheckRequestTypes;

        #endregion Instance Variables

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReceiptViewModel()
        {
            // In the designer no subscriptions are made, so the event lookups never run there.
            if (NavigationController.IsInDesignMode) return;

            // Subscribe to all events
            SubscribeToEvents();
        }

        /// <summary>
        /// The same two method groups are removed in UnSubscribeToEvents, so both methods must list
        /// the same handlers.
        /// </summary>
        public void SubscribeToEvents()
        {
            GetEvent<Closing>().Subscribe(Closing);
            GetEvent<OpenReceipt>().Subscribe(OpenReceipt);
        }

        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
            GetEvent<OpenReceipt>().Unsubscribe(OpenReceipt);
        }

        /// <summary>
        /// Save all data before the program shuts down
        /// </summary>
        /// <param name="value"></param>
        private void Closing(bool value)
        {
            Save();
        }

        private void ShowBusy(bool value)
        {
            IsBusy = value;
        }

        /// <summary>
        /// The change event is raised only when a handler is attached. Turning busy on also resets
        /// the message, but turning it off leaves the last message in place.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                if (_isBusy)
                {
                    ProcessingMessage = "Processing...";
                }
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property builds a new command object. The same holds for the other
        /// command properties.
        /// </summary>
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            Save();

            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }

        public void ShowMenu()
        {
            Save();

            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        /// <summary>
        /// The busy overlay is shown only when the case needs reloading. DoEvents lets it render
        /// before the blocking navigation, and the finally block clears it even if navigation
        /// throws.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
                Save();

                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    DoEvents();
                }

                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand ShowDetailCommand
        {
            get { return new SimpleDelegateCommand(ShowDetail); }
        }

        private void ShowDetail()
        {
            // Nothing happens without a selected case or while its Id is still 0. In those cases
            // Save is not called either.
            if (SelectedCase == null || SelectedCase.Id == 0) return;

            Save();

            IsBusy = true;
            DoEvents();

            // The workspace switch comes first, and only then is OpenCase published with the case
            // id.
            NavigationController.NavigateToWorkspace(Workspace.CaseDetail);

            GetEvent<OpenCase>().Publish(SelectedCase.Id);

            IsBusy = false;
        }

        #endregion

        #region SelectedReceiptType Property

        /// <summary>
        /// Returns Collapsed when no current case is loaded, so controls bound to it hide.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (!NavigationController.CurrentCaseLoaded)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ObservableCollection<ReceiptType> ReceiptTypes
        {
            get
            {
                if (_ReceiptTypes == null)
                {
                    // A null Active counts as inactive and a null Sequence sorts as 0. Types with
                    // Sequence null and 1 therefore come out null first, and ties are ordered by
                    // Description.
                    _ReceiptTypes = new ObservableCollection<ReceiptType>(
                        ServiceLocator.ReceiptTypeService.GetAll().Where(t => t.Active.GetValueOrDefault())
                            .OrderBy(t => t.Sequence.GetValueOrDefault()).ThenBy(t => t.Description));
                }

                return _ReceiptTypes;
            }
            set
            {
                _ReceiptTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReceiptTypes")); // INotifyPropertyChanged
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Persists the selected receipt and every case receipt of Entity. Nothing is written when
        /// no receipt is selected or when the receipt is already posted or voided.
        /// </summary>
        public void Save()
        {
            if (Entity == null || SelectedReceipt == null) return;

            if (SelectedReceipt.IsPosted() || SelectedReceipt.IsVoided())
            {
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();

                // The receipt header is written before the case receipts. Each case receipt is
                // then modified one at a time.
                ServiceLocator.ReceiptService.Modify(SelectedReceipt);

                // i and n drive the progress text. With three case receipts the label shows
                // "Saving 1 of 3" up to "Saving 3 of 3", and DoEvents repaints it after each step.
                long i = 0;
                long n = 0;
                if (Entity != null && Entity.CaseReceipts != null)
                {
                    n = Entity.CaseReceipts.Count;
                }
                foreach (CaseReceipt cr in Entity.CaseReceipts ?? Enumerable.Empty<CaseReceipt>())
                {
                    i++;
                    ProcessingMessage = $"Saving {i} of {n}";
                    DoEvents();
                    ServiceLocator.CaseReceiptService.Modify(cr);
                }

                // CheckToReloadCase runs only after every Modify call has returned without
                // throwing.
                CheckToReloadCase();
            }
            finally
            {
                // The finally block clears the busy state even when a Modify call throws, and the
                // exception still propagates to the caller.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Synchronously invokes an empty delegate at Background priority on the application
        /// dispatcher. Work queued above that priority, such as rendering, runs first, so busy and
        /// progress changes appear before long synchronous work continues.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        public bool IsReceiptSelected()
        {
            return ReceiptSelected;
        }

        public bool ReceiptSelected
        {
            get { return SelectedReceipt != null; }
        }

        #endregion

        /// <summary>
        /// The getter never returns null, because it creates an empty ReceiptPostParams on demand.
        /// The setter moves the message handler from the old instance to the new one, so progress
        /// messages from a replaced entity no longer reach ProcessingMessage.
        /// </summary>
        public ReceiptPostParams Entity
        {
            get
            {
                if (_entity == null)
                {
                    _entity = new ReceiptPostParams();
                    _entity.TheMessage += DisplayMessage;
                }

                return _entity;
            }
            set
            {
                if (_entity != null)
                {
                    try
                    {
                        // Any exception from removing the handler is swallowed, so replacing the
                        // entity always goes on.
                        _entity.TheMessage -= DisplayMessage;
                    }
                    catch
                    {
                    }
                }
                _entity = value;
                if (_entity != null)
                {
                    _entity.TheMessage += DisplayMessage;
                }
                if (PropertyChanged != null)
                {
                    // The flag is raised around the notifications so that UpdateReceiptParty, if
                    // triggered by the rebinding, makes no changes.
                    _selectingCaseReceipt = true;
                    PropertyChanged(this, new PropertyChangedEventArgs("Entity"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                    _selectingCaseReceipt = false;
                }
            }
        }

        #region Message

        /// <summary>
        /// Handler for TheMessage. It shows the text and pumps the dispatcher so the label updates
        /// during long entity operations.
        /// </summary>
        private void DisplayMessage(string message)
        {
            ProcessingMessage = message;
            DoEvents();
        }

        #endregion Message

        public Receipt SelectedReceipt
        {
            get { return _selectedReceipt; }
            set
            {
                _selectedReceipt = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceipt"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                }

                // Clearing the child selections makes their getters pick the first payment and
                // first case receipt of the new data on their next read.
                SelectedReceiptPayment = null;
                SelectedCaseReceipt = null;
                SelectedCaseReceiptFee = null;

                // Balances are recomputed after the selection has fully changed.
                UpdateReceiptBalanceAmounts();
            }
        }

        #region SelectedCaseReceipt Property

        public CaseReceipt SelectedCaseReceipt
        {
            get
            {
                // If nothing is chosen yet, the first case receipt of Entity becomes the
                // selection. No change event is raised for this default.
                if (_selectedCaseReceipt == null)
                {
                    if (Entity != null && 
                        Entity.CaseReceipts != null && 
                        Entity.CaseReceipts.Count > 0)
                    {
                        _selectedCaseReceipt = Entity.CaseReceipts.ElementAt(0);
                    }
                }
                return _selectedCaseReceipt;
            }
            set
            {
                _selectedCaseReceipt = value;
                // When no handler is attached, neither the notifications nor the SelectedCase sync
                // run.
                if (PropertyChanged != null)
                {
                    try
                    {
                        _selectingCaseReceipt = true;
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseReceipt"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CaseReceiptSelected"));
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptPayment"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceipt"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditReceipt"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedCase"));
                        PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ApplicantPayAuctionFromFundsEnabled"));
                        UpdateReceiptBalanceAmounts();
                    }
                    finally
                    {
                        // Runs even if a handler throws. SelectedCase follows the chosen case
                        // receipt's CaseObject, or becomes null when the selection is cleared.
                        if (_selectedCaseReceipt == null)
                        {
                            SelectedCase = null;
                        }
                        else
                        {
                            SelectedCase = _selectedCaseReceipt.CaseObject;
                        }
                        _selectingCaseReceipt = false;
                    }
                }
            }
        }

        public bool IsCaseReceiptSelected()
        {
            return CaseReceiptSelected;
        }

        /// <summary>
        /// Because the getter supplies a default, this is true whenever Entity has any case
        /// receipts, even before the user picks one.
        /// </summary>
        public bool CaseReceiptSelected
        {
            get { return SelectedCaseReceipt != null; }
        }

        #endregion

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Loaded once with every user the service returns. ShowCloseOutInfo uses it to
                    // find cashier names.
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                }

                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }

        public ICommand ShowCloseOutInfoCommand
        {
            get { return new DelegateCommand(ShowCloseOutInfo); }
        }

        private void ShowCloseOutInfo()
        {
            ShowCloseOutInfo(false);
        }

        /// <summary>
        /// Builds a multi-line summary of the payment's closeout. A CloseOutId of null or 0 means
        /// no closeout is assigned yet. When the flag is set, the text opens with a delete-refusal
        /// line.
        /// </summary>
        private void ShowCloseOutInfo(bool showdDeleteMessage)
        {
            if (SelectedReceiptPayment == null) return;

            if (SelectedReceiptPayment.CloseOutId.GetValueOrDefault() == 0)
            {
                _messageBoxService.Show("No Closeout record has been assigned yet.", "Closeout Not Assigned");
                return;
            }

            CloseOut co = ServiceLocator.CloseOutService.ById(SelectedReceiptPayment.CloseOutId.GetValueOrDefault());
            if (co == null)
            {
                _messageBoxService.Show("Closeout record could not be loaded.", "Closeout Cound Not be Loaded");
                return;
            }

            string msg = "";
            if (showdDeleteMessage)
            {
                msg += "Cannot Delete Payment, the closeout it is attached to has been reconciled.\n\n";
            }
            // A null date prints as the minimum DateTime, 01/01/0001, and a null sequence prints
            // as 0.
            msg += "Closeout Date: " + co.CloseoutDate.GetValueOrDefault().ToString("MM/dd/yyyy");
            User theCashier = Users.FirstOrDefault(t => t.Id == co.CashierUserId.GetValueOrDefault());
            if (theCashier == null)
            {
                // When the cashier id is not among the loaded Users, the raw id is shown instead
                // of a name.
                msg += "\n\nCashier Not Found ID=" + co.CashierUserId.GetValueOrDefault();
            }
            else
            {
                msg += "\n\nCashier: " + theCashier.FullName;
            }
            msg += "\n\nSequence: " + co.CloseoutSequence.GetValueOrDefault();
            // A null reconciled flag is reported as not reconciled.
            if (co.CashierReconciled.GetValueOrDefault())
            {
                msg += "\n\nCashier Reconciled";
            }
            else
            {
                msg += "\n\nNot Reconciled by Cashier";
            }
            if (co.SupervisorReconciled.GetValueOrDefault())
            {
                msg += "\n\nChief Cashier Reconciled";
            }
            else
            {
                msg += "\n\nNot Reconciled by Chief Cashier";
            }

            _messageBoxService.Show(msg, "Closeout Info (" + co.Id + ")");
        }

        #region SelectedReceiptPayment Property

        public ReceiptPayment SelectedReceiptPayment
        {
            get
            {
                if (_selectedReceiptPayment == null && 
                    SelectedReceipt != null && 
                    SelectedReceipt.ReceiptPayments != null && 
                    SelectedReceipt.ReceiptPayments.Count > 0)
                {
                    // The first payment is picked lazily here and repaired at once. The getter
                    // raises change events while it is being read, when a handler is attached.
                    _selectedReceiptPayment = SelectedReceipt.ReceiptPayments.ElementAt(0);
                    // If a correction is needed, it may save the payment through the service, so
                    // reading this property can write to the database for a posted receipt.
                    CheckAndCorrectReceiptPayment();
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NSFVisibility"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                }
                return _selectedReceiptPayment;
            }
            set
            {
                _selectedReceiptPayment = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptPayment"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseReceiptSelected"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
                    PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                    PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                }
                // Correction runs after the notifications. It acts only when the selected case
                // receipt's receipt is posted and has GL rows.
                CheckAndCorrectReceiptPayment();
            }
        }

        /// <summary>
        /// For a posted receipt, fills in a missing payment amount and payment type from the
        /// receipt's GL rows. It saves only when one of them changed, and it returns early when any
        /// link in the guard chain is missing.
        /// </summary>
        private void CheckAndCorrectReceiptPayment()
        {
            if (SelectedCaseReceipt == null || 
                SelectedCaseReceipt.Receipt == null || 
                SelectedCaseReceipt.Receipt.ReceiptGLs == null || 
                SelectedCaseReceipt.Receipt.ReceiptGLs.Count == 0 || 
                !SelectedCaseReceipt.Receipt.IsPosted() || 
                SelectedReceiptPayment == null)
            {
                return;
            }

            _updatingPayment = true;
            try
            {
                bool needToUpdate = false;

                // The amount is rebuilt by walking this payment's GL rows from the highest Id
                // down, summing until the first reverse entry. For example, rows Id 5 (30), Id 4
                // (20, reverse) and Id 3 (50) give 30. Only a positive total is applied.
                if (SelectedReceiptPayment.PaymentAmount.GetValueOrDefault() == 0)
                {
                    decimal z = 0;
                    foreach (ReceiptGL rgl in SelectedCaseReceipt.Receipt.ReceiptGLs.Where(t => t.ReceiptPaymentId.GetValueOrDefault() == SelectedReceiptPayment.Id).OrderByDescending(t => t.Id))
                    {
                        if (rgl.ReverseEntry.GetValueOrDefault()) break;
                        z += rgl.Amount.GetValueOrDefault();
                    }
                    if (z > 0)
                    {
                        SelectedReceiptPayment.PaymentAmount = z;
                        needToUpdate = true;
                    }
                }
                if (SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() == 0)
                {
                    // The type comes from the last matching row with a positive type, by list
                    // order rather than by Id.
                    ReceiptGL rGL = SelectedCaseReceipt.Receipt.ReceiptGLs.LastOrDefault(t => t.ReceiptPaymentId.GetValueOrDefault() == SelectedReceiptPayment.Id && t.PaymentTypeId.GetValueOrDefault() > 0);
                    if (rGL != null)
                    {
                        // The type is copied only if it exists in Singleton.PaymentTypes, so the
                        // payment never gets an unknown type id.
                        if (rGL.PaymentTypeId.GetValueOrDefault() > 0 && Singleton.PaymentTypes.Any(t => t.Id == rGL.PaymentTypeId.GetValueOrDefault()))
                        {
                            SelectedReceiptPayment.PaymentTypeId = rGL.PaymentTypeId.GetValueOrDefault();
                            needToUpdate = true;
                        }
                    }
                }
                if (needToUpdate)
                {
                    // The object returned by the service replaces the backing field directly,
                    // which skips the setter and so does not start another correction. The
                    // notifications are then raised by hand.
                    _selectedReceiptPayment = ServiceLocator.ReceiptPaymentService.ModifyAndUpdateDBCopy(SelectedReceiptPayment);
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedReceiptPayment"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CaseReceiptSelected"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanEditReceiptPayment"));
                        PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
                        PropertyChanged(this, new PropertyChangedEventArgs("NSFVisibility"));
                        PropertyChanged(this, new PropertyChangedEventArgs("UnNSFVisibility"));
                    }
                }
            }
            finally
            {
                _updatingPayment = false;
            }
        }

        #endregion

        public ICommand CheckReceiptFeeRowEditCompleteCommand
        {
            get { return new DelegateCommand(CheckReceiptFeeRowEditComplete); }
        }

        /// <summary>
        /// After a fee row edit, balances are refreshed. When the receipt note is still empty, it
        /// is filled with the matching case fee's description, trimmed and upper-cased. An existing
        /// note is never overwritten.
        /// </summary>
        private void CheckReceiptFeeRowEditComplete()
        {
            UpdateReceiptBalanceAmounts();

            if (SelectedCaseReceipt == null || SelectedCaseReceipt.Receipt == null || SelectedCaseReceiptFee == null)
            {
                return;
            }

            if (!SelectedCaseReceipt.Receipt.Note.IsEmpty())
            {
                return;
            }

            // Matching is by CaseFeeId. The first matching case fee wins, and if none matches the
            // note stays as it is.
            foreach (CaseFee cf in SelectedCase.CaseFees)
            {
                if (cf.Id == SelectedCaseReceiptFee.CaseFeeId)
                {
                    SelectedCaseReceipt.Receipt.Note = cf.Description.NullSafeTrim().ToUpper();
                    return;
                }
            }
        }

        public ICommand PaymentTypeChangedCommand
        {
            get { return new DelegateCommand(PaymentTypeChanged); }
        }

        /// <summary>
        /// Always re-raises PaymentIsOnLineCreditCard. When the payment is editable and has a
        /// positive type found in FeeCalculation.PaymentTypes, the payment takes that type's GL
        /// number.
        /// </summary>
        private void PaymentTypeChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("PaymentIsOnLineCreditCard"));
            }

            if (!CanEditReceiptPayment) return;
            if (SelectedReceiptPayment == null || SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault() <= 0) return;
            PaymentType pt = FeeCalculation.PaymentTypes.FirstOrDefault(t => t.Id == SelectedReceiptPayment.PaymentTypeId.GetValueOrDefault());
            if (pt == null) return;
            SelectedReceiptPayment.GLNumberId = pt.GLNumberId;
        }

        public ICommand UpdateReceiptPartyCommand
        {
            get { return new DelegateCommand(UpdateReceiptParty); }
        }

        /// <summary>
        /// Fills receipt name, address and party lookup id from a case party, then aligns the party
        /// on the other case receipts. It does nothing while _selectingCaseReceipt is set.
        /// </summary>
        private void UpdateReceiptParty()
        {
            if (_selectingCaseReceipt) return;

            // Without a case receipt, the name and address fields are blanked and the lookup id is
            // reset to 0.
            if(Entity.CaseReceipt == null)
            {
                Entity.Receipt.ReceiptName = "";
                Entity.Receipt.Address1 = "";
                Entity.Receipt.Address2 = "";
                Entity.Receipt.City = "";
                Entity.Receipt.State = "";
                Entity.Receipt.Zip = "";
                Entity.Receipt.PartyLookupId = 0;
                return;
            }

            // An explicit PartyId is preferred. If that party is not found in the case, or there
            // is none, the party is chosen by receipt type instead.
            if (Entity.CaseReceipt.PartyId.GetValueOrDefault(0) > 0)
            {
                // If several parties share the Id, the last one wins.
                Party party = Entity.CaseReceipt.CaseObject.Parties.LastOrDefault(t => t.Id == Entity.CaseReceipt.PartyId.GetValueOrDefault(0));
                if (party != null)
                {
                    SelectedCaseReceipt.Receipt.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.City = party.FirstCity.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.State = party.FirstState.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.Zip = party.FirstZip.NullSafeTrim().ToUpper();
                    SelectedCaseReceipt.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
                    UpdateOtherCaseParty(party, Entity.CaseReceipt.CaseObject.Id);
                }
                else
                {
                    SetPartyOnCases();
                }
            }
            else
            {
                SetPartyOnCases();
            }
        }

        /// <summary>
        /// Follows receipt, then receipt type, then party type, and returns 0 whenever a link is
        /// missing. The lookup uses the cached ReceiptTypes list, so a receipt whose type is
        /// inactive yields 0.
        /// </summary>
        private long GetPartyTypeForReceipt(Receipt r)
        {
            if (r == null || r.ReceiptTypeId.GetValueOrDefault() <= 0)
            {
                return 0;
            }

            ReceiptType rt = ReceiptTypes.FirstOrDefault(t => t.Id == r.ReceiptTypeId.GetValueOrDefault());
            if (rt == null || rt.Id <= 0)
            {
                return 0;
            }

            PartyType pt = ServiceLocator.PartyTypeService.ById(rt.PartyTypeId.GetValueOrDefault());
            if (pt == null)
            {
                return 0;
            }

            return pt.Id;
        }

        /// <summary>
        /// Picks the last party in the case whose type matches the receipt type's party type. It
        /// records that party's Id on the case receipt, copies its name and address, and propagates
        /// it. With no matching party, nothing changes.
        /// </summary>
        private void SetPartyOnCases()
        {
            long ptID = GetPartyTypeForReceipt(SelectedReceipt);

            if (ptID <= 0)
            {
                return;
            }

            Party party = Entity.CaseReceipt.CaseObject.Parties.LastOrDefault(t => t.PartyTypeId == ptID);
            if (party != null)
            {
                Entity.CaseReceipt.PartyId = party.Id;
                SelectedCaseReceipt.Receipt.ReceiptName = party.PartyName.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.Address1 = party.FirstAddress1.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.Address2 = party.FirstAddress2.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.City = party.FirstCity.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.State = party.FirstState.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.Zip = party.FirstZip.NullSafeTrim().ToUpper();
                SelectedCaseReceipt.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();
                UpdateOtherCaseParty(party, Entity.CaseReceipt.CaseObject.Id);
            }
        }

        /// <summary>
        /// Settings are read once and wrapped in a Retriever, which is then kept for reuse.
        /// </summary>
        private Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Retriever(ServiceLocator.SettingService.GetAll());
                }

                return _retriever;
            }
        }

        /// <summary>
        /// For each case receipt on a different case, sets PartyId to the first party that matches
        /// by lookup id, then by sheriff id, then by name. Each party is tested against all three
        /// in turn, so an earlier party that matches only by name beats a later one that matches by
        /// lookup id.
        /// </summary>
        private void UpdateOtherCaseParty(Party party, long caseId)
        {
            foreach (CaseReceipt cr in Entity.CaseReceipts)
            {
                if (cr.CaseObject.Id != caseId)
                {
                    foreach (Party p in cr.CaseObject.Parties)
                    {
                        // A lookup or sheriff id of 0 or null on the source party is never used as
                        // a match.
                        if (party.PartyLookupId.GetValueOrDefault() > 0 && p.PartyLookupId.GetValueOrDefault() == party.PartyLookupId.GetValueOrDefault())
                        {
                            cr.PartyId = p.Id;
                            break;
                        }
                        if (party.SheriffId.GetValueOrDefault() > 0 && p.SheriffId.GetValueOrDefault() == party.SheriffId.GetValueOrDefault())
                        {
                            cr.PartyId = p.Id;
                            break;
                        }
                        // Names are compared through CompareValue on both sides. A case with no
                        // matching party keeps its current PartyId.
                        if (party.PartyName.CompareValue() == p.PartyName.CompareValue())
                        {
                            cr.PartyId = p.Id;
                            break;
                        }
                    }
                }
            }
        }

        public ICommand AddReceiptCommand { get => new DelegateCommand(AddReceipt); }
    }
}
