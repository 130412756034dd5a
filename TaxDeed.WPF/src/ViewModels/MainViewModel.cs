/*
 * Backs the main window: it polls for overdue tasks and online auction alerts, shows them as
 * banners, and handles the navigation menu and workspace commands. A one-second DispatcherTimer
 * starts the first refresh. RefreshData then runs on a BackgroundWorker and switches the timer to
 * a two-minute interval. It writes the Tasks and Alerts text and visibility fields directly and
 * raises change notifications itself. Dismissing a banner clears it and can open the overdue-tasks
 * report or the auction screen for the sale date found in the last alert line. A separate
 * one-second Windows Forms timer hides the navigation menu once it has been shown, unless the
 * mouse is over it.
 */
using System.Data;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace TaxDeed.WPF.ViewModels {
    public class MainViewModel:ViewModelBase, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set once the overdue-task check in RefreshData has run, so that check runs only while
        /// this is false; it is public, so other code can clear it to run the check again.
        /// </summary>
        public bool _didTasks;

        bool _readonlyUser;
        public bool ReadOnlyUser {
            get { return _readonlyUser; }
            set {
                _readonlyUser = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ReadOnlyUser"));
            }
        }

        bool _isBusy;
        public bool IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        bool _tasksVisible;
        public bool TasksVisible {
            get { return _tasksVisible; }
            set {
                _tasksVisible = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("TasksVisible"));
            }
        }

        public ICommand HideTasksCommand {
            get {
                return new DelegateCommand(()=> HideTasks());
            }
        }

        /// <summary>
        /// Clears the overdue-tasks banner. If a report whose program control compares equal to
        /// "overduetasks" exists, it then tells open screens to close, switches to the Reports
        /// workspace and asks that report to open.
        /// </summary>
        void HideTasks() {
            try {
                IsBusy = true;
                // Lets the dispatcher handle pending work, such as drawing the busy state, before
                // the service call below blocks this thread.
                DoEvents();
                Tasks = "";
                TasksVisible = false;
                var report = ServiceAgent.ServiceLocator.ReportService.GetAll().Any(t => t.ProgramControl.CompareValue() == "overduetasks");

                if (report) {
                    GetEvent<Closing>().Publish(true);
                    NavigationController.NavigateToWorkspace(Views.Workspace.Reports);
                    GetEvent<OpenReport>().Publish("overduetasks");

                }

            } finally {
                IsBusy = false;
            }
        }

        bool _alertVisible;
        public bool AlertVisible {
            get { return _alertVisible; }
            set {
                _alertVisible = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AlertVisible"));
            }
        }

        public ICommand HideAlertCommand {
            get {
                return new DelegateCommand(()=> HideAlert());
            }
        }

        /// <summary>
        /// Dismisses the alerts banner and the alerts on the online auction service, then opens the
        /// Auction workspace for the sale date found in the alert text, if one was found.
        /// </summary>
        void HideAlert() {
            try {
                IsBusy = true;
                DoEvents();
                // Must run before Alerts is cleared, because GetAlertAuctionDate reads the Alerts
                // text.
                var auctiondate = GetAlertAuctionDate();
                Alerts = "";
                AlertVisible = false;
                ServiceAgent.ServiceLocator.OnlineAuctionService.HideAlerts();


                if (auctiondate == null) return;


                GetEvent<Closing>().Publish(true);
                NavigationController.NavigateToWorkspace(Views.Workspace.Auction);
                GetEvent<OpenAuctionScreen>().Publish(auctiondate);
            } finally {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Drives polling. The first tick fires after one second; RefreshData then sets a
        /// two-minute interval. While no one is logged in, RefreshData returns before changing the
        /// interval, so polling stays at one second until login.
        /// </summary>
        public DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public void SubscribeToEvents () { 
            GetEvent<RefreshCaseLabel>().Subscribe(RefreshCasesLabel);
            

        }

        /// <summary>
        /// Undoes SubscribeToEvents so the aggregator no longer holds RefreshCasesLabel.
        /// </summary>
        public override void UnSubscribeToEvents () {
            GetEvent<RefreshCaseLabel>().Unsubscribe(RefreshCasesLabel);
           
        }

        /// <summary>
        /// Invoke is synchronous and runs an empty delegate at Background priority. It therefore
        /// returns only after the dispatcher has processed queued work of higher priority, such as
        /// layout and rendering.
        /// </summary>
        public static void DoEvents () {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
        }

        public MainViewModel () {
            // In the designer no events are subscribed and no polling starts.
            if (!NavigationController.IsInDesignMode) {
                SubscribeToEvents();
                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Moves the refresh off the UI thread so the service and report calls do not freeze the
        /// window between ticks.
        /// </summary>
        void dispatcherTimer_Tick (object sender, EventArgs e) {
            this.DispatchAction(() => {
                this.RefreshData();
            });
        }

        string _alerts = "";
        public string Alerts {
            get { return _alerts; }
            set {
                _alerts = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AlertVisible"));
            }
        }

        string _tasks = "";
        public string Tasks {
            get { return _tasks; }
            set {
                _tasks = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("TasksVisible"));
            }
        }



        /// <summary>
        /// Finds the auction date for the newest alert. It takes the last line of Alerts, or the
        /// line before it when the last one is empty, as after a trailing newline. Any exception
        /// yields null.
        /// </summary>
        AuctionDate GetAlertAuctionDate () {
            try {
                if (Alerts.IsEmpty()) return null;
                var lines = Alerts.Split(new[] { '\n' });
                if (lines == null || lines.Count() == 0) return null;

                lines = Enumerable.Reverse(lines).ToArray();

                // The marker searches below look for lowercase text in the line that CompareValue
                // returns.
                var line = lines[0].CompareValue();

                if (line.IsEmpty() && lines.Count() > 1) {
                    line = lines[1].CompareValue();
                }

                var dateline = "";
                var markerIndex = 0;
                DateTime saledate;

                dateline = "";
                markerIndex = 0;
                markerIndex = line.IndexOf("sale date:");

                // 10 is the length of "sale date:". The check requires at least one character
                // after the marker, so Substring never gets an empty or out-of-range start.
                if(markerIndex > -1 && markerIndex + 10 < line.Length) {

                    dateline = line.Substring(markerIndex + 10);

                    // The parsed value must equal an AuctionSaleDate exactly, time included. If it
                    // parses but matches none, the code falls through to the case-number lookup.
                    if(DateTime.TryParse(dateline,out saledate)) {
                        if(saledate > DateTime.MinValue) {
                            foreach(var auctiondate in ServiceAgent.ServiceLocator.AuctionDateService.GetAll().OrderByDescending(t => t.AuctionSaleDate)) {
                                if(auctiondate.AuctionSaleDate == saledate) {
                                    return auctiondate;
                                }
                            }
                        }
                    }
                }

                dateline = "";
                markerIndex = 0;
                markerIndex = line.IndexOf("case #:");
                saledate = DateTime.MinValue;

                // 7 is the length of "case #:". Everything after it, trimmed, is used as the case
                // number.
                if(markerIndex > -1 && markerIndex + 7 < line.Length) {

                    dateline = line.Substring(markerIndex + 7).NullSafeTrim();


                    if(dateline.IsEmpty()) {
                        return null;
                    }

                    // The case number is searched exactly as written in the alert, without
                    // reformatting.
                    var filter = new SearchFilter {
                        SearchType = SearchTypeEnum.CaseNumber,
                        CaseNumber = dateline,
                        FormatCaseNumberForSearch = false
                    };

                    var cases = ServiceAgent.ServiceLocator.SearchService.GetSearchResults(filter);
                    if(cases == null || cases.Count == 0) {
                        return null;
                    }

                    // Only the first search result is used. A case with no sale date becomes
                    // MinValue and so matches no auction date.
                    saledate = cases[0].SaleDate.GetValueOrDefault(DateTime.MinValue);


                    if(saledate > DateTime.MinValue) {
                        foreach(var auctiondate in ServiceAgent.ServiceLocator.AuctionDateService.GetAll().OrderByDescending(t => t.AuctionSaleDate)) {
                            if(auctiondate.AuctionSaleDate == saledate) {
                                return auctiondate;
                            }
                        }
                    }
                }

            } catch (Exception) {

                return null;
            }
            return null;
        }

        bool _refreshing = false;
        /// <summary>
        /// The _refreshing flag stops a second tick from starting another refresh while one is
        /// still running on a worker. The timer is also stopped for the duration and restarted in
        /// finally, so the next tick waits a full two minutes after this run.
        /// </summary>
        public void RefreshData () {
            if (_refreshing) return;
            if (!IsLoggedIn()) return;
            _refreshing = true;
            this.dispatcherTimer.Stop();
            this.dispatcherTimer.Interval = new TimeSpan(0, 2, 0);
            try {
                if (Singleton.Setting.CheckForOverdueTasks) {
                    if (!_didTasks) {
                        // The overdue-task report runs once per _didTasks cycle; auction alerts
                        // below are fetched on every refresh.
                        var report = ServiceAgent.ServiceLocator.ReportService.GetAll().FirstOrDefault(t => t.ProgramControl.CompareValue() == "overduetasks");
                        if (report != null && report.Id > 0) {
                            var dt = ServiceAgent.ServiceLocator.ReportRunnerService.GetReportDataTable(report);
                            if (dt != null && dt.Rows.Count > 0) {
                                // Counts distinct cases, not rows. Three task rows for caseids 5,
                                // 5 and 9 give 2, producing "There are 2 cases with overdue
                                // tasks". The "caseid" column must read as long.
                                int cnt = dt.AsEnumerable().Select(r => r.Field<long>("caseid")).Distinct().Count();
                                if (cnt > 0) {
                                    _tasks = string.Format("There are {0} cases with overdue tasks", cnt);
                                }
                            }
                        }
                        // Backing fields are written and notifications raised by hand here, with a
                        // null check that the property setters lack.
                        _tasksVisible = !_tasks.IsEmpty();
                        if (this.PropertyChanged != null) {
                            PropertyChanged(this, new PropertyChangedEventArgs("TasksVisible"));
                            PropertyChanged(this, new PropertyChangedEventArgs("Tasks"));
                        }
                        _didTasks = true;
                    }
                }
                if (Singleton.Setting.CheckForAuctionAlerts) {
                    // When the setting is off, the previous alert text and visibility are kept,
                    // but change notifications are still raised below.
                    _alerts = ServiceAgent.ServiceLocator.OnlineAuctionService.GetAlerts();
                    _alertVisible = !_alerts.IsEmpty();
                }

                if (this.PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("AlertVisible"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Alerts"));
                }
            } finally {
                _refreshing = false;
                this.dispatcherTimer.Start();
            }
        }


        Forms.Timer _alerttimer;
        /// <summary>
        /// Lazily creates a 5000 ms Windows Forms timer whose ticks go to AlertTimerEvent.
        /// </summary>
        public Forms.Timer AlertTimer {
            get {
                if(_alerttimer == null) {
                    _alerttimer = new Forms.Timer();
                    _alerttimer.Interval = 5000;
                    _alerttimer.Tick += new EventHandler(AlertTimerEvent);
                }
                return _alerttimer;
            }
        }

        /// <summary>
        /// Stops Timer and runs whatever action SetTimeOut last stored in _timerAction.
        /// </summary>
        void AlertTimerEvent(Object sender,EventArgs e) {
            Timer.Stop();
            _timerAction();

        }
        /// <summary>
        /// Runs the action on a thread-pool BackgroundWorker and returns at once without waiting
        /// for it to finish.
        /// </summary>
        void DispatchAction(Action action) {

            var thread = new BackgroundWorker();

            thread.DoWork += (sender, e) => {
                try {
                    action();
                } catch (Exception) {
                    throw;
                }
            };

            thread.RunWorkerAsync();
        }

        void DispatcherInvoke (Action action) {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { action(); }));
        }

        int _homeMenuSize;
        public int HomeMenuSize {
            get { return _homeMenuSize; }
            set {
                _homeMenuSize = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("HomeMenuSize"));
            }
        }

        Visibility _menuVisible = Visibility.Collapsed;
        /// <summary>
        /// Each time the menu becomes Visible, the one-second hide countdown restarts.
        /// </summary>
        public Visibility MenuVisible {
            get { return _menuVisible; }
            set {
                _menuVisible = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("MenuVisible"));

                if (_menuVisible == Visibility.Visible) {
                    SetTimeOut();
                }
            }
        }

        /// <summary>
        /// Hides the menu only if the mouse is not over the menu grid. If it is, the menu stays
        /// open and the timer is not restarted, so that countdown ends.
        /// </summary>
        void HideIfNeeded () {
            if (((MainWindow)System.Windows.Application.Current.MainWindow).menugrid.IsMouseOver)
                return;
            HideMenu();
        }

        /// <summary>
        /// Stopping before starting resets the countdown, so repeated calls push the hide back by a
        /// full second.
        /// </summary>
        void SetTimeOut () {
            _timerAction = () => HideIfNeeded();
            Timer.Stop();
            Timer.Start();
        }

        Forms.Timer _timer;
        /// <summary>
        /// Created on first use with a 1000 ms interval. Its tick handler stops it, so each Start
        /// gives a single tick.
        /// </summary>
        public Forms.Timer Timer {
            get {
                if (_timer == null) {
                    _timer = new Forms.Timer();
                    _timer.Interval = 1000;
                    _timer.Tick += new EventHandler(TimerEvent);
                }
                return _timer;
            }
        }

        /// <summary>
        /// Shared by TimerEvent and AlertTimerEvent. SetTimeOut must have set it before either
        /// timer ticks, or the call fails.
        /// </summary>
        Action _timerAction;

        void TimerEvent (Object sender, EventArgs e) {
            Timer.Stop();
            _timerAction();
        }

        /// <summary>
        /// Each read of a command property builds a new command object. Commands made with
        /// DelegateCommand and IsLoggedIn can execute only after login; the SimpleDelegateCommand
        /// ones have no such check.
        /// </summary>
        public ICommand ShowHomeCommand { get { return new SimpleDelegateCommand(ShowHome); } }

        public void ShowHome () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Home);
        }

        public ICommand ShowMenuCommand { get { return new SimpleDelegateCommand(ShowMenu); } }

        public void ShowMenu () {
            NavigationController.ShowNavigationMenu();
        }

        public ICommand HideMenuCommand { get { return new SimpleDelegateCommand(HideMenu); } }

        void HideMenu () {
            NavigationController.HideNavigationMenu();
        }

        public bool IsLoggedIn () {
            return Singleton.LoggedIn;
        }

        public ICommand ShowCasesCommand { get { return new DelegateCommand(ShowCases, IsLoggedIn); } }

        public void ShowCases () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Cases);
        }

        public ICommand ShowSearchCommand { get { return new DelegateCommand(ShowSearch, IsLoggedIn); } }

        public void ShowSearch () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Search);
        }

        public ICommand ShowReportsCommand { get { return new DelegateCommand(ShowReports, IsLoggedIn); } }

        /// <summary>
        /// With SkipReportScreenCache on and a report already selected (id above 0), it asks the
        /// Reports screen to reopen that report after navigating.
        /// </summary>
        public void ShowReports () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Reports);
            if (TaxDeed.WPF.Properties.Settings.Default.SkipReportScreenCache && Singleton.SelectedReportId > 0)
                GetEvent<OpenReportById>().Publish(Singleton.SelectedReportId);
        }

        public ICommand ShowAccountingCommand { get { return new DelegateCommand(ShowAccounting, IsLoggedIn); } }

        public void ShowAccounting () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Accounting);
        }

        public ICommand ShowAdministrationCommand { get { return new DelegateCommand(ShowAdministration, IsLoggedIn); } }

        public void ShowAdministration () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Admin);
        }

        public ICommand ShowPreferencesCommand { get { return new DelegateCommand(ShowPreferences, IsLoggedIn); } }

        public void ShowPreferences () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Preferences);
        }

        public ICommand ShowReceiptCommand { get { return new DelegateCommand(ShowReceipt); } }

        void ShowReceipt () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Receipt);
        }

        public ICommand ShowCheckRequestCommand { get { return new SimpleDelegateCommand(ShowCheckRequest); } }

        void ShowCheckRequest () {
            NavigationController.NavigateToWorkspace(Views.Workspace.CheckRequest);
        }

        public ICommand ShowAuctionCommand { get { return new SimpleDelegateCommand(ShowAuction); } }

        void ShowAuction () {
            NavigationController.NavigateToWorkspace(Views.Workspace.Auction);
        }

        public ICommand ClosingCommand { get { return new SimpleDelegateCommand(Closing); } }

        /// <summary>
        /// Tells open screens to close only when a user is logged in.
        /// </summary>
        void Closing () {
            if (!Singleton.LoggedIn) return;
            GetEvent<Closing>().Publish(true);
        }

        /// <summary>
        /// Shows "Cases" before login. After login it shows the configured CaseLabel with an "s"
        /// appended, so "Parcel" becomes "Parcels".
        /// </summary>
        public string CasesLabel {
            get {
                if (!Singleton.LoggedIn) return "Cases";
                return string.Format("{0}s", Singleton.Setting.CaseLabel);
            }
        }

        /// <summary>
        /// The argument is ignored. Raising the notification makes bindings read CasesLabel again
        /// after the RefreshCaseLabel event, for example once the logged-in state or CaseLabel
        /// changes.
        /// </summary>
        public void RefreshCasesLabel (bool value) {
            PropertyChanged(this, new PropertyChangedEventArgs("CasesLabel"));
        }

    }
}
