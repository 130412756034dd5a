/*
 * Backs the auction results screen. It loads auction dates and the case rows for the chosen date,
 * and lets the user edit bids, deposits, bidder and new-owner details and the Struck, Resale, LOLA
 * and No Bids flags. Row edits live on the CaseAuctionDate objects and are written back by Save,
 * which runs before navigation, date changes and posting. Apply validates with ValidateCases, then
 * sends each unposted row to ApplyCase or one of the Apply*ToCase methods. IsBusy with DoEvents
 * shows progress, and Singleton.NeedToReloadCase is raised whenever the case open in the
 * current-case workspace is changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom.OnlineAuction;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using Application = System.Windows.Application;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    /// <summary>
    /// Raises its own PropertyChanged for each bound property by name. Most setters check for
    /// subscribers before raising, but the States, PaymentTypes and SelectedDate setters call the
    /// event directly.
    /// </summary>
    public class AuctionViewModel : ViewModelBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Created on first read of the Timer property, and then reused for every delayed action.
        /// </summary>
        private System.Windows.Forms.Timer _timer = null;
        /// <summary>
        /// The action the next timer tick will run. PerformDelayedAction overwrites it, so if two
        /// requests come before a tick, only the later action runs.
        /// </summary>
        private System.Action _timerAction;
        private bool _isBusy;
        private string _processingMessage = "Processing...";
        /// <summary>
        /// Guards _paymentGridLength so that PaymentGridSize reads the setting only once for this
        /// view model.
        /// </summary>
        private bool _gridSet = false;
        private GridLength _paymentGridLength;
        private ObservableCollection<string> _states;

        private ObservableCollection<PaymentType> _paymentTypes;

        private ObservableCollection<CaseAuctionDate> _cases;
        private CaseAuctionDate _selectedCase;

        private Payment _selectedPayment;

        private ObservableCollection<AuctionDate> _auctionDates;
        private AuctionDate _selectedDate;
        /// <summary>
        /// Settings retriever built on first use of the private Setting property.
        /// </summary>
        private Retriever _retriever;
        /// <summary>
        /// The posting-date choice from the last ContinuePost that returned true. Apply clears it
        /// before its loop and ApplyCase passes it into the receipt post.
        /// </summary>
        private PostDateOverride _lastDateOverrideUsed;

        /// <summary>
        /// In design mode no event subscription is made. At run time the view model listens for
        /// OpenAuctionScreen.
        /// </summary>
        public AuctionViewModel()
        {
            if (!NavigationController.IsInDesignMode)
                this.SubscribeToEvents();
        }
        public void SubscribeToEvents()
        {
            GetEvent<OpenAuctionScreen>().Subscribe(OpenDate);
        }

        /// <summary>
        /// Mirrors SubscribeToEvents by removing the same OpenDate handler.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<OpenAuctionScreen>().Unsubscribe(OpenDate);
        }

        /// <summary>
        /// Handles OpenAuctionScreen. It selects the published date, then schedules ReLoad on the
        /// next timer tick instead of running it inside the event call. The equality check stops a
        /// repeat publish of the same instance from raising SelectedDate again.
        /// </summary>
        private void OpenDate(AuctionDate ad)
        {
            if (SelectedDate != ad)
            {
                SelectedDate = ad;
            }

            this.PerformDelayedAction(this.ReLoad);
        }

        /// <summary>
        /// A one-shot Windows Forms timer with a 100 ms interval. TimerEvent stops it before
        /// running the action, so each Start leads to at most one run.
        /// </summary>
        public System.Windows.Forms.Timer Timer
        {
            get
            {
                if (_timer == null)
                {
                    _timer = new System.Windows.Forms.Timer();

                    _timer.Interval = 100;
                    _timer.Tick += this.TimerEvent;
                }

                return _timer;
            }
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            // The timer is stopped first, so the action runs once even if it takes longer than the
            // interval.
            Timer.Stop();

            _timerAction.Invoke();
        }

        /// <summary>
        /// Stores the action and starts the timer. The action then runs from the UI message loop
        /// about 100 ms later.
        /// </summary>
        private void PerformDelayedAction(Action action)
        {
            _timerAction = action;
            Timer.Start();
        }

        private void ShowBusy(bool value)
        {
            this.IsBusy = value;
        }

        /// <summary>
        /// The bound busy flag. Callers set it true before long work and clear it in finally
        /// blocks, usually calling DoEvents right after so the indicator is drawn before the work
        /// blocks the thread.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        /// <summary>
        /// Each command getter builds a new command object every time it is read. Each command
        /// wraps one method of this class.
        /// </summary>
        public ICommand ShowHomeCommand { get { return new SimpleDelegateCommand(ShowHome); } }
        /// <summary>
        /// Saves pending row edits before leaving the screen.
        /// </summary>
        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        public ICommand ShowMenuCommand { get { return new SimpleDelegateCommand(ShowMenu); } }
        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand { get { return new SimpleDelegateCommand(OpenCurrentCase); } }

        public bool AllowMultipleDepositPayments => Singleton.Setting.AllowMultipleDepositPayments;

        /// <summary>
        /// The payment column is 150 pixels wide when multiple deposit payments are allowed, and 0
        /// (hidden) otherwise. The value is computed on first read and cached, so a later change to
        /// the setting is not seen.
        /// </summary>
        public GridLength PaymentGridSize
        {
            get
            {
                if (!_gridSet)
                {
                    if (AllowMultipleDepositPayments)
                    {
                        _paymentGridLength = new GridLength(150);
                    }
                    else
                    {
                        _paymentGridLength = new GridLength(0);
                    }

                    _gridSet = true;
                }

                return _paymentGridLength;
            }
        }


        public ICommand LookupPartyCommand { get { return new DelegateCommand(LookupParty); } }

        /// <summary>
        /// Fills the bidder fields of the selected row from the party picker. It refuses when no
        /// row is selected or the row is posted. The picker is limited to the auction party type
        /// from settings. ClearParty blanks all seven bidder fields; PartySet copies trimmed,
        /// upper-cased values, except the phone, which is copied as-is.
        /// </summary>
        private void LookupParty()
        {
            if (SelectedCase == null)
            {
                _messageBoxService.Show("Please select a Case before attempting a lookup", "Case Not Selected");
                return;
            }

            if (SelectedCase.IsPosted())
            {
                _messageBoxService.Show("Cannot change Party, Case is Posted.", "Case is Posted");
                return;
            }

            var parms = new SelectPartyParams();

            var partyType = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(t =>
                    t.ProgramControl.CompareValue() == Setting.GeAuctionPartyType())
                ;
            parms.PartyTypeId = partyType.Id;

            parms = NavigationController.ShowSelectPartyWindow(parms);
            if (parms.ClearParty)
            {
                SelectedCase.BidderName = "";
                SelectedCase.BidderPhone = "";
                SelectedCase.BidderAddress1 = "";
                SelectedCase.BidderAddress2 = "";
                SelectedCase.BidderCity = "";
                SelectedCase.BidderState = "";
                SelectedCase.BidderZip = "";
            }
            else
            {
                if (parms.PartySet)
                {

                    SelectedCase.BidderName = parms.SelectedParty.PartyName.NullSafeTrim().ToUpper();
                    SelectedCase.BidderPhone = parms.SelectedParty.Phone;
                    SelectedCase.BidderAddress1 = parms.SelectedParty.Address1.NullSafeTrim().ToUpper();
                    SelectedCase.BidderAddress2 = parms.SelectedParty.Address2.NullSafeTrim().ToUpper();
                    SelectedCase.BidderCity = parms.SelectedParty.City.NullSafeTrim().ToUpper();
                    SelectedCase.BidderState = parms.SelectedParty.State.NullSafeTrim().ToUpper();
                    SelectedCase.BidderZip = parms.SelectedParty.Zip.NullSafeTrim().ToUpper();
                    // BidderAddress2 ends up holding the picked party's Id, replacing the address
                    // line copied just above. ApplyCase parses this value back with long.TryParse
                    // as the buyer's PartyLookupId.
                    SelectedCase.BidderAddress2 = parms.SelectedParty.Id.ToString();
                }
            }
        }

        /// <summary>
        /// Same flow as LookupParty, but it fills the new-owner fields and uses the "newowner"
        /// party type. NewOwnerAddress2 likewise ends up holding the picked party's Id, which
        /// ApplyCase parses as the new owner's lookup id.
        /// </summary>
        private void LookupNewOwner()
        {
            if (SelectedCase == null)
            {
                _messageBoxService.Show("Please select a Case before attempting a lookup", "Case Not Selected");
                return;
            }

            if (SelectedCase.IsPosted())
            {
                _messageBoxService.Show("Cannot change Party, Case is Posted.", "Case is Posted");
                return;
            }

            var parms = new SelectPartyParams();

            var partyType = ServiceLocator.PartyTypeService.GetAll().FirstOrDefault(t =>
                    t.ProgramControl.CompareValue() == "newowner")
                ;
            parms.PartyTypeId = partyType.Id;

            parms = NavigationController.ShowSelectPartyWindow(parms);
            if (parms.ClearParty)
            {
                SelectedCase.NewOwnerName = "";
                SelectedCase.NewOwnerPhone = "";
                SelectedCase.NewOwnerAddress1 = "";
                SelectedCase.NewOwnerAddress2 = "";
                SelectedCase.NewOwnerCity = "";
                SelectedCase.NewOwnerState = "";
                SelectedCase.NewOwnerZip = "";
            }
            else
            {
                if (parms.PartySet)
                {

                    SelectedCase.NewOwnerName = parms.SelectedParty.PartyName.NullSafeTrim().ToUpper();
                    SelectedCase.NewOwnerPhone = parms.SelectedParty.Phone;
                    SelectedCase.NewOwnerAddress1 = parms.SelectedParty.Address1.NullSafeTrim().ToUpper();
                    SelectedCase.NewOwnerAddress2 = parms.SelectedParty.Address2.NullSafeTrim().ToUpper();
                    SelectedCase.NewOwnerCity = parms.SelectedParty.City.NullSafeTrim().ToUpper();
                    SelectedCase.NewOwnerState = parms.SelectedParty.State.NullSafeTrim().ToUpper();
                    SelectedCase.NewOwnerZip = parms.SelectedParty.Zip.NullSafeTrim().ToUpper();
                    SelectedCase.NewOwnerAddress2 = parms.SelectedParty.Id.ToString();
                }
            }
        }

        /// <summary>
        /// Saves, then opens the current-case workspace. The busy indicator is shown only when
        /// Singleton.NeedToReloadCase is set. Save and the posting methods set that flag when they
        /// change the active case. The finally block clears the indicator either way.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
                this.Save();
                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    DoEvents();
                }

                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Loaded once from Singleton.GetStates and then cached.
        /// </summary>
        public ObservableCollection<string> States
        {
            get
            {
                if (_states == null)
                {
                    _states = Singleton.GetStates();
                }

                return _states;
            }

            set
            {
                _states = value;
                PropertyChanged(this, new PropertyChangedEventArgs("States"));
            }
        }

        public ICommand ShowDetailCommand { get { return new SimpleDelegateCommand(ShowDetail); } }
        /// <summary>
        /// Does nothing unless a row is selected with a nonzero CaseId and a non-empty StatusEx.
        /// Navigation happens before OpenCase is published, so the case-detail workspace is already
        /// active when the case id arrives.
        /// </summary>
        private void ShowDetail()
        {
            if (SelectedCase == null || SelectedCase.CaseId.GetValueOrDefault() == 0 || SelectedCase.StatusEx.IsEmpty())
                return;

            this.Save();

            IsBusy = true;
            DoEvents();

            NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
            this.GetEvent<OpenCase>().Publish(SelectedCase.CaseId.GetValueOrDefault());
            IsBusy = false;
        }

        /// <summary>
        /// Visible only while a current case is loaded. ReLoad raises this property's change
        /// notification so the binding re-reads it.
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

        public ICommand RefreshCommand { get { return new DelegateCommand(ReLoad); } }
        /// <summary>
        /// Rebuilds the date list and keeps the selection. Clearing _auctionDates and raising
        /// AuctionDates makes the binding read the getter again, which fetches fresh data. The new
        /// list holds new objects, so the old selection is matched by Id. If that date is gone,
        /// SelectedDate keeps the old object.
        /// </summary>
        public void ReLoad()
        {
            TraceLogging.LogInfo("ReLoadAuctionDate");
            try
            {
                this.IsBusy = true;
                var selected = this.SelectedDate;
                _auctionDates = null;
                
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AuctionDates"));

                if (selected != null)
                {
                    // Reading AuctionDates here triggers the fetch if no binding has done so yet.
                    foreach (var x in this.AuctionDates)
                    {
                        if (x.Id == selected.Id)
                        {
                            this.SelectedDate = x;
                            break;
                        }
                    }
                }

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CurrentCaseLoaded"));
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Keeps only types whose Active is set and true, sorted by Description, and caches them
        /// after the first read. AuctionDateChanged and ApplyCase use this list to map online
        /// auction PayType codes to payment type ids.
        /// </summary>
        public ObservableCollection<PaymentType> PaymentTypes
        {
            get
            {
                if (_paymentTypes == null)
                {
                    _paymentTypes =
                        new ObservableCollection<PaymentType>(ServiceLocator.PaymentTypeService.GetAll()
                            .Where(t => t.Active.HasValue && t.Active.Value).OrderBy(t => t.Description));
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
        /// Writes back every row of the loaded date that holds auction data, trimming and
        /// upper-casing the bidder and new-owner text first. Does nothing when no cases are loaded.
        /// </summary>
        public void Save()
        {
            try
            {
                if (Cases == null)
                {
                    return;
                }

                this.IsBusy = true;
                DoEvents();
                
                foreach (var c in Cases)
                {
                    // A row is skipped only when PaymentModified is false and none of these hold:
                    // deposit above 0, bid above 0, or Struck, Resale, LOLA or NoBids true. A null
                    // amount compared with 0 gives false, so it counts like 0. Example: deposit 0,
                    // bid null and all flags null is skipped; the same row with PaymentModified
                    // true is saved.
                    if (!c.PaymentModified && (c.TotalDeposit > 0 || c.BidderBid > 0 || c.Struck == true ||
                                               c.Resale == true || c.LOLA == true || c.NoBids == true) == false)
                    {
                        continue;
                    }

                    c.UpdateDepositPaymentBreakdown();

                    c.BidderName = c.BidderName.NullSafeTrim().ToUpper();
                    c.BidderPhone = c.BidderPhone.NullSafeTrim().ToUpper();
                    c.BidderAddress1 = c.BidderAddress1.NullSafeTrim().ToUpper();
                    c.BidderAddress2 = c.BidderAddress2.NullSafeTrim().ToUpper();
                    c.BidderCity = c.BidderCity.NullSafeTrim().ToUpper();
                    c.BidderState = c.BidderState.NullSafeTrim().ToUpper();
                    c.BidderZip = c.BidderZip.NullSafeTrim().ToUpper();

                    c.NewOwnerName = c.NewOwnerName.NullSafeTrim().ToUpper();
                    c.NewOwnerPhone = c.NewOwnerPhone.NullSafeTrim().ToUpper();
                    c.NewOwnerAddress1 = c.NewOwnerAddress1.NullSafeTrim().ToUpper();
                    c.NewOwnerAddress2 = c.NewOwnerAddress2.NullSafeTrim().ToUpper();
                    c.NewOwnerCity = c.NewOwnerCity.NullSafeTrim().ToUpper();
                    c.NewOwnerState = c.NewOwnerState.NullSafeTrim().ToUpper();
                    c.NewOwnerZip = c.NewOwnerZip.NullSafeTrim().ToUpper();

                    ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(c);
                    // When the saved row belongs to the case open in the current-case workspace,
                    // that workspace is told to reload it.
                    if (c.CaseObject.Id == Singleton.ActiveCaseId)
                    {
                        Singleton.NeedToReloadCase = true;
                    }
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Queues an empty delegate at Background priority and waits for it. The dispatcher runs
        /// pending work of higher priority first, such as layout and rendering, so a just-changed
        /// IsBusy or ProcessingMessage appears before the blocking work continues.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.ThreadStart(delegate { }));
        }

        public ICommand AuctionDateChangedCommand { get { return new DelegateCommand(AuctionDateChanged); } }
        /// <summary>
        /// Saves first because Cases still holds the previous date's rows at that point. It then
        /// loads the new date's rows, attaches each full case with its receipts, turns null bid and
        /// deposit into 0, and resolves payment types. With no selected date, Cases keeps the old
        /// rows.
        /// </summary>
        private void AuctionDateChanged()
        {
            Save();

            try
            {
                this.IsBusy = true;
                DoEvents();
                if (SelectedDate != null)
                {
                    Cases =
                        new ObservableCollection<CaseAuctionDate>(ServiceLocator.CaseManagementService
                            .GetCasesForAuction(SelectedDate.Id));

                    foreach (var c in Cases)
                    {
                        c.CaseObject =
                            ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(c.CaseId.GetValueOrDefault());
                        if (!c.BidderBid.HasValue)
                        {
                            c.BidderBid = 0;
                        }
                        if (!c.TotalDeposit.HasValue)
                        {
                            c.TotalDeposit = 0;
                        }

                        foreach (var pay in c.DepositPayments)
                        {
                            // A payment that came with only an online auction PayType code gets
                            // the id of the active payment type whose OnlineAuctionCode matches.
                            // With no match it stays 0, which ValidateCases rejects for high-bid
                            // rows.
                            if (pay.PaymentTypeId == 0 && !pay.PayType.IsEmpty())
                            {
                                var paymentType = PaymentTypes.FirstOrDefault(t =>
                                    t.OnlineAuctionCode.CompareValue() == pay.PayType.CompareValue());

                                pay.PaymentTypeId = paymentType != null ? paymentType.Id : 0;
                            }
                        }
                    }
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Setting Cases also raises CaseAuctionSelected, because that property depends on
        /// SelectedCase being set against the rows.
        /// </summary>
        public ObservableCollection<CaseAuctionDate> Cases
        {
            get => _cases;

            set
            {
                _cases = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Cases"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseAuctionSelected"));
                }
            }
        }

        /// <summary>
        /// Selecting a row makes sure it has at least one deposit payment, adding an empty Payment
        /// to the row's own list when it has none, and then selects the first payment. Clearing the
        /// selection also clears SelectedPayment.
        /// </summary>
        public CaseAuctionDate SelectedCase
        {
            get => _selectedCase;
            set
            {
                _selectedCase = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCase"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseAuctionSelected"));
                }

                if (_selectedCase == null)
                {
                    this.SelectedPayment = null;
                }
                else
                {
                    if (_selectedCase.DepositPayments.Count == 0)
                    {
                        _selectedCase.DepositPayments.Add(new Payment());
                    }

                    this.SelectedPayment = _selectedCase.DepositPayments[0];
                }
            }
        }

        /// <summary>
        /// True when a row is selected. The Cases and SelectedCase setters raise its change
        /// notification.
        /// </summary>
        public bool CaseAuctionSelected => SelectedCase != null;

        public Payment SelectedPayment
        {
            get => _selectedPayment;
            set
            {
                _selectedPayment = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedPayment"));
                }
            }
        }
        public ICommand AddPaymentCommand { get { return new DelegateCommand(AddPayment); } }
        /// <summary>
        /// Ignored when no row is selected or the row is posted. The new empty payment is added and
        /// selected, and the row is marked PaymentModified so Save writes it even with no other
        /// auction data.
        /// </summary>
        private void AddPayment()
        {
            if (SelectedCase == null)
            {
                return;
            }

            if (SelectedCase.IsPosted())
            {
                return;
            }

            var p = new Payment();
            SelectedCase.DepositPayments.Add(p);
            SelectedPayment = p;
            SelectedCase.PaymentModified = true;
        }

        public ICommand DeletePaymentCommand { get { return new DelegateCommand(DeletePayment); } }
        /// <summary>
        /// Needs a selected row that is not posted and a selected payment. After removal, the first
        /// remaining payment is selected, or none if the list is now empty. Unlike selecting a row,
        /// deleting can leave a row with no payments.
        /// </summary>
        private void DeletePayment()
        {
            if (SelectedCase == null)
            {
                return;
            }

            if (SelectedCase.IsPosted())
            {
                return;
            }

            if (SelectedPayment == null)
            {
                return;
            }

            SelectedCase.DepositPayments.Remove(SelectedPayment);
            SelectedPayment = null;

            if (SelectedCase.DepositPayments.Count > 0)
            {
                SelectedPayment = SelectedCase.DepositPayments[0];
            }

            SelectedCase.PaymentModified = true;
        }

        public ICommand UpdateDepositAmountCommand { get { return new DelegateCommand(UpdateDepositAmount); } }
        /// <summary>
        /// Recomputes the selected row's payment-based properties and marks PaymentModified so the
        /// next Save includes the row.
        /// </summary>
        private void UpdateDepositAmount()
        {
            if (SelectedCase == null)
            {
                return;
            }
            
            SelectedCase.UpdatePaymentProperties();
            SelectedCase.PaymentModified = true;
        }


        /// <summary>
        /// Fetched on first read and sorted newest sale date first. A date with no sale date is
        /// treated as DateTime.MinValue, so it sorts last. ReLoad clears this cache.
        /// </summary>
        public ObservableCollection<AuctionDate> AuctionDates
        {
            get
            {
                if (_auctionDates == null)
                {
                    _auctionDates = new ObservableCollection<AuctionDate>(ServiceLocator.AuctionDateService
                        .GetAllAndUpdateDBCopy().OrderByDescending(t => t.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue)));
                }

                return _auctionDates;
            }

            set
            {
                _auctionDates = value;
                if (PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AuctionDates"));

            }
        }

        /// <summary>
        /// The setter only raises the change. Loading that date's rows is done by
        /// AuctionDateChanged through its command.
        /// </summary>
        public AuctionDate SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedDate"));
            }
        }

        /// <summary>
        /// The can-execute check for ApplyCommand and ChangeSaleDateCommand. It is true only when
        /// Cases is loaded and not empty.
        /// </summary>
        public bool CasesExists()
        {
            return this.Cases != null && this.Cases.Count() > 0;
        }

        /// <summary>
        /// Works out the auction deposit for a given high bid. It builds a local Case with HighBid
        /// set and adds a new CaseFee for the fee whose program control is "auctiondeposit",
        /// checked by the fee calculation service. After UpdateFees it returns that fee's
        /// DisburseAmount.
        /// </summary>
        public decimal GetDepositAmount(decimal highbid)
        {
            decimal d = 0M;
            Case viewCase = new Case();
            viewCase.HighBid = highbid;
            CaseFee viewFee = CaseFee.CreateNew();
            viewFee.FeeId = ServiceLocator.FeeService.GetAll()
                .FirstOrDefault(t => t.ProgramControl.CompareValue() == "auctiondeposit").Id;
            ServiceLocator.FeeCalculationService.CheckCaseFee(viewFee);
            viewCase.AddFee(viewFee);
            viewCase.UpdateFees();
            
            d = viewFee.DisburseAmount;

            return d;
        }

        private bool ValidateCases()
        {
            // These flags record whether any row has something to post. checkResaleOrLOLA is also
            // set by No Bids rows.
            bool checkHighBid = false;
            bool checkStruck = false;
            bool checkResaleOrLOLA = false;

            foreach (var c in Cases)
            {
                if (c.Struck.GetValueOrDefault() && !c.IsPosted())
                {
                    checkStruck = true;

                    if (c.BidderBid > 0)
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber, "Cannot Enter Struck and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Resale.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and Resale on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber, "Cannot Enter Struck and Resale");
                        SelectedCase = c;
                        return false;
                    }


                    if (c.LOLA.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and LOLA on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber, "Cannot Enter Struck and LOLA");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.NoBids.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter No Bids and Struck on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter No Bids and Struck");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.CaseObject.PagesToRecord.GetValueOrDefault() <= 0)
                    {
                        _messageBoxService.Show(
                            $"# Pages to Record Missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing # Pages to Record");
                        SelectedCase = c;
                        return false;
                    }
                }

                if (c.Resale.GetValueOrDefault() && !c.IsPosted())
                {
                    checkResaleOrLOLA = true;

                    if (c.BidderBid > 0)
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Resale and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber, "Cannot Enter Resale and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Struck.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and Resale on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber, "Cannot Enter Struck and Resale");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.LOLA.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter LOLA and Resale on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Cannot Enter LOLA and Resale");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.NoBids.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter No Bids and Resale on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Cannot No Bids LOLA and Resale");
                        SelectedCase = c;
                        return false;
                    }
                }

                if (c.LOLA.GetValueOrDefault() && !c.IsPosted())
                {
                    checkResaleOrLOLA = true;

                    if (c.BidderBid > 0)
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter LOLA and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter LOLA and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Struck.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and LOLA on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Cannot Enter Struck and LOLA");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Resale.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter LOLA and Resale on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Cannot Enter LOLA and Resale");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.NoBids.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter LOLA and No Bids on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Cannot Enter LOLA and No Bids");
                        SelectedCase = c;
                        return false;
                    }
                }

                if (c.NoBids.GetValueOrDefault() && !c.IsPosted())
                {
                    checkResaleOrLOLA = true;

                    if (c.BidderBid > 0)
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter No Bids and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter No Bids and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Struck.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and No Bids on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter Struck and No Bids");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Resale.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter No Bids and Resale on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter No Bids and Resale");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.LOLA.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter LOLA and No Bids on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter LOLA and No Bids");
                        SelectedCase = c;
                        return false;
                    }
                }

                if (c.BidderBid > 0 && !c.IsPosted())
                {
                    checkHighBid = true;

                    if (c.Struck.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Struck and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter Struck and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.Resale.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter Resale and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter Resale and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.LOLA.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter LOLA and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter LOLA and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.NoBids.GetValueOrDefault())
                    {
                        _messageBoxService.Show(
                            $"Cannot Enter No Bids and High Bid Amount on {Singleton.Setting.CaseNumberLabel} " +
                            c.CaseObject.CaseNumber,
                            "Cannot Enter No Bids and High Bid Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.TotalDeposit.GetValueOrDefault() <= 0)
                    {
                        _messageBoxService.Show(
                            $"Deposit Missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing Deposit Amount");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.CaseObject.PagesToRecord.GetValueOrDefault() <= 0)
                    {

                        _messageBoxService.Show(
                            $"# Pages to Record Missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing # PAges to Record");
                        SelectedCase = c;
                        return false;
                    }

                    foreach (var pay in c.DepositPayments)
                    {
                        if (pay.PaymentTypeId == 0)
                        {
                            _messageBoxService.Show(
                                $"Payment Type Missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                                "Missing Payment Type");
                            SelectedCase = c;
                            return false;
                        }
                    }

                    if (c.BidderName.IsEmpty())
                    {
                        _messageBoxService.Show(
                            $"Bidder Name is missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing Bidder Info");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.BidderAddress1.IsEmpty())
                    {
                        _messageBoxService.Show(
                            $"Bidder Address is missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing Bidder Info");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.BidderCity.IsEmpty())
                    {
                        _messageBoxService.Show(
                            $"Bidder City is missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing Bidder Info");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.BidderState.IsEmpty())
                    {
                        _messageBoxService.Show(
                            $"Bidder State is missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing Bidder Info");
                        SelectedCase = c;
                        return false;
                    }

                    if (c.BidderZip.IsEmpty())
                    {
                        _messageBoxService.Show(
                            $"Bidder Zip is missing on {Singleton.Setting.CaseNumberLabel} " + c.CaseObject.CaseNumber,
                            "Missing Bidder Info");
                        SelectedCase = c;
                        return false;
                    }
                }
            }

            // Example: if every row is posted, or has no flag set and a bid of 0, all three flags
            // stay false, so the user is told there is nothing to process and the method returns
            // false.
            if (checkHighBid == false && checkStruck == false && checkResaleOrLOLA == false)
            {
                _messageBoxService.Show("There is nothing entered to process.", "Nothing To Process");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true right away when the user holds the right and forceOverride is false.
        /// Otherwise it shows the override window with rightDescription as the prompt, and the
        /// result depends on OverrideSucceeded. Passing forceOverride true makes even users with
        /// the right go through the window.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {
            if (!ServiceLocator.PermissionService.DoesHavePermission(right) || forceOverride)
            {
                var parms = new OverrideParams();
                parms.Permissions = right.ToString();
                parms.Prompt = rightDescription;

                NavigationController.ShowOverrideWindow(parms);
                if (!parms.OverrideSucceeded)
                {
                    return false;
                }
            }

            return true;
        }


        public ICommand ApplyCommand { get { return new DelegateCommand(Apply, CasesExists); } }
        /// <summary>
        /// Runs in this order: Save, then the location preference check, then ValidateCases, then
        /// the post permission check. A failure at any step stops before any row is posted. After
        /// that, each row is applied in turn while the progress text shows "Processing n of total".
        /// </summary>
        private void Apply()
        {
            if (this.Cases == null)
            {
                return;
            }

            Save();

            if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty())
            {
                _messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
                NavigationController.NavigateToWorkspace(Workspace.Preferences);
                return;
            }

            if (!ValidateCases())
            {
                return;
            }


            try
            {
                if (!HasPermision(RightConstants.Post_AntiqueAuctions, "Post Receipt"))
                {
                    return;
                }

                IsBusy = true;
                DoEvents();

                // Cleared before the loop. ContinuePost sets it only on the paths that return
                // true.
                _lastDateOverrideUsed = null;
                int totalCnt = (from c in Cases select c).Count();
                int currenItem = 0;
                foreach (var c in Cases)
                {
                    currenItem += 1;
                    ProcessingMessage = "Processing " + currenItem + " of " + totalCnt;
                    DoEvents();

                    // High-bid rows go through ApplyCase, which asks for a posting date. If the
                    // override is still null afterward, the loop returns at once. Rows posted
                    // before that stay posted, and the completion message is not shown.
                    if (c.BidderBid > 0 && !c.IsPosted())
                    {
                        ApplyCase(c);
                        if (_lastDateOverrideUsed == null)
                        {
                            // Post cancelled
                            return;
                        }
                    }

                    // These are separate ifs that each recheck IsPosted. ValidateCases has just
                    // made the five conditions exclusive on an unposted row, so for each row at
                    // most one of these branches runs.
                    if (c.Struck.GetValueOrDefault() && !c.IsPosted())
                    {
                        ApplyStruckToCase(c);
                    }

                    if (c.Resale.GetValueOrDefault() && !c.IsPosted())
                    {
                        ApplyResaleToCase(c);
                    }

                    if (c.LOLA.GetValueOrDefault() && !c.IsPosted())
                    {
                        ApplyLOLAToCase(c);
                    }

                    if (c.NoBids.GetValueOrDefault() && !c.IsPosted())
                    {
                        ApplyNoBidsToCase(c);
                    }

                    // Raised for every row, whether or not anything was applied to it.
                    c.OnStatusExChanged();
                }

                _messageBoxService.Show("All Auction Results have been entered", "Complete");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A private Retriever over all stored settings, built once. Inside this class the name
        /// Setting refers to this property, so calls like Setting.GetPickAccountingDate and
        /// Setting.GeAuctionPartyType go to the Retriever.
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
        /// Resale only marks the row POSTED. The case itself is not changed here.
        /// </summary>
        private void ApplyResaleToCase(CaseAuctionDate sr)
        {
            sr.Status = "POSTED";
            ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(sr);
        }

        /// <summary>
        /// Sets the case status to the "nobid" status when one exists with a positive Id. Depending
        /// on settings, it also runs the Struck action and copies the applicant party as the new
        /// owner. It then saves the case, flags a reload, and marks the row posted. If there is no
        /// applicant party, no new owner is added even when that setting is on.
        /// </summary>
        private void ApplyNoBidsToCase(CaseAuctionDate sr)
        {
            var statusObject =
                ServiceLocator.StatusService.GetAll()
                    .FirstOrDefault(t => t.ProgramControl.CompareValue() == "nobid");
            if (statusObject != null && statusObject.Id > 0)
            {
                sr.CaseObject.StatusId = statusObject.Id;
            }

            if (this.Setting.AddStruckFeesForNoBidAuctions)
            {
                ServiceLocator.CaseManagementService.PerformAction(sr.CaseObject, ActionProgramControls.Struck, false);
            }

            if (this.Setting.AddNewOwnerNoBidAuctions)
            {
                var newOwnerParty = Party.CreateNew();
                Party party = sr.CaseObject.PartyForApplicant;
                if (party != null)
                {
                    newOwnerParty.OnLineAuctionNumber = party.OnLineAuctionNumber;
                    newOwnerParty.BadCheck = party.BadCheck;
                    newOwnerParty.PartyTypeId = sr.CaseObject.PartyTypeForNewOwner;
                    newOwnerParty.PartyName = party.PartyName;
                    newOwnerParty.CareOf = party.CareOf;
                    newOwnerParty.Business = party.Business;
                    newOwnerParty.Phone = party.Phone;
                    newOwnerParty.Email = party.Email;
                    newOwnerParty.Fax = party.Fax;
                    newOwnerParty.Address1 = party.Address1;
                    newOwnerParty.Address2 = party.Address2;
                    newOwnerParty.City = party.City;
                    newOwnerParty.State = party.State;
                    newOwnerParty.Zip = party.Zip;
                    sr.CaseObject.Parties.Add(newOwnerParty);
                    // The copy's PartyAddress takes the applicant's first-address values, separate
                    // from the address fields copied onto the party itself.
                    var partyAddress = PartyAddress.CreateNew(sr.CaseObject);
                    newOwnerParty.PartyAddresses.Add(partyAddress);
                    partyAddress.Address1 = party.FirstAddress1;
                    partyAddress.Address2 = party.FirstAddress2;
                    partyAddress.City = party.FirstCity;
                    partyAddress.State = party.FirstState;
                    partyAddress.Zip = party.FirstZip;
                    partyAddress.Country = party.FirstCountry;
                }
            }

            // The case is saved before the row is marked POSTED, so if the save throws, the row
            // stays unposted.
            ServiceLocator.CaseManagementService.Save(sr.CaseObject);
            if (sr.CaseObject.Id == Singleton.ActiveCaseId)
            {
                Singleton.NeedToReloadCase = true;
            }

            sr.Status = "POSTED";
            ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(sr);
        }

        /// <summary>
        /// Sets the case status to the "landsavailable" status, saves the case, flags a reload if
        /// needed, then marks the row POSTED.
        /// </summary>
        private void ApplyLOLAToCase(CaseAuctionDate sr)
        {
            var statusObject =
                ServiceLocator.StatusService.GetAll()
                    .FirstOrDefault(t => t.ProgramControl.CompareValue() == "landsavailable");
            sr.CaseObject.StatusId = statusObject.Id;

            ServiceLocator.CaseManagementService.Save(sr.CaseObject);
            if (sr.CaseObject.Id == Singleton.ActiveCaseId)
            {
                Singleton.NeedToReloadCase = true;
            }

            sr.Status = "POSTED";
            ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(sr);
        }

        /// <summary>
        /// Sets the "sold" status before running the Struck action on the case. It then saves the
        /// case, flags a reload if needed, and marks the row POSTED.
        /// </summary>
        private void ApplyStruckToCase(CaseAuctionDate sr)
        {
            var statusObject =
                ServiceLocator.StatusService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "sold");
            sr.CaseObject.StatusId = statusObject.Id;
            ServiceLocator.CaseManagementService.PerformAction(sr.CaseObject, ActionProgramControls.Struck, false);
            ServiceLocator.CaseManagementService.Save(sr.CaseObject);
            if (sr.CaseObject.Id == Singleton.ActiveCaseId)
            {
                Singleton.NeedToReloadCase = true;
            }

            sr.Status = "POSTED";
            ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(sr);
        }

        /// <summary>
        /// A convenience overload that passes a new, empty Receipt. ApplyCase uses it, so the
        /// receipt's cashier dates are unset and do not preset OriginalDate.
        /// </summary>
        public bool ContinuePost()
        {
            ReceiptPostParams parms = new ReceiptPostParams();
            parms.Receipt = new Receipt();
            return this.ContinuePost(parms);
        }

        /// <summary>
        /// Decides the posting-date override from the pick-accounting-date setting. For values 1
        /// and 3 the right is required, with a supervisor override allowed; a denial or a cancelled
        /// window returns false. For values 2 and 4 the date window is offered only to users who
        /// already hold the right, and others go on with no override. Any other value ends in a
        /// not-overridden PostDateOverride and true. Every true result is also stored in
        /// _lastDateOverrideUsed.
        /// </summary>
        public bool ContinuePost(ReceiptPostParams entity)
        {
            entity.PostDateOverride = null;
            if (Setting.GetPickAccountingDate() == 1 || Setting.GetPickAccountingDate() == 3)
            {
                if (HasPermision(RightConstants.PickAccountingDate, "Pick Accounting Date"))
                {
                    SelectGLDateParams parms = SelectGLDateParams.CreateNew();
                    parms.PickAccountingDateSetting = this.Setting.GetPickAccountingDate();
                    parms.OriginalCashierID = entity.Receipt.CashierByUserId.GetValueOrDefault();
                    // Presets OriginalDate. Post uses PriorCashierDate; Void and PostFuture use
                    // CashierDate. Either is used only when it holds something other than
                    // DateTime.MinValue.
                    switch (entity.GLOperation)
                    {
                        case ReceiptGLOperation.Post:

                            if (entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.Receipt.PriorCashierDate.GetValueOrDefault();
                            }

                            break;
                        case ReceiptGLOperation.Void:
                        case ReceiptGLOperation.PostFuture:
                            if (entity.Receipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.Receipt.CashierDate.GetValueOrDefault();
                            }

                            break;
                    }

                    parms.Message = "Select Posting Date";
                    // When the parameters report no options, the window is skipped and posting
                    // goes on with no override.
                    if (parms.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        _lastDateOverrideUsed = entity.PostDateOverride;
                        return true;
                    }

                    parms = NavigationController.ShowSelectGLDateWindow(parms);
                    // A false DateSet means the user cancelled the window, which stops the post.
                    // Otherwise the chosen date and cashier are recorded.
                    if (!parms.DateSet)
                    {
                        return false;
                    }

                    entity.PostDateOverride = PostDateOverride.CreateNew(parms.Date, parms.CashierID, parms.DateSet);
                }
                else
                {
                    return false;
                }
            }

            if (Setting.GetPickAccountingDate() == 2 || Setting.GetPickAccountingDate() == 4)
            {
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.PickAccountingDate))
                {
                    SelectGLDateParams parms = SelectGLDateParams.CreateNew();
                    parms.PickAccountingDateSetting = this.Setting.GetPickAccountingDate();
                    parms.OriginalCashierID = entity.Receipt.CashierByUserId.GetValueOrDefault();
                    switch (entity.GLOperation)
                    {
                        case ReceiptGLOperation.Post:
                            if (entity.Receipt.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.Receipt.PriorCashierDate.GetValueOrDefault();
                            }

                            break;
                        case ReceiptGLOperation.Void:
                        case ReceiptGLOperation.PostFuture:
                            if (entity.Receipt.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.Receipt.CashierDate.GetValueOrDefault();
                            }

                            break;
                    }

                    parms.Message = "Select Posting Date";
                    if (parms.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        _lastDateOverrideUsed = entity.PostDateOverride;
                        return true;
                    }

                    parms = NavigationController.ShowSelectGLDateWindow(parms);
                    if (!parms.DateSet)
                    {
                        return false;
                    }

                    entity.PostDateOverride = PostDateOverride.CreateNew(parms.Date, parms.CashierID, parms.DateSet);
                }
            }

            // Reached with null when no setting branch made a choice, for example value 2 or 4 for
            // a user without the right.
            if (entity.PostDateOverride == null)
            {
                entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
            }

            _lastDateOverrideUsed = entity.PostDateOverride;
            return true;
        }

        /// <summary>
        /// Returns the lookup only when the service gives back an object whose Id equals the
        /// requested id; otherwise returns null.
        /// </summary>
        private PartyLookup GetPartyLookup(long partyLookupId)
        {
            var obj = ServiceLocator.PartyLookupService.ById(partyLookupId);
            if (obj != null && obj.Id == partyLookupId)
                return obj;

            return null;
        }

        /// <summary>
        /// Uses the same id-match rule as GetPartyLookup and returns the trimmed online auction
        /// number, or an empty string when there is no match.
        /// </summary>
        private string GetOnLineAuctionNumber(long partyLookupId)
        {
            var result = "";
            var obj = ServiceLocator.PartyLookupService.ById(partyLookupId);
            if (obj != null && obj.Id == partyLookupId)
                return obj.OnLineAuctionNumber.NullSafeTrim();

            return result;
        }

        public ICommand ShowPartyLookupAdminCommand { get { return new DelegateCommand(ShowPartyLookupAdmin); } }
        /// <summary>
        /// Saves before opening the party lookup admin workspace.
        /// </summary>
        private void ShowPartyLookupAdmin()
        {
            this.Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin_PartyLookup);
        }

        /// <summary>
        /// The progress text shown with the busy indicator. Apply sets it to "Processing n of
        /// total" as it goes.
        /// </summary>
        public string ProcessingMessage
        {
            get { return _processingMessage; }
            set
            {
                _processingMessage = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ProcessingMessage"));
                }
            }
        }

        /// <summary>
        /// Posts one high-bid row. The steps run in order: posting date, buyer party, optional
        /// new-owner party, high bid on the case, splitting the deposit across fees, then building
        /// and processing the receipt. The row is marked POSTED at the end. If ContinuePost returns
        /// false, it returns without changing anything.
        /// </summary>
        private void ApplyCase(CaseAuctionDate sr)
        {
            if (!ContinuePost())
            {
                return;
            }

            // Buyer party
            long partyTypeId = 0;
            partyTypeId = ServiceLocator.PartyTypeService.GetAll()
                .FirstOrDefault(t => t.ProgramControl.CompareValue() == this.Setting.GeAuctionPartyType()).Id;
            if (partyTypeId <= 0)
            {
                _messageBoxService.Show("Auction Party Type Setting incorrect", "Invalid Setting");
                return;
            }

            Party party = Party.CreateNew();
            long longValue = 0;
            // BidderAddress2 holds the lookup id written by LookupParty. When it does not parse,
            // longValue becomes 0. A matching lookup supplies the bad-check flag and the online
            // auction number.
            long.TryParse(sr.BidderAddress2, out longValue);
            party.PartyLookupId = longValue;
            var p = GetPartyLookup(longValue);
            if (p != null)
            {
                party.BadCheck = p.BadCheck;
                party.OnLineAuctionNumber = p.OnLineAuctionNumber.NullSafeTrim();
            }

            // BidderAddress2 is not copied as an address line, either to the party or to its
            // PartyAddress; it is only used as the lookup id.
            party.PartyTypeId = partyTypeId;
            party.PartyName = sr.BidderName;
            party.Phone = sr.BidderPhone;
            party.Address1 = sr.BidderAddress1;
            party.City = sr.BidderCity;
            party.State = sr.BidderState;
            party.Zip = sr.BidderZip;

            sr.CaseObject.Parties.Add(party);
            var partyAddress = PartyAddress.CreateNew(sr.CaseObject);
            party.PartyAddresses.Add(partyAddress);
            partyAddress.Address1 = sr.BidderAddress1;
            partyAddress.City = sr.BidderCity;
            partyAddress.State = sr.BidderState;
            partyAddress.Zip = sr.BidderZip;

            if (!sr.NewOwnerName.IsEmpty())
            {
                var newOwnerParty = Party.CreateNew();
                longValue = 0;
                // NewOwnerAddress2 carries the new-owner lookup id. PartyTypeId gets the
                // "newowner" party type id.
                long.TryParse(sr.NewOwnerAddress2, out longValue);
                newOwnerParty.PartyLookupId = longValue;
                newOwnerParty.PartyTypeId = ServiceLocator.PartyTypeService.GetAll()
                    .FirstOrDefault(t => t.ProgramControl.CompareValue() == "newowner").Id;
                newOwnerParty.PartyName = sr.NewOwnerName;
                newOwnerParty.Phone = sr.NewOwnerPhone;
                newOwnerParty.Address1 = sr.NewOwnerAddress1;
                newOwnerParty.City = sr.NewOwnerCity;
                newOwnerParty.State = sr.NewOwnerState;
                newOwnerParty.Zip = sr.NewOwnerZip;
                sr.CaseObject.Parties.Add(newOwnerParty);
                var newOwnerPartyAddress = PartyAddress.CreateNew(sr.CaseObject);
                newOwnerParty.PartyAddresses.Add(newOwnerPartyAddress);
                newOwnerPartyAddress.Address1 = sr.NewOwnerAddress1;
                newOwnerPartyAddress.City = sr.NewOwnerCity;
                newOwnerPartyAddress.State = sr.NewOwnerState;
                newOwnerPartyAddress.Zip = sr.NewOwnerZip;
            }

            // The fee amounts below are read after SetHighBid has been applied to the case.
            ServiceLocator.CaseManagementService.SetHighBid(sr.CaseObject, sr.BidderBid.GetValueOrDefault());

            // auctionDepositAmount is what is still owed on the auction deposit and auction
            // payment fees together. combinedSurplus is the sum still owed on the surplus clerk
            // and surplus mail fees.
            var auctionDepositAmount = sr.CaseObject.AmountLeftToDisburse("auctiondeposit") +
                                       sr.CaseObject.AmountLeftToDisburse("auctionpayment");

            var surplusClerkFeeAmount = sr.CaseObject.AmountLeftToDisburse("SurplusClerkFee");
            var surplusMailFeeAmount = sr.CaseObject.AmountLeftToDisburse("SurplusMailFee");
            var combinedSurplus = surplusClerkFeeAmount + surplusMailFeeAmount;

            decimal extraAmount = 0;
            decimal extraAfterSurplusFee = 0;
            CaseFee surplusClerkFee = sr.CaseObject.GetCaseFeeByProgramControl("SurplusClerkFee");
            CaseFee surplusMailFee = sr.CaseObject.GetCaseFeeByProgramControl("SurplusMailFee");

            CaseFee partialClerkFee = null;
            CaseFee partialMailFee = null;

            List<CaseFee> auctionFeesToPay = new List<CaseFee>();

            // Fees change only when the entered deposit differs from what is left on the auction
            // deposit fee. A deposit above the deposit-plus-payment total sets the deposit fee to
            // that total, and the excess goes to the surplus fees and then to later fees.
            // Otherwise the deposit fee is set to the entered amount.
            if ((sr.TotalDeposit ?? 0) != sr.CaseObject.AmountLeftToDisburse("auctiondeposit"))
            {

                if ((sr.TotalDeposit ?? 0) > auctionDepositAmount)
                {
                    sr.CaseObject.UpdateFee("auctionDeposit", auctionDepositAmount);
                    extraAmount = (sr.TotalDeposit ?? 0) - auctionDepositAmount;

                    if (extraAmount > combinedSurplus)
                    {
                        extraAfterSurplusFee = extraAmount - combinedSurplus;
                    }

                    if (extraAmount > 0)
                    {
                        // Example: extra 100, clerk 60, mail 50, so combined is 110. Since 100 is
                        // not below 60, the mail fee is split: a new mail fee gets 110 − 100 = 10
                        // and the original keeps 100 − 60 = 40. With extra 30, the clerk fee is
                        // split instead: the new clerk fee gets 30 and the original keeps 30. With
                        // extra exactly 60, nothing is split, because 60 − 60 is not above 0.
                        if (extraAmount < combinedSurplus)
                        {
                            if (extraAmount < surplusClerkFeeAmount && surplusClerkFee != null)
                            {
                                partialClerkFee = this.AddCaseFee(sr.CaseObject, "SurplusClerkFee");
                                partialClerkFee.QuantityTotal = surplusClerkFeeAmount - extraAmount;
                                surplusClerkFee.QuantityTotal = extraAmount;
                            }
                            else
                            {
                                if (surplusMailFee != null)
                                {
                                    if ((extraAmount - surplusClerkFeeAmount) > 0)
                                    {
                                        partialMailFee = this.AddCaseFee(sr.CaseObject, "SurplusMailFee");
                                        partialMailFee.QuantityTotal = combinedSurplus - extraAmount;
                                        surplusMailFee.QuantityTotal = extraAmount - surplusClerkFeeAmount;
                                    }
                                }
                            }
                        }
                        else if (extraAfterSurplusFee > 0)
                        {
                            // Sort case fees by overall order, skipping the hard coded definitions
                            var orderingRoot = ServiceLocator.ActionHeaderService.GetAll()
                                .FirstOrDefault(t => t.ProgramControl.CompareValue() == "afterauction");
                            // Excess beyond both surplus fees is spread over the unpaid fees
                            // listed under the "afterauction" action header, in Sequence order.
                            // The deposit, payment and surplus fees are skipped. When the extra
                            // equals the combined surplus exactly, neither this branch nor the one
                            // above changes any fee.
                            if (orderingRoot != null)
                            {

                                foreach (var detail in orderingRoot.ActionDetails.OrderBy(t => t.Sequence.GetValueOrDefault()))
                                {
                                    var fee = FeeCalculation.Fees.FirstOrDefault(t => t.Id == detail.FeeId.GetValueOrDefault());
                                    if (fee != null)
                                    {
                                        var programControl = fee.ProgramControl.CompareValue();
                                        if (programControl != "auctiondeposit" && programControl != "auctionpayment" && programControl != "surplusclerkfee" && programControl != "surplusmailfee")
                                        {
                                            var caseFee = sr.CaseObject.GetCaseFeeByFeeIdThatHasNotBeenPaid(fee.Id);
                                            if (caseFee != null)
                                            {
                                                // A fee that owes more than the remaining excess is
                                                // split. A new fee with the same program control
                                                // takes the difference, and the original keeps
                                                // exactly the remaining excess. Example: remaining
                                                // 25 and the fee owes 40, so the new fee gets 15,
                                                // the original is set to 25, and if it then reports
                                                // 25 left, the remainder reaches 0 and the loop
                                                // stops.
                                                if (caseFee.AmountLeftToDisburse(true) > extraAfterSurplusFee)
                                                {
                                                    var newFee = this.AddCaseFee(sr.CaseObject, fee.ProgramControl);
                                                    newFee.QuantityTotal = caseFee.AmountLeftToDisburse(true) - extraAfterSurplusFee;
                                                    caseFee.QuantityTotal = extraAfterSurplusFee;
                                                }

                                                auctionFeesToPay.Add(caseFee);
                                                extraAfterSurplusFee -= caseFee.AmountLeftToDisburse(true);
                                            }
                                        }
                                    }

                                    if (extraAfterSurplusFee <= 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    sr.CaseObject.UpdateFee("auctionDeposit", sr.TotalDeposit.GetValueOrDefault());
                }
                // Recalculates the case fees after the quantity changes above and before the
                // receipt is built.
                sr.CaseObject.UpdateFees();
            }

            // A receipt of type "buyerauctiondeposit", linked to this row's case.
            Receipt r = ServiceLocator.CaseManagementService.CreateReceipt();

            r.ReceiptTypeId = ServiceLocator.ReceiptTypeService.GetAll()
                .FirstOrDefault(t => t.ProgramControl.CompareValue() == "buyerauctiondeposit").Id;

            CaseReceipt cr = ServiceLocator.CaseManagementService.CreateCaseReceipt(sr.CaseObject, r);

            decimal totalAmount = 0;

            // The receipt's fee lines follow the split above. Extra up to the clerk amount adds
            // only the clerk fee. Extra between the clerk amount and the combined surplus adds
            // both surplus fees. Extra of at least the combined surplus adds whichever surplus
            // fees exist plus the gathered after-auction fees. With no extra, no fee lines are
            // added here.
            if (extraAmount > 0)
            {
                if (extraAmount < combinedSurplus)
                {
                    if (extraAmount <= surplusClerkFeeAmount && surplusClerkFee != null)
                    {
                        this.AddFeeToReceipt(cr, surplusClerkFee);
                        totalAmount = surplusClerkFee.AmountLeftToDisburse(true);
                    }
                    else
                    {
                        if (surplusMailFee != null)
                        {
                            if ((extraAmount - surplusClerkFeeAmount) > 0)
                            {
                                if (surplusClerkFee != null)
                                    this.AddFeeToReceipt(cr, surplusClerkFee);
                                this.AddFeeToReceipt(cr, surplusMailFee);
                                totalAmount = surplusClerkFeeAmount + surplusMailFee.AmountLeftToDisburse(true);
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the extra is at least the combined surplus. Either surplus fee
                    // may be absent here.
                    if (surplusClerkFee != null)
                        this.AddFeeToReceipt(cr, surplusClerkFee);
                    if (surplusMailFee != null)
                        this.AddFeeToReceipt(cr, surplusMailFee);
                    totalAmount = (surplusClerkFee?.AmountLeftToDisburse(true) ?? 0) + (surplusMailFee?.AmountLeftToDisburse(true) ?? 0);
                    foreach (var cf in auctionFeesToPay)
                    {
                        this.AddFeeToReceipt(cr, cf);
                        totalAmount += cf.AmountLeftToDisburse(true);
                    }
                }
            }

            // The receipt's payer is the buyer party and the buyer's PartyAddress, so Address2
            // comes from that address object.
            cr.PartyId = party.Id;
            cr.Receipt.ReceiptName = party.PartyName;
            cr.Receipt.Address1 = partyAddress.Address1;
            cr.Receipt.Address2 = partyAddress.Address2;
            cr.Receipt.City = partyAddress.City;
            cr.Receipt.State = partyAddress.State;
            cr.Receipt.Zip = partyAddress.Zip;
            cr.Receipt.PartyLookupId = party.PartyLookupId.GetValueOrDefault();

            ReceiptPayment payment;
            // Each deposit payment becomes a receipt payment carrying its amount, type and AuthNum
            // as the reference. A zero type is resolved again from the PayType code, and stays 0
            // when no active type matches.
            foreach (var pay in sr.DepositPayments)
            {
                payment = ReceiptPayment.CreateNew();
                payment.PaymentAmount = pay.Amount;
                payment.PaymentTypeId = pay.PaymentTypeId;
                if (payment.PaymentTypeId == 0 && !pay.PayType.IsEmpty())
                {
                    payment.PaymentTypeId = PaymentTypes.FirstOrDefault(t =>
                            t.OnlineAuctionCode.CompareValue() == pay.PayType.CompareValue())
                        ?.Id ?? 0;
                }

                payment.ReferenceNumber = pay.AuthNum;
                r.ReceiptPayments.Add(payment);
            }

            // The post carries the user's location, the logged-in user, the Post operation, this
            // single case, and the date override chosen by ContinuePost.
            ReceiptPostParams postParams = new ReceiptPostParams();
            postParams.Location = ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
            postParams.Receipt = r;
            postParams.LoggedInUser = ConnectionSingleton.Instance.ActiveConnection.UserID;
            postParams.GLOperation = ReceiptGLOperation.Post;

            postParams.Cases.Add(sr.CaseObject);
            postParams.PostDateOverride = this._lastDateOverrideUsed;
            try
            {
                ServiceLocator.CaseManagementService.ProcessReceipt(postParams);
            }
            catch (Exception ex)
            {
                // When processing fails, the data is reloaded. If the reload itself throws, the
                // failure is logged, the user is told, and the application shuts down. Otherwise
                // the original exception is thrown again, which ends Apply's loop with this row
                // not marked POSTED.
                try
                {
                    this.ReLoad();
                }
                catch (Exception ex1)
                {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + ex1.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }

                throw ex;
            }

            // Reached only after the receipt was processed without an exception.
            if (sr.CaseObject.Id == Singleton.ActiveCaseId)
            {
                Singleton.NeedToReloadCase = true;
            }

            sr.Status = "POSTED";
            ServiceLocator.CaseAuctionDateService.ModifyAndUpdateDBCopy(sr);
        }

        /// <summary>
        /// Creates a CaseFee for the first Fee whose program control matches, copying the fee's Id
        /// and Sequence. The fee calculation service checks it before it is added to the case.
        /// ApplyCase uses it to hold amounts split off from an existing fee.
        /// </summary>
        private CaseFee AddCaseFee(Case caseItem, string programcontrol)
        {
            Fee feeObject = ServiceLocator.FeeService.GetAll().FirstOrDefault(t =>
                t.ProgramControl.CompareValue() == programcontrol.CompareValue());
            CaseFee f = null;
            f = CaseFee.CreateNew();
            f.FeeId = feeObject.Id;
            f.Sequence = feeObject.Sequence;
            ServiceLocator.FeeCalculationService.CheckCaseFee(f);
            caseItem.AddFee(f);
            return f;
        }

        /// <summary>
        /// Links the receipt to a case fee by CaseFee Id only. Amounts are not copied here.
        /// </summary>
        private void AddFeeToReceipt(CaseReceipt cr, CaseFee caseFee)
        {
            var cf = new CaseReceiptFee();
            cf.CaseFeeId = caseFee.Id;
            cr.CaseReceiptFees.Add(cf);
        }

        public ICommand ChangeSaleDateCommand { get { return new DelegateCommand(ChangeSaleDate, CasesExists); } }
        /// <summary>
        /// Saves, then asks for a new sale date, with no clear option offered. For each row with a
        /// case id, it opens that case in the detail workspace and publishes UpdateAuctionDateEvent
        /// with BatchMode set. Whatever handles that event for the open case does the rescheduling.
        /// Afterward it returns to this screen and selects the new date from the cached
        /// AuctionDates, or null if that date is not in the list.
        /// </summary>
        private void ChangeSaleDate()
        {
            Save();

            var parms = new SelectAuctionDateParams();
            parms.ClearVisible = false;
            parms.Message = "Reschedule Cases for new Sale Date:";
            parms = NavigationController.ShowSelectAuctionDateWindow(parms);
            if (parms.DateSet)
            {
                try
                {
                    this.IsBusy = true;
                    DoEvents();
                    parms.BatchMode = true;
                    foreach (var c in Cases.Where(t => t.CaseId.GetValueOrDefault() > 0))
                    {
                        NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                        this.GetEvent<OpenCase>().Publish(c.CaseId.GetValueOrDefault());
                        this.GetEvent<UpdateAuctionDateEvent>().Publish(parms);
                    }

                    NavigationController.NavigateToWorkspace(Workspace.Auction);
                    SelectedDate = AuctionDates.FirstOrDefault(t => t.Id == parms.Date.Id);
                    _messageBoxService.Show("Reschedule Update Complete", "Reschedule Complete");
                }
                finally
                {
                    this.IsBusy = false;
                    DoEvents();
                }
            }
        }

        public bool ShowNewOwnerFieldsForAuction => Singleton.Setting.ShowNewOwnerFieldsForAuction;

        public ICommand ShowAuctionAuditsCommand { get { return new DelegateCommand(ShowAuctionAudits); } }
        /// <summary>
        /// Opens the audit window for the selected date and all of its rows, with ids grouped under
        /// the entity names "AuctionDate" and "CaseAuctionDate". It needs a selected date with a
        /// positive Id.
        /// </summary>
        private void ShowAuctionAudits()
        {
            try
            {
                this.IsBusy = true;
                if (this.SelectedDate != null 
                    && this.SelectedDate.Id > 0)
                {
                    var aList = new Dictionary<string, List<long>>()
                    {
                        { "AuctionDate", new List<long>(){ this.SelectedDate.Id } },
                        { "CaseAuctionDate", this.Cases.Select(x => x.Id ).ToList() }
                    };
                    NavigationController.ShowAuditWindow(aList, "Auction Audits");
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public string CaseNumberLabel => Singleton.Setting.CaseNumberLabel;

        /// <summary>
        /// The plural label is built by adding "s" to the configured case label.
        /// </summary>
        public string RescheduleLabel => $"Reschedule {Singleton.Setting.CaseLabel}s for new Sale Date";

        /// <summary>
        /// The manual check is shown only when the automatic auction alerts setting is off.
        /// </summary>
        public bool CheckForOnlineAuctionResultsVisible => !Singleton.Setting.CheckForAuctionAlerts;

        public ICommand CheckForOnlineAuctionResultsCommand { get { return new DelegateCommand(CheckForOnlineAuctionResults); } }
        /// <summary>
        /// Shows the new online results, or a no-results message, and then calls HideAlerts. If an
        /// exception is thrown, it is only logged and HideAlerts is skipped. The finally block
        /// resets the progress text and clears the busy flag.
        /// </summary>
        private void CheckForOnlineAuctionResults()
        {
            ProcessingMessage = "Getting Online Auction Results...";
            this.IsBusy = true;
            DoEvents();
            try
            {
                var results = ServiceLocator.OnlineAuctionService.GetAlerts();
                if (results.IsEmpty())
                {
                    _messageBoxService.Show("There are no new online auction results available since you last checked.", "No Results");
                }
                else
                {
                    _messageBoxService.Show(results, "Auction Results");
                }

                ServiceLocator.OnlineAuctionService.HideAlerts();
            }
            catch (Exception ex)
            {
                TraceLogging.LogInfo("CheckForOnlineAuctionResults Exception:" + ex.ToString());

            }
            finally
            {
                ProcessingMessage = "Processing";
                IsBusy = false;
            }
        }
    }
}
