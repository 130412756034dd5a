/*
 * Backs an accounting screen where cashiers and chief cashiers review, reconcile and save daily
 * cash closeouts. Changing the date, the location or the chief-cashier mode clears the cached
 * closeout list. The next read of CloseOuts reloads it from the accounting service, filters it
 * and, in chief mode, appends a computed total row. Selecting a closeout clears its cached payment
 * list so it reloads lazily. Reconciling works in two steps: the Reconciled setter flips the flag
 * for the current mode, then Reconcile checks permissions, the deposit ID and the
 * cashier-before-supervisor order, and reverts the flag if a check fails. Before a date change, a
 * navigation or app closing, the selected closeout is saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public class AccountingViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region privates 

        /// <summary>
        /// _chiefCashierMode decides which reconcile flag (supervisor or cashier) the screen reads
        /// and writes, and whether the list shows every cashier or only the logged-in user.
        /// </summary>
        private bool _isBusy = false, _isChiefCashier = false, _chiefCashierMode = false;

        private ObservableCollection<CloseOut> _closeOuts;
        private CloseOut _selectedCloseOut;
        /// <summary>
        /// True only while the SelectedCloseOut setter runs, so Reconcile ignores command calls
        /// raised as a side effect of switching selection.
        /// </summary>
        private bool _settingCloseout = false;


        private CloseOutPayment _selectedCloseOutPayment;
        private ObservableCollection<CloseOutPayment> _closeOutPayments;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructor

        /// <summary>
        /// Nothing is loaded in design mode. At runtime, users with the chief-cashier right start
        /// in chief mode, which also resets the closeout list and selection through the
        /// ChiefCashierMode setter.
        /// </summary>
        public AccountingViewModel()
        {
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
                IsChiefCashier = ServiceLocator.PermissionService.DoesHavePermission(RightConstants.IsChiefCashiers);
                if (IsChiefCashier)
                {
                    ChiefCashierMode = true;
                }
            }

        }

        #endregion

        #region Event Handlers

        private void SubScribeToEvents()
        {
            GetEvent<CaseOpened>().Subscribe(CaseOpened);
            GetEvent<Closing>().Subscribe(Closing);
        }
        public override void UnSubscribeToEvents()
        {
            GetEvent<CaseOpened>().Unsubscribe(CaseOpened);
            GetEvent<Closing>().Unsubscribe(Closing);
        }


        /// <summary>
        /// Handler for the Closing event: the currently selected closeout is saved before the
        /// application shuts down.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }
        /// <summary>
        /// Only raises a change for CurrentCaseLoaded so the bound visibility re-reads
        /// NavigationController.
        /// </summary>
        private void CaseOpened(Case value)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("CurrentCaseLoaded"));
        }
        #endregion

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }


        private DateTime _selectedDate = DateTime.Now;
        /// <summary>
        /// Setting the date saves the closeout still selected for the old date, then clears
        /// CloseOuts. That also clears the selection and payments, so the next read of CloseOuts
        /// loads the new date. Assigning the same date (Refresh, ReLoad) is how a reload is forced.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                Save();
                _selectedDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDate"));
                CloseOuts = null;
                
            }
        }


        List<RightConstants> _sessionRights = new List<RightConstants>();
        /// <summary>
        /// Returns true when the user holds the right and forceOverride is false. Otherwise it
        /// opens the override window, prompting with rightDescription, and returns whether that
        /// override succeeded. The window is shown modally and its outcome is read back from the
        /// same params object.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {
            if (!(ServiceLocator.PermissionService.DoesHavePermission(right))|forceOverride)
            {
                OverrideParams overridePermissionParams = new OverrideParams();
                overridePermissionParams.Permissions = right.ToString();
                overridePermissionParams.Prompt = rightDescription;
                NavigationController.ShowOverrideWindow(overridePermissionParams);
                if (!overridePermissionParams.OverrideSucceeded)
                {                    return false;
                }
            }

            return true;

        }

        public bool IsChiefCashier
        {
            get { return _isChiefCashier; }
            set
            {
                _isChiefCashier = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("IsChiefCashier")); }
            }
        }


        /// <summary>
        /// Switching mode drops the selection and the cached list, because the list filter and the
        /// reconcile flag in use both depend on the mode.
        /// </summary>
        public bool ChiefCashierMode
        {
            get { return _chiefCashierMode; }
            set
            {
                _chiefCashierMode = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ChiefCashierMode")); }
                SelectedCloseOut = null;
                CloseOuts = null;
            }
        }

        public ObservableCollection<CloseOut> CloseOuts
        {
            get
            {
                // Lazy load: the list is rebuilt only when _closeOuts has been cleared to null. If
                // the service returns null for the date, _closeOuts stays null and the getter
                // returns null.
                if (_closeOuts == null)
                {
                    {
                        if (ServiceLocator.AccountingService.GetCloseOuts(_selectedDate) != null)
                        {

                            // Cashier mode shows only closeouts whose CashierUserId equals the
                            // active connection's UserID. Chief mode shows every cashier's
                            // closeouts and adds a TOTAL row.
                            if (!ChiefCashierMode)
                            {
                                List<CloseOut> closeouts = ServiceLocator.AccountingService.GetCloseOuts(_selectedDate);

                                _closeOuts = new ObservableCollection<CloseOut>();
                                // Each closeout gets a display name from Users. A null
                                // CashierUserId looks up Id 0, and a match with Id 0 is rejected
                                // by the Id > 0 test. Either way the display becomes "Unknown
                                // UserId=0".
                                foreach (var closeout in closeouts)
                                {
                                    //Add User Fullname
                                    var user = Users.FirstOrDefault(t => t.Id == closeout.CashierUserId.GetValueOrDefault());
                                    if (user != null && user.Id >0)
                                    {
                                        closeout.CashierDisplay = user.FullName;
                                    }
                                    else
                                    {
                                        closeout.CashierDisplay = "Unknown UserId=" + closeout.CashierUserId.GetValueOrDefault();
                                    }

                                    if (closeout.CashierUserId == TaxDeed.ServiceAgent.ConnectionSingleton.Instance.ActiveConnection.UserID)
                                    {
                                        // Location filter: a null selection or the all-locations
                                        // entry keeps every row. Otherwise both names pass through
                                        // NullSafeTrimToLower and must be equal.
                                        if (SelectedLocation == null || SelectedLocation.IsAllLocation || SelectedLocation.Location.NullSafeTrimToLower() == closeout.Location.NullSafeTrimToLower())
                                        {
                                            _closeOuts.Add(closeout);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                List<CloseOut> closeouts = ServiceLocator.AccountingService.GetCloseOuts(_selectedDate);
                                _closeOuts = new ObservableCollection<CloseOut>();
                                foreach (var closeout in closeouts)
                                {
                                    //Add User Fullname
                                    var user = Users.FirstOrDefault(t => t.Id == closeout.CashierUserId.GetValueOrDefault());
                                    if (user != null && user.Id > 0 )
                                    {
                                        closeout.CashierDisplay = user.FullName;
                                    }
                                    else
                                    {
                                        closeout.CashierDisplay = "Unknown UserId=" + closeout.CashierUserId.GetValueOrDefault();
                                    }

                                    if (SelectedLocation == null|| SelectedLocation.IsAllLocation || SelectedLocation.Location.NullSafeTrimToLower() == closeout.Location.NullSafeTrimToLower())  {
                                    _closeOuts.Add(closeout);
                                    }

                                }
                                // The total row is added after filtering, so its sums cover only
                                // the closeouts visible for this date and location.
                                AddTotalRow();
                            }

                        }
                    }
                }

                return _closeOuts;
            }
            set
            {
                // Clearing the list also clears the selection, which in turn clears the payments,
                // so every dependent view reloads together.
                _closeOuts = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("CloseOuts")); }
                SelectedCloseOut = null;
            }
        }
        public CloseOut SelectedCloseOut
        {
            get
            {
                // The first read after a reload auto-selects the first row through the setter.
                // That raises the dependent notifications and clears the payments.
                if (_selectedCloseOut == null && _closeOuts != null && _closeOuts.Count > 0)
                {
                    SelectedCloseOut = _closeOuts[0];
                }
                // The chief-mode TOTAL row may be selected in the grid but is reported as no
                // selection. Save, reconcile, reports and edit flags therefore never act on it.
                if (_selectedCloseOut != null && _selectedCloseOut.TotalRow)
                {
                    return null;
                }
                return _selectedCloseOut;
            }
            set
            {
                // The guard stays set while the change notifications fire, so a reconcile command
                // triggered by the rebinding of the Reconciled checkbox is ignored.
                _settingCloseout = true;
                _selectedCloseOut = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCloseOut"));
                    // Reconciled, CanEditCloseout and CanEditReconciled are computed from the
                    // selected closeout, so they are re-announced with it.
                    PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanEditCloseout"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CanEditReconciled"));
                }

                //Need to get closeout payments
                SelectedCloseOutPayment = null;
                // Nulling the cache makes the CloseOutPayments getter fetch payments for the newly
                // selected closeout.
                CloseOutPayments = null;
                _settingCloseout = false;
            }
        }



        public CloseOutPayment SelectedCloseOutPayment
        {
            get { return _selectedCloseOutPayment; }
            set
            {
                _selectedCloseOutPayment = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("SelectedCloseOutPayment")); }
            }
        }

        public ObservableCollection<CloseOutPayment> CloseOutPayments
        {
            get
            {
                if (_closeOutPayments == null)
                {

                    List<CloseOutPayment> closeoutpayments = null;


                    // The fetch uses the raw _selectedCloseOut field, not the property, so a
                    // selected total row is passed as is.
                    closeoutpayments = ServiceLocator.AccountingService.GetCloseOutPayments(_selectedCloseOut);

                    // The result is cached only when a closeout is selected and the service
                    // returned a list. Otherwise null is returned and the fetch is retried on the
                    // next read.
                    if (_selectedCloseOut != null && closeoutpayments != null)
                    {
                        _closeOutPayments = new ObservableCollection<CloseOutPayment>(closeoutpayments);
                    }
                }
                return _closeOutPayments;
            }
            set
            {
                _closeOutPayments = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("CloseOutPayments")); }
            }
        }


        #region Closeout Viewing Picker 

        private ObservableCollection<User> _Users;

        /// <summary>
        /// Loaded once from UserService.GetAll and kept for the life of the view model; CloseOuts
        /// reads it to resolve cashier names.
        /// </summary>
        public ObservableCollection<User> Users
        {
            get
            {
                if (_Users == null)
                {

                    _Users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());

                }
                return _Users;
            }
            set
            {
                _Users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
        #endregion
        #region Commands

        /// <summary>
        /// Each command property builds a new command object on every read; the commands hold no
        /// state of their own.
        /// </summary>
        public ICommand SaveCommand { get { return new SimpleDelegateCommand(Save); } }
        /// <summary>
        /// Persists the selected closeout through the close-out service. When nothing is selected,
        /// or the TOTAL row is selected (reported as null), it does nothing.
        /// </summary>
        void Save()
        {
            if (SelectedCloseOut == null)
            {
                return;
            }
            TaxDeed.Domain.TraceLogging.LogInfo("Save CloseOut - Start " + SelectedCloseOut);
            ServiceLocator.CloseOutService.ModifyAndUpdateDBCopy(SelectedCloseOut);
            TaxDeed.Domain.TraceLogging.LogInfo("Save CloseOut - End");

        }
        public ICommand RefreshCommand { get { return new SimpleDelegateCommand(Refresh); } }
        void Refresh()
        {
            SelectedDate = _selectedDate;
        }

        public ICommand UpdateTotalsCommand { get { return new SimpleDelegateCommand(UpdateTotals); } }
        /// <summary>
        /// Recomputes the selected closeout's own totals in place; nothing is saved until Save
        /// runs.
        /// </summary>
        void UpdateTotals()
        {
            if (SelectedCloseOut == null)
            {
                return;
            }

            SelectedCloseOut.UpdateTotals();
            
        }


        public ICommand NextCommand { get { return new SimpleDelegateCommand(Next); } }
        /// <summary>
        /// Next and Prev go through the SelectedDate setter, so the current closeout is saved and
        /// the list reloads for the adjacent day.
        /// </summary>
        void Next()
        {
            SelectedDate = SelectedDate.AddDays(1);
        }
        public ICommand PrevCommand { get { return new SimpleDelegateCommand(Prev); } }
        void Prev()
        {
            SelectedDate = SelectedDate.AddDays(-1);
        }

        public ICommand ReconcileCommand { get { return new DelegateCommand(Reconcile); } }

        /// <summary>
        /// Reads the supervisor flag in chief mode and the cashier flag otherwise; a null flag or
        /// no selection reads as false.
        /// </summary>
        public bool Reconciled
        {
            get { 
                if (SelectedCloseOut == null){return false;}

                if (ChiefCashierMode){return SelectedCloseOut.SupervisorReconciled.GetValueOrDefault();}
                                     else {return SelectedCloseOut.CashierReconciled.GetValueOrDefault();}
               
            }
            set
            {
                if (SelectedCloseOut == null) { return; }

                // Each set inverts the current mode's flag; the assigned value is not read.
                // Reconcile then runs via ReconcileCommand and treats the flag's new state as the
                // user's request.
                if (ChiefCashierMode){SelectedCloseOut.SupervisorReconciled = !SelectedCloseOut.SupervisorReconciled.GetValueOrDefault();}
                                else{SelectedCloseOut.CashierReconciled = !SelectedCloseOut.CashierReconciled.GetValueOrDefault();}

                PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
            }
        }

        public bool ShowDepositID {get { return Singleton.Setting.ShowDepositID; }}

        private bool _refreshingReconcile = false;
        /// <summary>
        /// Called after the Reconciled setter has flipped the flag. The guards stop re-entry while
        /// a selection switch or an internal revert raises Reconciled again.
        /// </summary>
        void Reconcile()
        {
            if (_settingCloseout) { return; }

            if (SelectedCloseOut == null) { return; }

            if (_refreshingReconcile) { return; }

            // With deposit IDs enabled, a closeout without one cannot stay reconciled. A flag that
            // was just turned on is turned back off, together with its user and date fields, and a
            // message explains why.
            if(Singleton.Setting.ShowDepositID && SelectedCloseOut.DepositID.IsEmpty())
            {
                try
                {
                    // _refreshingReconcile is set while the flag is reset and Reconciled is
                    // raised. A command fired by that notification returns at the guard above. The
                    // finally block clears it even if a handler throws.
                    _refreshingReconcile = true;
                    if (ChiefCashierMode)
                    {
                        if (SelectedCloseOut.SupervisorReconciled.GetValueOrDefault())
                        {
                            SelectedCloseOut.SupervisorReconciled = false;
                            SelectedCloseOut.SupervisorUserId = 0;
                            SelectedCloseOut.SupervisorReconciledDate = null;
                            PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
                        }
                    }
                    else
                    {
                        if (SelectedCloseOut.CashierReconciled.GetValueOrDefault())
                        {
                            SelectedCloseOut.CashierReconciled = false;
                            SelectedCloseOut.CashierReconciledDate = null;
                            PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
                        }
                    }
                }
                finally { _refreshingReconcile = false; }
                
                _messageBoxService.Show("Deposit ID is required to reconcile", "Deposit ID Missing");
                return;
            }

            //what is the desired state
            bool unreconcile = false;
            // The flag already holds the requested state. If it is now false, the user is
            // un-reconciling. For example, a supervisor-reconciled closeout clicked in chief mode
            // now has SupervisorReconciled false, so unreconcile is true.
            if (ChiefCashierMode)
            {
                unreconcile = !SelectedCloseOut.SupervisorReconciled.GetValueOrDefault();
            }
            else
            {
                unreconcile = !SelectedCloseOut.CashierReconciled.GetValueOrDefault();
            }

            if (unreconcile)
            {
                    // Un-reconciling needs the UnReconcile right. Without it, the override window
                    // is offered, and if that fails the flag is put back to true and nothing is
                    // sent to the service.
                    if (!ServiceLocator.PermissionService.DoesHavePermission(RightConstants.UnReconcile))
                    {
                        if (!HasPermision(RightConstants.UnReconcile, "Un-reconcile right"))
                        {
                            _messageBoxService.Show("The Un-reconcile right is needed to perform this action.", "Cannot Un-reconcile");
                            try
                            {
                                _refreshingReconcile = true;
                                if (ChiefCashierMode)
                                {
                                    SelectedCloseOut.SupervisorReconciled = (true);
                                    PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
                                }
                                else
                                {
                                    SelectedCloseOut.CashierReconciled = (true);
                                    PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
                                }
                            }
                            finally { _refreshingReconcile = false; }
                            
                            return;
                        }
                    }
                  
            }


            // Chief mode may finance-reconcile only after the cashier has reconciled. Answering No
            // reverts the supervisor flag, user and date. Answering Yes continues to the service
            // call below with the flags as they stand.
            if (ChiefCashierMode)
            {
                if (SelectedCloseOut.SupervisorReconciled.GetValueOrDefault())
                {
                    if (!SelectedCloseOut.CashierReconciled.GetValueOrDefault())
                    {
                        if (_messageBoxService.Show("This closeout is not user reconciled.\nCloseouts cannot be finance reconciled until they are user reconciled.\nDo you want to reconcile the user closeout now?", "Reconcile User Closeout", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
                        {
                            try
                            {
                                _refreshingReconcile = true;
                                SelectedCloseOut.SupervisorReconciled = false;
                                SelectedCloseOut.SupervisorUserId = 0;
                                SelectedCloseOut.SupervisorReconciledDate = null;
                                PropertyChanged(this, new PropertyChangedEventArgs("Reconciled"));
                            }
                            finally { _refreshingReconcile = false; }

                            return;
                        }
                    }
                }
            }

            // The service receives the closeout, the requested state for the current mode, and the
            // mode. The edit flags are re-announced because reconciling locks or unlocks editing.
            if(ChiefCashierMode)
            {
                ServiceLocator.AccountingService.SetCloseoutReconciled(SelectedCloseOut, SelectedCloseOut.SupervisorReconciled.GetValueOrDefault(), ChiefCashierMode);
            }else
            {
                ServiceLocator.AccountingService.SetCloseoutReconciled(SelectedCloseOut, SelectedCloseOut.CashierReconciled.GetValueOrDefault(), ChiefCashierMode);
            }
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditCloseout"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanEditReconciled"));
        }


        /// <summary>
        /// Editing is locked once the closeout is reconciled for the current mode: the supervisor
        /// flag in chief mode, the cashier flag otherwise.
        /// </summary>
        public bool CanEditCloseout
        {
            get
            {
                if (SelectedCloseOut == null){return false;}
                if (ChiefCashierMode){ if (SelectedCloseOut.SupervisorReconciled.GetValueOrDefault()){return false;}}
                if (!ChiefCashierMode) { if (SelectedCloseOut.CashierReconciled.GetValueOrDefault()){return false;}}


                return true;
            }
        }



        /// <summary>
        /// A cashier cannot toggle their reconcile state after a supervisor has reconciled the
        /// closeout. In chief mode the toggle stays available whenever a closeout is selected.
        /// </summary>
        public bool CanEditReconciled
        {
            get
            {
                if (SelectedCloseOut == null) { return false; }
                if (!ChiefCashierMode) { if (SelectedCloseOut.SupervisorReconciled.GetValueOrDefault()){return false;}}


                return true;
            }
        }


        public ICommand ShowReportsCommand { get { return new SimpleDelegateCommand(ShowReports); } }
        /// <summary>
        /// Saves first so the reports workspace receives the closeout with the edits on screen.
        /// Navigation happens before publishing so the reports view can receive the event.
        /// </summary>
        void ShowReports()
        {
            if (SelectedCloseOut==null)
            {
		_messageBoxService.Show("Please Select a closeout.", "Closeout Not Selected");
                return;
            }
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Reports);
            GetEvent<RunCloseOutReports>().Publish(SelectedCloseOut);
        }
        
        public ICommand ShowDetailCommand { get { return new SimpleDelegateCommand(ShowDetail); } }
        /// <summary>
        /// Only payments tied to a case (CaseId other than 0) open a detail. DoEvents lets the busy
        /// indicator render before the navigation runs on the same thread.
        /// </summary>
        void ShowDetail()
        {

            if (SelectedCloseOutPayment == null || SelectedCloseOutPayment.CaseId == 0) { return; }
            Save();
            IsBusy = true;
            DoEvents();
            NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
            GetEvent<OpenCase>().Publish(SelectedCloseOutPayment.CaseId);
            IsBusy = false;
        }
        
        /// <summary>
        /// Same reload as Refresh, with IsBusy raised during it; the finally block clears the busy
        /// state even if loading throws.
        /// </summary>
        public void ReLoad()
        {
            TaxDeed.Domain.TraceLogging.LogInfo("ReLoadAccounting");
            try
            {
                IsBusy = true;                
                SelectedDate = _selectedDate;
            }
            finally
            {
                IsBusy = false;
            }
        }




        #region Show Home
        public ICommand ShowHomeCommand { get { return new SimpleDelegateCommand(ShowHome); } }
        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }
        #endregion

        #region Show Search
        public ICommand ShowMenuCommand { get { return new SimpleDelegateCommand(ShowMenu); } }
        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }



        #endregion

        public ICommand OpenCurrentCaseCommand {get { return new SimpleDelegateCommand(OpenCurrentCase); } }
        /// <summary>
        /// The busy indicator is shown only when Singleton.NeedToReloadCase says the case workspace
        /// must reload; the finally block clears it in every case.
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

        

        /// <summary>
        /// Synchronously queues an empty delegate at Background priority. The call returns only
        /// after the dispatcher has processed the higher-priority work already queued, such as
        /// rendering the busy state.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }


        /// <summary>
        /// Maps NavigationController.CurrentCaseLoaded to Visible or Collapsed for direct binding;
        /// CaseOpened re-announces it.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (NavigationController.CurrentCaseLoaded)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        #endregion

        private ObservableCollection<FinanceLocation> _locations;
        private FinanceLocation _selectedLocation;
        /// <summary>
        /// Built once: the all-locations entry is always first, followed by one entry per location
        /// from the settings.
        /// </summary>
        public ObservableCollection<FinanceLocation> Locations
        {
            get{
                if(_locations == null)
                {
                    _locations = new ObservableCollection<FinanceLocation>();
                    _locations.Add(FinanceLocation.GetTheAllLocation());
                    
                    foreach (string l in Singleton.Setting.Locations())
                    {
                        _locations.Add(new FinanceLocation() { Location = l });
                    }
                }
                return _locations;
            }
        }

        public FinanceLocation SelectedLocation
        {
            get
            {
                // With no explicit choice the first entry, the all-locations entry, is used, so by
                // default no location filter applies.
                if(_selectedLocation == null && Locations.Count > 0)
                {
                    _selectedLocation = Locations[0];
                }

                return _selectedLocation;
            }
            set
            {
                // A new location clears the closeout list so the next read filters it again.
                _selectedLocation = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedLocation"));
                CloseOuts = null;
            }
        }




        /// <summary>
        /// This Method will add an extra line to the Closeout List that look like the selected instance
        /// of cash closeout except that every entry is a total of the other closeouts.
        /// </summary>
        void AddTotalRow()
        {
            // Per-closeout values such as sequence, cash counts and reconcile flags are nulled so
            // the row shows only sums. The sums are computed before the row is added and skip
            // TotalRow entries. TotalRow lets SelectedCloseOut and the totals recognise this row
            // later.
            var CashTotalRow = CloseOut.CreateNew();
            CashTotalRow.CloseoutSequence       = null;
            CashTotalRow.StartingCash           = null;
            CashTotalRow.EndingCash             = null;
            CashTotalRow.CashierReconciled      = null ;
            CashTotalRow.SupervisorReconciled   = null;
            CashTotalRow.TotalCash              = CashTotal;
            CashTotalRow.TotalChecks            = ChecksTotal;
            CashTotalRow.CashOverShort          = CashOverShortTotal;
            CashTotalRow.ChecksOverShort        = ChecksOverShortTotal;
            CashTotalRow.CheckCount             = CheckCountTotal;
            CashTotalRow.SystemCash             = SystemCashTotal;
            CashTotalRow.SystemChecks           = SystemChecksTotal;
            CashTotalRow.CashierDisplay         = "TOTAL";
            CashTotalRow.TotalRow               = true;
            _closeOuts.Add(CashTotalRow);
        }

        /// <summary>
        /// Each total sums one field over the non-total rows in _closeOuts, counting null as 0. For
        /// example, TotalCash values 100.00, null and 25.50 give 125.50.
        /// </summary>
        public decimal CashTotal { get { decimal cashTotal = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)){cashTotal += c.TotalCash.GetValueOrDefault(0);} return cashTotal; } }
        public decimal CashOverShortTotal { get { decimal co = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)) { co += c.CashOverShort.GetValueOrDefault(0); } return co; } }
        public decimal ChecksTotal { get { decimal checksTotal = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)){checksTotal += c.TotalChecks.GetValueOrDefault(0);} return checksTotal; } }
        public int CheckCountTotal { get { int i = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)) { i += c.CheckCount.GetValueOrDefault(); } return i; } }
        public decimal ChecksOverShortTotal { get { decimal co = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)) { co += c.ChecksOverShort.GetValueOrDefault(0); } return co; } }
        public decimal SystemCashTotal { get { decimal cs = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)) { cs += c.SystemCash.GetValueOrDefault(0); } return cs; } }
        public decimal SystemChecksTotal { get { decimal cs = 0; foreach (var c in _closeOuts.Where(t => !t.TotalRow)) { cs += c.SystemChecks.GetValueOrDefault(0); } return cs; } }

        #region Audits

        public ICommand ShowAuditsCommand { get { return new DelegateCommand(ShowAudits); } }
        /// <summary>
        /// Audits are opened only for a closeout with a positive Id. The search dictionary is keyed
        /// by entity name "CloseOut" with that single Id.
        /// </summary>
        void ShowAudits()
        {
            try
            {
                IsBusy = true;

                if (SelectedCloseOut != null)
                {
                    if (SelectedCloseOut.Id > 0)
                    {
                        Dictionary<string, List<long>> searchDict = new Dictionary<string, List<long>>{{"CloseOut", new List<long>(){SelectedCloseOut.Id}}};
                        NavigationController.ShowAuditWindow(searchDict, "Closeout Audits");
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        public string CaseNumberLabel
        {
            get
            {
                return Singleton.Setting.CaseNumberLabel;
            }
        }
    }
    
    
    
    /// <summary>
    /// A location choice for the closeout filter. The all-locations entry is recognised only by its
    /// Location text matching the label GetTheAllLocation assigns.
    /// </summary>
    public class FinanceLocation : INotifyPropertyChanged
    {
        public string Location { get; set; }
        private bool _selected = false;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Selected")); }
            }
        }
        public string DisplayValue { get { return Location; } }
        /// <summary>
        /// True only for an entry whose Location equals the label set by GetTheAllLocation;
        /// CloseOuts then skips location filtering.
        /// </summary>
        public bool IsAllLocation { get { return Location == "<< ALL >>"; } }
        public static FinanceLocation GetTheAllLocation() { return new FinanceLocation() { Location = "<< ALL >>" }; }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
