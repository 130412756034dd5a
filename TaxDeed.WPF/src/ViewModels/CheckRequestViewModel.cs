/*
 * Drives the check request screen of the WPF client. It loads, edits, saves, posts, revises, voids
 * and un-voids a check request and the case lines on it. Entity holds the loaded request together
 * with its Cases and CaseCheckRequests lists. SelectedCheckRequest and SelectedCaseCheckRequest
 * point into that data, and the _selectingCaseCheckRequest flag stops amount and payee
 * recalculation while bindings settle. Most commands call Save before they navigate or switch
 * requests, and the four GL operations each pass through HasPermision and ContinuePost before
 * ProcessCheckRequest. Entities holds the request ids behind the "n of m" navigation bar, and
 * DoEvents pumps the dispatcher so busy and progress text can paint during long synchronous work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using Telerik.Windows.Controls;
using ViewModelBase = TaxDeed.WPF.Utility.ViewModelBase;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;

namespace TaxDeed.WPF.ViewModels
    {
    /// <summary>
    /// Every bindable property raises PropertyChanged with its name as a literal string. Several
    /// computed properties (CheckRequestInfo, HasNoCases, CanEditCheckRequest and others) are
    /// refreshed only when some other member raises their name, so renaming or adding a property
    /// means updating those string lists too.
    /// </summary>
    public class CheckRequestViewModel : ViewModelBase, INotifyPropertyChanged
        {
        /// <summary>
        /// Backs IsBusy. Methods that can run inside an operation that is already busy (AddCase,
        /// DeleteCase) record the previous value and clear it only if they were the ones to set it,
        /// so an outer loop keeps its indicator on.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Set while selection-related notifications are raised from the Entity, SelectedCase and
        /// SelectedCaseCheckRequest setters. UpdateCheckRequestBalanceAmounts and
        /// UpdateCheckRequestParty return early while it is true. It is a plain bool rather than a
        /// counter, so whichever setter finishes first turns it off.
        /// </summary>
        private bool _selectingCaseCheckRequest;
        /// <summary>
        /// Backing field for Entity, which holds the loaded request with its Cases and
        /// CaseCheckRequests lists. The getter creates it on demand, so most code dereferences
        /// Entity without a null check.
        /// </summary>
        private CheckRequestPostParms _entity;
        /// <summary>
        /// Ordered check request ids that the first, previous, next, last and choose commands move
        /// through. SelectedIndex is a 0-based position in this list, and CaseNavigation shows it
        /// as "n of m".
        /// </summary>
        private List<long> _entities;
        /// <summary>
        /// The request being edited. It is normally the same object as Entity.CheckRequest,
        /// assigned right after Entity in OpenCheckRequest(long) and through GetCheckRequestEntity
        /// in AddCheckRequest.
        /// </summary>
        private CheckRequest _selectedCheckRequest;
        private Case _selectedCase;
        /// <summary>
        /// The selected case line. When it is null, the getter fills it with the first line of
        /// Entity, so merely reading the property can change this field.
        /// </summary>
        private CaseCheckRequest _selectedCaseCheckRequest;
        /// <summary>
        /// Filled from Singleton.GetStates on the first read of States.
        /// </summary>
        private ObservableCollection<string> _states;
        /// <summary>
        /// Re-entrancy flag for PostCheckRequest. It is true only while a post is in progress.
        /// </summary>
        private bool _postingCheckRequest;
        /// <summary>
        /// Settings wrapper built on first use of the Setting property and then kept for the life
        /// of this view model. Setting changes made elsewhere are not seen until a new instance is
        /// created.
        /// </summary>
        private Retriever _retriever;
        /// <summary>
        /// Cache of the active request types that have fees. It is filled on the first read of
        /// CheckRequestTypes and used for type lookups both by id and by program control value.
        /// </summary>
        private ObservableCollection<CheckRequestType> _CheckRequestTypes;
        /// <summary>
        /// Cache of sheriffs, with an empty Sheriff inserted at index 0.
        /// </summary>
        private ObservableCollection<Sheriff> _sheriffs;
        /// <summary>
        /// 1-based number of the sheriff currently being processed in
        /// CreateSheriffChecksForSaleDate. CreateSheriffCheckRequest reads it for its progress
        /// text.
        /// </summary>
        private long _currentSheriffToProcess;
        /// <summary>
        /// Number of sheriffs returned for the chosen auction date: the y in "Sheriff # x of y".
        /// </summary>
        private long _totalSheriffsToProcess;

        public CheckRequestViewModel()
            {
            // Services are not touched at design time. At run time, approval levels are loaded
            // into a static used by every CheckRequest.
            if (NavigationController.IsInDesignMode == false)
                {
                SubscribeToEvents();
                // CheckRequest.ApprovalLevels is static, so each constructed view model reloads
                // the levels that every CheckRequest and ShowApprovalQueues read.
                CheckRequest.ApprovalLevels = ServiceLocator.ApprovalLevelService.GetAll();
                }
            }

        /// <summary>
        /// Attaches the Closing and OpenCheckRequest handlers. UnSubscribeToEvents removes exactly
        /// these two, so any handler added here needs a matching removal there.
        /// </summary>
        public void SubscribeToEvents()
            {
            GetEvent<Closing>().Subscribe(Closing);
            GetEvent<OpenCheckRequest>().Subscribe(OpenCheckRequest);
            }

        /// <summary>
        /// Detaches the same two handlers that SubscribeToEvents attached.
        /// </summary>
        public override void UnSubscribeToEvents()
            {
            GetEvent<Closing>().Unsubscribe(Closing);
            GetEvent<OpenCheckRequest>().Unsubscribe(OpenCheckRequest);
            }

        /// <summary>
        /// The bool payload of the Closing event is not used. Save itself returns at once when no
        /// request is loaded.
        /// </summary>
        private void Closing(bool value)
            {
            // Any pending edits are saved when the application closes.
            Save();
            }

        private void ShowBusy(bool value)
            {
            IsBusy = value;
            }

        /// <summary>
        /// Bound to the busy indicator. Setting it true resets ProcessingMessage to "Processing..."
        /// before notifying, so loops that write their own progress text (Save, AddBySearchCases)
        /// set IsBusy first and the message after it.
        /// </summary>
        public bool IsBusy
            {
            get { return _isBusy; }
            set
                {
                _isBusy = value;
                // The generic text is restored only when busy starts, so a custom message set
                // while busy stays until the next busy period.
                if (_isBusy)
                    {
                    ProcessingMessage = "Processing...";
                    }
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                    }
                }
            }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each command getter builds a new command object on every read, wrapping the method
        /// below. The commands carry no state of their own.
        /// </summary>
        public System.Windows.Input.ICommand ShowHomeCommand
            {
            get { return new SimpleDelegateCommand(ShowHome); }
            }

        /// <summary>
        /// Like the other navigation commands, this calls Save first. Save does nothing when no
        /// request is loaded, so the command also works from an empty screen.
        /// </summary>
        public void ShowHome()
            {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
            }

        public System.Windows.Input.ICommand ShowMenuCommand
            {
            get { return new SimpleDelegateCommand(ShowMenu); }
            }

        /// <summary>
        /// Saves before showing the navigation menu, in the same save-then-navigate order as
        /// ShowHome.
        /// </summary>
        public void ShowMenu()
            {
            Save();
            NavigationController.ShowNavigationMenu();
            }

        public System.Windows.Input.ICommand OpenCurrentCaseCommand
            {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
            }

        /// <summary>
        /// Saves the current request and then returns to the active case. If Save flagged
        /// NeedToReloadCase because the active case is on this request, the busy indicator is
        /// painted before the slower reload.
        /// </summary>
        public void OpenCurrentCase()
            {
            try
                {
                Save();
                // The busy indicator is shown only when the case screen will have to reload, which
                // is the slow path.
                if (Singleton.NeedToReloadCase)
                    {
                    IsBusy = true;
                    DoEvents();
                    }
                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
                }
            finally
                {
                // Cleared in finally so a failed navigation does not leave the screen busy. When
                // the reload flag was false, IsBusy was never raised, and this only re-sends the
                // notification.
                IsBusy = false;
                }
            }

        public System.Windows.Input.ICommand ShowFullStatusCommand
            {
            get { return new SimpleDelegateCommand(ShowFullStatus); }
            }

        /// <summary>
        /// Shows the selected request's QueueStatus text in a message box.
        /// </summary>
        private void ShowFullStatus()
            {
            _messageBoxService.Show(SelectedCheckRequest.QueueStatus, "Queue Status");
            }

        public System.Windows.Input.ICommand ShowDetailCommand
            {
            get { return new SimpleDelegateCommand(ShowDetail); }
            }

        /// <summary>
        /// Opens the selected case in the CaseDetail workspace. A case whose Id is 0 has never been
        /// saved and is not opened.
        /// </summary>
        private void ShowDetail()
            {
            if (SelectedCase == null || SelectedCase.Id == 0)
                {
                return;
                }
            Save();

            // Pumped so the busy state paints before navigation and the case load start.
            IsBusy = true;
            DoEvents();
            // The switch to CaseDetail is requested before the OpenCase event carries the case id.
            NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
            GetEvent<OpenCase>().Publish(SelectedCase.Id);
            IsBusy = false;
            }

        public System.Windows.Input.ICommand EditDetailsCommand
            {
            get { return new DelegateCommand(EditDetails); }
            }

        /// <summary>
        /// Opens the queue detail window for the selected line's request. When it closes, the
        /// field-length properties are re-raised so the button text and flags reflect whatever the
        /// window left in the request's fields.
        /// </summary>
        private void EditDetails()
            {
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null)
                {
                return;
                }
            CheckRequestQueueDetailViewModelParams p = new CheckRequestQueueDetailViewModelParams();
            p.CheckRequest = SelectedCaseCheckRequest.CheckRequest;

            p = NavigationController.ShowCheckRequestQueueDetailWindow(p);
            RefreshPeopleSoftFields();
            }

        /// <summary>
        /// Caption for the field-length edit button. It reads "Fix ..." when the selected request
        /// fails its field-length check and "Edit ..." otherwise. It is computed on every read and
        /// refreshed through RefreshPeopleSoftFields.
        /// </summary>
        public string PeopleSoftEditText
            {
            get
                {
                // With no line or no request, the fields count as passing.
                if (SelectedCaseCheckRequest?.CheckRequest?.PassesPeopleSoftFieldLengths ?? true)
                    {
                    return "Edit PeopleSoft Fields";
                    }
                else
                    {
                    return "Fix PeopleSoft Fields";
                    }
                }
            }

        public System.Windows.Input.ICommand RefreshPeopleSoftFieldsCommand
            {
            get { return new DelegateCommand(RefreshPeopleSoftFields); }
            }

        /// <summary>
        /// These three properties are computed from the selected request, so raising their names is
        /// the only way bindings learn that the underlying fields changed. It runs after the queue
        /// detail window closes and is also exposed as a command.
        /// </summary>
        private void RefreshPeopleSoftFields()
            {
            if (PropertyChanged != null)
                {
                PropertyChanged(this, new PropertyChangedEventArgs("PeopleSoftEditText"));
                PropertyChanged(this, new PropertyChangedEventArgs("PassesPeopleSoftFieldLengths"));
                PropertyChanged(this, new PropertyChangedEventArgs("NotPassesPeopleSoftFieldLengths"));
                }
            }

        /// <summary>
        /// Same test as PeopleSoftEditText. It is true when nothing is selected or when the
        /// selected request passes, and false only when a request is present and fails.
        /// </summary>
        public bool PassesPeopleSoftFieldLengths
            {
            get
                {
                if (SelectedCaseCheckRequest?.CheckRequest?.PassesPeopleSoftFieldLengths ?? true)
                    {
                    return true;
                    }
                else
                    {
                    return false;
                    }
                }
            }

        /// <summary>
        /// Inverse of PassesPeopleSoftFieldLengths, for bindings that need the opposite state.
        /// </summary>
        public bool NotPassesPeopleSoftFieldLengths
            {
            get
                {
                return !PassesPeopleSoftFieldLengths;
                }
            }

        /// <summary>
        /// Read from Singleton.Setting on every access. When it is true, the party-copy methods
        /// join both address lines into Address1 and clear Address2.
        /// </summary>
        public bool EnforcePeopleSoftFieldLengths
            {
            get
                {
                return Singleton.Setting.EnforcePeopleSoftFieldLengths;
                }
            }

        public System.Windows.Input.ICommand ShowAccountingLinkCommand
            {
            // Enabled only while a case line is selected. The action itself also requires the
            // line's request to be saved (Id not 0).
            get { return new DelegateCommand(ShowAccountingLinks, IsCaseCheckRequestSelected); }
            }

        private void ShowAccountingLinks()
            {
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null || SelectedCaseCheckRequest.CheckRequest.Id == 0)
                {
                return;
                }
            AccountLinkParms p = new AccountLinkParms();
            p.CheckRequest = SelectedCaseCheckRequest.CheckRequest;

            NavigationController.ShowAccountingLinksWindow(p);
            }

        /// <summary>
        /// Re-reads the current request from storage and replaces Entity and SelectedCheckRequest,
        /// which discards in-memory edits. The post, revise, void and un-void handlers call it
        /// after ProcessCheckRequest throws. A request whose Id is 0 is not reopened, but the
        /// CurrentCaseLoaded notification is still raised.
        /// </summary>
        public void ReLoad()
            {
            TraceLogging.LogInfo("ReLoadCheckRequest", SelectedCase);

            try
                {
                IsBusy = true;

                if (Entity != null && Entity.CheckRequest != null && Entity.CheckRequest.Id > 0)
                    {
                    // OpenCheckRequest(long) sets IsBusy and clears it in its own finally, so the
                    // indicator is already off before the notification below. The outer finally
                    // then clears it again.
                    OpenCheckRequest(Entity.CheckRequest.Id);
                    }
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentCaseLoaded"));
                    }
                }
            finally
                {
                IsBusy = false;
                }
            }

        /// <summary>
        /// Visible only while NavigationController reports a loaded current case. It is recomputed
        /// on each read and refreshed by ReLoad.
        /// </summary>
        public Visibility CurrentCaseLoaded
            {
            get
                {
                if (NavigationController.CurrentCaseLoaded == false)
                    {
                    return Visibility.Collapsed;
                    }
                else
                    {
                    return Visibility.Visible;
                    }
                }
            }

        /// <summary>
        /// Sets Singleton.NeedToReloadCase when the active case is one of this request's cases. It
        /// only ever sets the flag; nothing in this class clears it. OpenCurrentCase reads the flag
        /// to decide whether to show busy.
        /// </summary>
        private void CheckToReloadCase()
            {
            foreach (Domain.Entities.Case @case in Entity.Cases)
                {
                if (@case.Id == Singleton.ActiveCaseId)
                    {
                    Singleton.NeedToReloadCase = true;
                    }
                }
            }

        /// <summary>
        /// True when at least one approval level is in the static list. It is false while the list
        /// is null, as at design time when the constructor skips loading.
        /// </summary>
        public bool ShowApprovalQueues
            {
            get
                {
                List<ApprovalLevel> levels = CheckRequest.ApprovalLevels;
                if (levels == null)
                    {
                    return false;
                    }
                else
                    {
                    return levels.Count() > 0;
                    }
                }
            }

        /// <summary>
        /// Writes the selected request and then every case line back through the service, with one
        /// Modify call per line and a "Saving n of m" message pumped before each. Afterwards it
        /// flags the active case for reload when that case is on this request. Most commands in
        /// this class call it before navigating, posting or switching requests.
        /// </summary>
        public void Save()
            {
            // Entity's getter never returns null, so in practice this returns early only when no
            // request is selected.
            if (Entity == null || SelectedCheckRequest == null)
                {
                return;
                }
            try
                {
                IsBusy = true;

                DoEvents();

                // The request row is modified before its case lines.
                ServiceLocator.CheckRequestService.Modify(SelectedCheckRequest);

                // cnt is the 1-based number of the line being saved and ttl is the line count.
                // With 5 lines, the messages run from "Saving 1 of 5" to "Saving 5 of 5".
                long cnt = 0;
                long ttl = 0;

                if (Entity != null && Entity.CaseCheckRequests != null)
                    {
                    ttl = Entity.CaseCheckRequests.Count;
                    }
                foreach (CaseCheckRequest @case in Entity.CaseCheckRequests)
                    {
                    cnt++;
                    ProcessingMessage = "Saving " + cnt + " of " + ttl;
                    // The progress message is pumped before each line is saved, so "Saving 2 of 5"
                    // shows while the save is running.
                    DoEvents();
                    ServiceLocator.CaseCheckRequestService.Modify(@case);
                    }

                // The active case is flagged for reload when it is on this request, so the case
                // screen does not show stale check requests.
                CheckToReloadCase();
                }
            finally
                {
                // Clears IsBusy on exit, even when Save is called from inside another busy
                // operation. Callers that still need the indicator afterwards set IsBusy again, as
                // PostCheckRequest does.
                IsBusy = false;
                }
            }

        public System.Windows.Input.ICommand ShowApprovalQueueCommand
            {
            get { return new DelegateCommand(ShowApprovalQueue); }
            }

        /// <summary>
        /// Saves and closes the current request, then opens the approval queue window. If the user
        /// picks a saved request there, the case of its first line is opened in CaseDetail; the
        /// request itself is not shown on this screen.
        /// </summary>
        private void ShowApprovalQueue()
            {
            Save();
            SelectedCheckRequest = null;
            Entity = null;
            Entities.Clear();
            CaseNavigationVisible = Visibility.Collapsed;

            // Called with null parameters. The returned object carries the request the user chose,
            // if any.
            ApprovalQueueParms p = NavigationController.ShowApprovalQueueWindow(null);
            if (p.CheckRequest != null && p.CheckRequest.Id > 0)
                {
                try
                    {
                    IsBusy = true;
                    DisplayMessage("Opening Case...");
                    // The lines are fetched by request id from the accounting service, because
                    // Entity was cleared above.
                    List<CaseCheckRequest> cs = ServiceLocator.AccountingService.GetCaseCheckRequestsByCheckRequest(p.CheckRequest.Id);

                    // The case of the first line on the chosen request is opened. Requests with no
                    // line or no case id stay closed.
                    if (cs != null && cs.Count > 0 && cs[0] != null)
                        {
                        if (cs[0].CaseId.GetValueOrDefault() > 0)
                            {
                            NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                            GetEvent<OpenCase>().Publish(cs[0].CaseId.GetValueOrDefault());
                            }
                        }
                    }
                finally
                    {
                    IsBusy = false;
                    }
                }
            }

        /// <summary>
        /// Parameters object passed to ProcessCheckRequest. It also holds the loaded request and
        /// its Cases and CaseCheckRequests lists, which several methods keep in step.
        /// </summary>
        public CheckRequestPostParms Entity
            {
            get
                {
                // Created lazily with its message handler attached, so the getter never returns
                // null.
                if (_entity == null)
                    {
                    _entity = new CheckRequestPostParms();
                    _entity.TheMessage += new CheckRequestPostParms.MessageHandler(DisplayMessage);
                    }
                return _entity;
                }
            set
                {
                // Handlers are detached from the previous parameters object before switching, so
                // its messages no longer update this screen.
                if (_entity != null)
                    {
                    try
                        {
                        // A delegate built from the same method and target removes the earlier
                        // subscription. Any exception here is swallowed so the switch always
                        // completes.
                        _entity.TheMessage -= new CheckRequestPostParms.MessageHandler(DisplayMessage);
                        }
                    catch { }
                    }

                // A null value is stored as is, and the next read of Entity then creates a new
                // empty parameters object.
                _entity = value;

                if (_entity != null)
                    {
                    _entity.TheMessage += new CheckRequestPostParms.MessageHandler(DisplayMessage);
                    }

                if (PropertyChanged != null)
                    {
                    // The flag is raised while bindings react to the new Entity. Any command or
                    // setter those bindings trigger then skips the amount recalculation and the
                    // party refresh, so a half-bound screen cannot overwrite stored totals or
                    // payee fields.
                    _selectingCaseCheckRequest = true;
                    PropertyChanged(this, new PropertyChangedEventArgs("Entity"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                    _selectingCaseCheckRequest = false;
                    }
                }
            }

        /// <summary>
        /// Handler for the parameters object's TheMessage event. It shows the text and pumps the
        /// dispatcher so the text paints while the service call is still running on the UI thread.
        /// </summary>
        private void DisplayMessage(string message)
            {
            ProcessingMessage = message;
            DoEvents();
            }

        /// <summary>
        /// The getter creates an empty list on demand, so callers can Clear, Add and Count without
        /// null checks. Only the setter raises a notification; Clear and Add on the list itself do
        /// not.
        /// </summary>
        public List<long> Entities
            {
            get
                {
                if (_entities == null)
                    {
                    _entities = new List<long>();
                    }
                return _entities;
                }
            set
                {
                _entities = value;
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("Entities"));
                    }
                }
            }

        /// <summary>
        /// -1 means no position. The navigation commands set a position before they call
        /// OpenSelectedCase.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Text such as "2 of 5" shown in the navigation bar.
        /// </summary>
        private string _caseNavigation = "";
        /// <summary>
        /// The navigation bar starts hidden and is made visible only for a list of more than one
        /// id.
        /// </summary>
        private Visibility _caseNavigationVisible = Visibility.Collapsed;

        /// <summary>
        /// Opens the request whose id sits at SelectedIndex in _entities, saving and clearing the
        /// current one first, and then updates the "n of m" label. It is used by the navigation
        /// commands, by the batch path of OpenCheckRequest(long) and at the end of the sheriff run.
        /// </summary>
        private void OpenSelectedCase()
            {
            // The index must fall inside the list. For example, with 3 ids an index of 0 to 2
            // passes. The current request is saved and cleared before the next one is loaded.
            if (_entities != null && _entities.Count() >= SelectedIndex + 1)
                {
                Save();
                SelectedCheckRequest = null;
                Entity = null;
                OpenCheckRequest(_entities[SelectedIndex]);
                // The label is 1-based: an index of 1 in a list of 5 shows "2 of 5".
                CaseNavigation = (SelectedIndex + 1).ToString() + " of " + CaseCount().ToString();
                }

            // This only ever makes the bar visible. Callers that clear the list, such as
            // ShowApprovalQueue and AddCheckRequest, hide it.
            if (_entities != null && _entities.Count() > 1)
                {
                CaseNavigationVisible = Visibility.Visible;
                }
            }

        /// <summary>
        /// Number of ids in the navigation list, or 0 while the list field is still null.
        /// </summary>
        private int CaseCount()
            {
            if (_entities != null)
                {
                return _entities.Count();
                }
            return 0;
            }

        /// <summary>
        /// Each navigation command pairs its action with a can-execute method, and the actions
        /// repeat their own bounds checks as well.
        /// </summary>
        public System.Windows.Input.ICommand OpenNextCaseCommand
            {
            get { return new DelegateCommand(OpenNextCase, OpenNextCaseCanExecute); }
            }

        public System.Windows.Input.ICommand OpenPrevCaseCommand
            {
            get { return new DelegateCommand(OpenPrevCase, OpenPrevCaseCanExecute); }
            }

        public System.Windows.Input.ICommand OpenFirstCaseCommand
            {
            get { return new DelegateCommand(OpenFirstCase, OpenFirstCaseCanExecute); }
            }

        public System.Windows.Input.ICommand OpenLastCaseCommand
            {
            get { return new DelegateCommand(OpenLastCase, OpenLastCaseCanExecute); }
            }

        public System.Windows.Input.ICommand OpenChooseCaseCommand
            {
            get { return new DelegateCommand(OpenChooseCase, OpenChooseCaseCanExecute); }
            }

        /// <summary>
        /// With 3 ids, index 1 gives 2 &lt; 3, so Next is enabled. At index 2, 3 &lt; 3 is false,
        /// so it is disabled.
        /// </summary>
        public bool OpenNextCaseCanExecute()
            {
            return SelectedIndex + 1 < CaseCount();
            }

        /// <summary>
        /// Repeats the can-execute bound, so Next at the last id does nothing.
        /// </summary>
        private void OpenNextCase()
            {
            if (SelectedIndex + 1 >= CaseCount())
                {
                return;
                }
            SelectedIndex = SelectedIndex + 1;
            OpenSelectedCase();
            }

        /// <summary>
        /// Enabled at any position after the first.
        /// </summary>
        public bool OpenPrevCaseCanExecute()
            {
            return SelectedIndex > 0;
            }

        private void OpenPrevCase()
            {
            if (SelectedIndex == 0)
                {
                return;
                }
            SelectedIndex = SelectedIndex - 1;
            OpenSelectedCase();
            }

        /// <summary>
        /// Uses the same test as Previous, because at index 0 there is nothing earlier to jump to.
        /// </summary>
        public bool OpenFirstCaseCanExecute()
            {
            return SelectedIndex > 0;
            }

        /// <summary>
        /// Only an empty list stops it. The first id is reopened even when it is already current.
        /// </summary>
        private void OpenFirstCase()
            {
            if (CaseCount() == 0)
                {
                return;
                }
            SelectedIndex = 0;
            OpenSelectedCase();
            }

        public bool OpenLastCaseCanExecute()
            {
            // Requires at least two items and a position before the last one.
            return CaseCount() > 1 && SelectedIndex + 1 < CaseCount();
            }

        /// <summary>
        /// Jumps to CaseCount() - 1; with 4 ids, that is index 3.
        /// </summary>
        private void OpenLastCase()
            {
            if (CaseCount() == 0)
                {
                return;
                }
            SelectedIndex = CaseCount() - 1;
            OpenSelectedCase();
            }

        /// <summary>
        /// Choosing by number is offered only when there is more than one id.
        /// </summary>
        public bool OpenChooseCaseCanExecute()
            {
            return CaseCount() > 1;
            }

        /// <summary>
        /// Shows a Telerik RadWindow prompt owned by the main window. The typed text is handled in
        /// OnPromptChangeCaseSelection through the Closed callback.
        /// </summary>
        private void OpenChooseCase()
            {
            var dialogParameters = new DialogParameters();
            dialogParameters.Content = "Navigate to Item #";
            dialogParameters.Closed = OnPromptChangeCaseSelection;
            dialogParameters.Owner = App.Current.MainWindow;
            dialogParameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();

            RadWindow.Prompt(dialogParameters);
            }

        /// <summary>
        /// A null or empty answer, as from cancelling or leaving the box blank, does nothing. For
        /// example, typing 3 with 5 ids gives SelectedIndex 2, while typing 6 or "abc" shows the
        /// range message.
        /// </summary>
        private void OnPromptChangeCaseSelection(object sender, WindowClosedEventArgs e)
            {
            if (e.PromptResult != null && e.PromptResult != String.Empty)
                {
                int i = 0;
                // Non-numeric input leaves i at 0, which then fails the range check below. The
                // user types a 1-based item number and it is converted to the 0-based index.
                int.TryParse(e.PromptResult, out i);

                if (i < 1 || i > CaseCount())
                    {
                    _messageBoxService.Show("Item # must be between 1 and " + CaseCount(), "Invalid Item Number", MessageboxService.GenericMessageBoxButton.Ok, null);
                    return;
                    }
                SelectedIndex = i - 1;
                OpenSelectedCase();
                }
            }

        /// <summary>
        /// 0-based position in _entities. It is stored without a range check, so callers check
        /// bounds before setting it.
        /// </summary>
        public int SelectedIndex
            {
            get
                {
                return _selectedIndex;
                }

            set
                {
                _selectedIndex = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedIndex"));
                }
            }

        /// <summary>
        /// Label text, set by OpenSelectedCase.
        /// </summary>
        public string CaseNavigation
            {
            get
                {
                return _caseNavigation;
                }

            set
                {
                _caseNavigation = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CaseNavigation"));
                }
            }

        /// <summary>
        /// Visibility of the navigation bar. It is set to Collapsed when the list is cleared and to
        /// Visible by OpenSelectedCase when there is more than one id.
        /// </summary>
        public Visibility CaseNavigationVisible
            {
            get
                {
                return _caseNavigationVisible;
                }

            set
                {
                _caseNavigationVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CaseNavigationVisible"));
                }
            }

        /// <summary>
        /// Only the first queue entry is examined. No queue, or a first entry that is missing,
        /// unsaved or void, allows revise or void. When the setting blocks approved items, any
        /// approval blocks it. Otherwise only an entry that is approved and still valid blocks it.
        /// </summary>
        public bool OkToReviseORVoid()
            {
            // With nothing selected, the null-conditional gives null, and null == 0 is false.
            // Control then goes to the else branch, where q is null and the method returns true.
            if (SelectedCaseCheckRequest?.CheckRequest?.CheckRequestQueues.Count == 0)
                {
                // not in the ApprovalQueue
                return true;
                }
            else
                {
                // This reads the first queue entry, while the revise, void and un-void handlers
                // fetch the last one with LastOrDefault.
                CheckRequestQueue q = SelectedCaseCheckRequest?.CheckRequest?.CheckRequestQueues.ElementAt(0);

                if (q == null || q.Id == 0 || q.IsVoid)
                    {
                    return true;
                    }
                // Under this setting, any entry whose Approved is true blocks the action, whether
                // or not it is still valid.
                if (Singleton.Setting.PreventApprovedCheckRequestsFromBeingDeniedVodied)
                    {
                    if (q.Approved == true)
                        {
                        return false;
                        }
                    }

                return !q.IsApprovedAndValid;
                }
            }

        /// <summary>
        /// With nothing selected, the null-conditional makes the comparison null &gt; 0, which is
        /// false.
        /// </summary>
        public bool HasItemInCheckRequestQueue
            {
            get
                {
                if (SelectedCaseCheckRequest?.CheckRequest?.CheckRequestQueues.Count > 0)
                    {
                    return true;
                    }
                else
                    {
                    return false;
                    }
                }
            }

        public bool DoesNotHaveItemInCheckRequestQueue
            {
            get
                {
                return !HasItemInCheckRequestQueue;
                }
            }

        /// <summary>
        /// Replacing the request raises the header, empty-hint, sheriff and queue properties that
        /// are derived from it.
        /// </summary>
        public CheckRequest SelectedCheckRequest
            {
            get { return _selectedCheckRequest; }
            set
                {
                _selectedCheckRequest = value;
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCheckRequest"));
                    PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestInfo"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                    PropertyChanged(this, new PropertyChangedEventArgs("ShowSheriffs"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasItemInCheckRequestQueue"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DoesNotHaveItemInCheckRequestQueue"));
                    }
                // Switching requests always clears the selected line, which falls back to the
                // first line of the new entity, and then refreshes the total.
                SelectedCaseCheckRequest = null;
                // Runs after SelectedCaseCheckRequest's setter has reset the selection flag, so
                // for a non-null request the total is recomputed from Entity's lines.
                UpdateCheckRequestBalanceAmounts();
                }
            }

        /// <summary>
        /// Raises SelectedCaseReceipt with the selection flag on, so handlers triggered by that
        /// binding skip amount and party recalculation.
        /// </summary>
        public Case SelectedCase
            {
            get { return _selectedCase; }
            set
                {
                _selectedCase = value;
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCase"));
                    _selectingCaseCheckRequest = true;
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseReceipt"));
                    _selectingCaseCheckRequest = false;
                    }
                }
            }

        /// <summary>
        /// Method form of CaseCheckRequestSelected, for use as a command can-execute delegate.
        /// </summary>
        public bool IsCaseCheckRequestSelected()
            {
            return CaseCheckRequestSelected;
            }

        /// <summary>
        /// True once a line is selected. Reading it can auto-select the first line of Entity
        /// through the SelectedCaseCheckRequest getter.
        /// </summary>
        public bool CaseCheckRequestSelected
            {
            get
                {
                return SelectedCaseCheckRequest != null;
                }
            }

        /// <summary>
        /// When nothing is selected, the first case line of the request is chosen automatically.
        /// This makes it the line that posting validation and party updates act on.
        /// </summary>
        public CaseCheckRequest SelectedCaseCheckRequest
            {
            get
                {
                if (_selectedCaseCheckRequest == null && Entity != null && Entity.CaseCheckRequests != null && Entity.CaseCheckRequests.Count > 0)
                    {
                    _selectedCaseCheckRequest = Entity.CaseCheckRequests.ElementAt(0);
                    }
                return _selectedCaseCheckRequest;
                }
            // The flag stays on while the dependent properties are raised and the header is
            // refreshed. The finally keeps SelectedCase matching the new line even if a handler
            // throws. With no subscriber to PropertyChanged, none of this runs and SelectedCase is
            // left unchanged.
            set
                {
                _selectedCaseCheckRequest = value;
                if (PropertyChanged != null)
                    {
                    try
                        {
                        _selectingCaseCheckRequest = true;
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedCaseCheckRequest"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CaseCheckRequestSelected"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanEditCheckRequest"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditCheckRequest"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedCase"));
                        // With the flag on, this call re-raises CheckRequestInfo and returns
                        // before summing.
                        UpdateCheckRequestBalanceAmounts();
                        }
                    finally
                        {
                        if (_selectedCaseCheckRequest == null)
                            {
                            SelectedCase = null;
                            }
                        else
                            {
                            SelectedCase = _selectedCaseCheckRequest.CaseObject;
                            }
                        _selectingCaseCheckRequest = false;
                        }
                    }
                }
            }

        /// <summary>
        /// Posted here means that a check request number greater than zero has been assigned. A
        /// null or 0 number counts as not posted.
        /// </summary>
        public bool CheckRequestHasBeenPosted
            {
            get
                {
                if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null)
                    {
                    return false;
                    }
                return SelectedCaseCheckRequest.CheckRequest.CheckRequestNumber.GetValueOrDefault() > 0;
                }
            }

        /// <summary>
        /// Computed from CanPostCheckRequest on every read. The empty setter lets a two-way binding
        /// write to it with no effect.
        /// </summary>
        public bool CanEditCheckRequest
            {
            get { return CanPostCheckRequest(); }
            set
                {
                }
            }

        /// <summary>
        /// Opposite of CanEditCheckRequest, with the same empty setter.
        /// </summary>
        public bool CanNotEditCheckRequest
            {
            get { return !CanPostCheckRequest(); }
            set
                {
                }
            }

        /// <summary>
        /// False when no request is loaded. It is also the can-execute for the post command and is
        /// checked again inside PostCheckRequest.
        /// </summary>
        private bool CanPostCheckRequest()
            {
            if (SelectedCheckRequest == null)
                {
                return false;
                }
            // Editing and posting are allowed only before the request is posted or voided.
            return !SelectedCheckRequest.IsPosted() && !SelectedCheckRequest.IsVoided();
            }

        /// <summary>
        /// Revise and void share this test, because VoidCheckRequestCommand also uses it as its
        /// can-execute.
        /// </summary>
        public bool CanReviseCheckRequest()
            {
            if (SelectedCheckRequest == null)
                {
                return false;
                }
            return SelectedCheckRequest.IsPosted();
            }

        /// <summary>
        /// Un-void is offered only for a voided request.
        /// </summary>
        public bool CanUnVoidCheckRequest()
            {
            if (SelectedCheckRequest == null)
                {
                return false;
                }
            return SelectedCheckRequest.IsVoided();
            }

        /// <summary>
        /// Recomputes the request total when the bound view reports a finished row edit.
        /// </summary>
        public System.Windows.Input.ICommand RowEditCompleteCommand
            {
            get { return new DelegateCommand(UpdateCheckRequestBalanceAmounts); }
            }

        /// <summary>
        /// Raises CheckRequestInfo. Then, unless a selection change is in progress, it sets
        /// SelectedCheckRequest.Amount to the sum of all case line amounts in Entity. It is called
        /// after a line is added or removed, after selection changes, after each GL operation and
        /// from RowEditCompleteCommand.
        /// </summary>
        private void UpdateCheckRequestBalanceAmounts()
            {
            if (PropertyChanged != null)
                {
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestInfo"));
                }
            // CheckRequestInfo is always re-raised, but the total is not recomputed while a
            // selection change is in progress. This keeps the header text current without writing
            // Amount back during rebinding.
            if (_selectingCaseCheckRequest == true)
                {
                return;
                }

            if (SelectedCheckRequest == null)
                {
                return;
                }
            // The request total is the sum of its case lines, with a missing amount counted as
            // zero. For example, 100.00 + 25.50 + (no amount) gives 125.50. The sum covers every
            // case on the request, not just the selected one.
            decimal amount = 0;

            foreach (CaseCheckRequest @case in Entity.CaseCheckRequests)
                {
                amount += @case.Amount.GetValueOrDefault();
                }

            // The new total is set only on the in-memory request; the next Save writes it.
            SelectedCheckRequest.Amount = amount;
            }

        /// <summary>
        /// Method form of CheckRequestSelected, for can-execute delegates.
        /// </summary>
        public bool IsCheckRequestSelected()
            {
            return CheckRequestSelected;
            }

        public bool CheckRequestSelected
            {
            get
                {
                return SelectedCheckRequest != null;
                }
            }

        /// <summary>
        /// Enabled when a case line is selected, although the report covers the whole request.
        /// </summary>
        public System.Windows.Input.ICommand PrintCheckRequestCommand
            {
            get { return new DelegateCommand(PrintCheckRequest, IsCaseCheckRequestSelected); }
            }

        /// <summary>
        /// Opens the "checkrequests" report with the request id as its "checkrequestid" parameter.
        /// </summary>
        private void PrintCheckRequest()
            {
            ShowReport("checkrequests", "checkrequestid", SelectedCheckRequest.Id.ToString());
            }

        /// <summary>
        /// Saves so the report reads what is on screen, switches to the Reports workspace, and
        /// publishes OpenReportWithParms with the report name, parameter, value and this request's
        /// case ids.
        /// </summary>
        private void ShowReport(string programcontrol, string param, string value)
            {
            try
                {
                IsBusy = true;

                Save();

                NavigationController.NavigateToWorkspace(Workspace.Reports);

                // GetCaseIds supplies the comma-separated ids of Entity.Cases.
                GetEvent<OpenReportWithParms>().Publish(ReportParms.Create(programcontrol, param, value, GetCaseIds()));
                }
            finally
                {
                IsBusy = false;
                }
            }

        private string GetCaseIds()
            {
            // Case ids joined with commas and no spaces, for example "12,15,40". An empty request
            // gives an empty string.
            string s = "";
            foreach (Case @case in Entity.Cases)
                {
                if (s.IsEmpty() == false)
                    {
                    s += ",";
                    }
                s += @case.Id;
                }
            return s;
            }

        public System.Windows.Input.ICommand AddCheckRequestCommand
            {
            get { return new DelegateCommand(AddCheckRequest); }
            }

        /// <summary>
        /// Starts a blank request and clears the navigation list.
        /// </summary>
        private void AddCheckRequest()
            {
            AddCheckRequest(false);
            }

        /// <summary>
        /// Saves the current request, asks the service for a new one and wraps it in fresh
        /// parameters through GetCheckRequestEntity. With skipClear true, as in the sheriff run,
        /// the navigation list and bar are left alone so that earlier requests in the run stay
        /// listed.
        /// </summary>
        private void AddCheckRequest(bool skipClear)
            {
            Save();

            // Cleared first so that the old request's selected line and notifications are reset
            // before the new one arrives.
            SelectedCheckRequest = null;

            if (skipClear == false)
                {
                Entities.Clear();
                CaseNavigationVisible = Visibility.Collapsed;
                }

            SelectedCheckRequest = ServiceLocator.CaseManagementService.CreateCheckRequest();

            GetCheckRequestEntity();

            UpdateCheckRequestBalanceAmounts();
            }

        /// <summary>
        /// Builds a new parameters object around SelectedCheckRequest, filling in the user's
        /// location preference and the logged-in user id, and makes it the current Entity. Its GL
        /// operation stays Undefined until a post, revise, void or un-void sets it.
        /// </summary>
        private CheckRequestPostParms GetCheckRequestEntity()
            {
            CheckRequestPostParms p = new CheckRequestPostParms();
            p.TheMessage += new CheckRequestPostParms.MessageHandler(DisplayMessage);

            p.Location = ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference();
            p.CheckRequest = SelectedCheckRequest;
            p.LoggedInUser = ConnectionSingleton.Instance.ActiveConnection.UserID;
            p.GLOperation = CheckRequestGLOperation.Undefined;
            Entity = p;

            return p;
            }

        public System.Windows.Input.ICommand DeleteCheckRequestCommand
            {
            get
                {
                return new DelegateCommand(DeleteCheckRequest, IsCheckRequestSelected);
                }
            }

        /// <summary>
        /// Deletes after asking for confirmation.
        /// </summary>
        private void DeleteCheckRequest()
            {
            DeleteCheckRequest(false);
            }

        /// <summary>
        /// Deletes every case line and then the request. With silent true, as in the sheriff run
        /// for a request with nothing to pay, the Yes/No prompt is skipped, but the posted, revised
        /// or voided refusal still applies.
        /// </summary>
        private void DeleteCheckRequest(bool silent)
            {
            if (SelectedCheckRequest == null)
                {
                return;
                }
            // Once posted, revised or voided, a request can only be voided, never deleted.
            if (SelectedCheckRequest.IsPosted() || SelectedCheckRequest.IsRevised() || SelectedCheckRequest.IsVoided())
                {
                _messageBoxService.Show("Check Request cannot be deleted once it has been posted, use void instead.", "Cannot Delete");
                return;
                }

            if (silent == false)
                {
                if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedCheckRequest.Note + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
                    {
                    return;
                    }
                }

            try
                {
                IsBusy = true;

                DoEvents();

                // Checked before the case lines are removed, because the check reads Entity.Cases.
                CheckToReloadCase();

                // Each line's CaseObject is dereferenced, so every line in Entity needs its case
                // loaded.
                foreach (CaseCheckRequest @case in Entity.CaseCheckRequests)
                    {
                    // Each line is detached from its case's in-memory collection as well as
                    // deleted, so an open case does not keep showing it.
                    @case.CaseObject.CaseCheckRequests.Remove(@case);
                    ServiceLocator.CaseCheckRequestService.Delete(@case);
                    }
                // The request is deleted after all of its lines.
                ServiceLocator.CheckRequestService.Delete(SelectedCheckRequest);
                }
            finally
                {
                IsBusy = false;
                }

            // Both are cleared after deletion, and the next read of Entity creates an empty
            // parameters object.
            SelectedCheckRequest = null;
            Entity = null;
            }

        /// <summary>
        /// Header text, raised by UpdateCheckRequestBalanceAmounts and the SelectedCheckRequest
        /// setter. For example, a request numbered 57 with a cashier date gives "57   ", then the
        /// status, three spaces and the date. A request with no number starts with the status.
        /// </summary>
        public string CheckRequestInfo
            {
            get
                {
                string s = "";
                if (SelectedCheckRequest != null)
                    {
                    // Format: "[number]   [status]   [MM/dd/yyyy hh:mm:ss tt]". The number is
                    // shown only once assigned, meaning greater than zero. A cashier date equal to
                    // DateTime.MinValue is omitted.
                    if (SelectedCheckRequest.CheckRequestNumber.GetValueOrDefault() > 0)
                        {
                        s += SelectedCheckRequest.CheckRequestNumber.GetValueOrDefault() + "   ";
                        }
                    s += SelectedCheckRequest.Status + "   ";
                    if (SelectedCheckRequest.CashierDate.HasValue)
                        {
                        if (SelectedCheckRequest.CashierDate != DateTime.MinValue)
                            {
                            s += SelectedCheckRequest.CashierDate.Value.ToString("MM/dd/yyyy hh:mm:ss tt");
                            }
                        }
                    }
                return s;
                }
            }

        /// <summary>
        /// Filled on the first read from Singleton.GetStates.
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

        public System.Windows.Input.ICommand OpenCheckRequestCommand
            {
            get { return new DelegateCommand(OpenCheckRequest); }
            }

        /// <summary>
        /// Saves and closes the current request, then prompts for a request number. The request
        /// opens later, from the prompt's Closed callback.
        /// </summary>
        private void OpenCheckRequest()
            {
            Save();
            SelectedCheckRequest = null;
            Entity = null;
            Entities.Clear();
            CaseNavigationVisible = Visibility.Collapsed;
            LookupByCheckRequest();
            }

        private void LookupByCheckRequest()
            {
            var dialogParameters = new DialogParameters();
            dialogParameters.Content = "Open Check Request by Check Request Number";
            dialogParameters.Closed = OnPromptClosedCheckRequestNumber;
            dialogParameters.Owner = App.Current.MainWindow;
            dialogParameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();

            RadWindow.Prompt(dialogParameters);
            }

        /// <summary>
        /// Turns the typed number into a database id through the service: CheckRequestExists first,
        /// then GetCheckRequestIdByCheckRequestNumber, then OpenCheckRequest(long).
        /// </summary>
        private void OnPromptClosedCheckRequestNumber(object sender, WindowClosedEventArgs e)
            {
            if (e.PromptResult != null && e.PromptResult != String.Empty)
                {
                string s = e.PromptResult;

                long i = 0;
                // Non-numeric text and a literal 0 both leave i at 0 and get the same message.
                long.TryParse(s, out i);

                if (i == 0)
                    {
                    _messageBoxService.Show("Check Request Number must be numeric.", "Invlaid Check Request Number");
                    return;
                    }

                if (ServiceLocator.CaseManagementService.CheckRequestExists(i))
                    {
                    OpenCheckRequest(ServiceLocator.CaseManagementService.GetCheckRequestIdByCheckRequestNumber(i));
                    }
                else
                    {
                    _messageBoxService.Show("Check Request Number Not Found.", "Check Request Number Not Found");
                    }
                }
            }

        /// <summary>
        /// Loads the request with the given database id, not its request number, as Entity and
        /// SelectedCheckRequest. For a batched request it also loads the batch's id list so the
        /// navigation bar works across the batch.
        /// </summary>
        private void OpenCheckRequest(long id)
            {
            try
                {
                IsBusy = true;
                // The service returns a parameters object, and the Entity setter attaches
                // DisplayMessage and raises Entity and HasNoCases.
                Entity = ServiceLocator.CaseManagementService.GetFullLoadedCheckRequest(id);
                SelectedCheckRequest = Entity.CheckRequest;
                // A request that belongs to a batch loads the batch's request ids for navigation.
                // The batch id equals the id of the first request created in the batch (see
                // CreateSheriffCheckRequest), so a list whose first element already equals BatchId
                // is not fetched again.
                if (SelectedCheckRequest.BatchId.GetValueOrDefault() > 0)
                    {
                    bool needToLoad = true;

                    // Example: batch 100 contains ids 100, 101 and 102. Opening 101 loads [100,
                    // 101, 102], finds 101 at index 1 and reopens it through OpenSelectedCase,
                    // which shows "2 of 3". On that second open Entities[0] is 100, so nothing is
                    // reloaded.
                    if (Entities.Count() > 0)
                        {
                        if (Entities[0] == SelectedCheckRequest.BatchId.GetValueOrDefault())
                            {
                            needToLoad = false;
                            }
                        }

                    if (needToLoad == true)
                        {
                        Entities = ServiceLocator.CaseManagementService.GetCheckRequestIdsByBatchId(SelectedCheckRequest.BatchId.GetValueOrDefault());

                        // A batch of one id gets no navigation bar and is left as opened.
                        if (Entities.Count() > 1)
                            {
                            int i = -1;
                            foreach (long p in Entities)
                                {
                                i++;
                                // When found in a multi-item batch, the request is reopened
                                // through the navigator so the "n of m" label is set. That second
                                // call does not recurse further, because Entities[0] now matches
                                // BatchId.
                                if (p == id)
                                    {
                                    SelectedIndex = i;
                                    OpenSelectedCase();
                                    return;
                                    }
                                }
                            }
                        }
                    }
                }
            finally
                {
                IsBusy = false;
                }
            }

        /// <summary>
        /// Default progress text, also restored whenever IsBusy becomes true.
        /// </summary>
        private string _processingMessage = "Processing...";

        public string ProcessingMessage
            {
            get { return _processingMessage; }
            set
                {
                _processingMessage = value;
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("ProcessingMessage"));
                    }
                }
            }

        public System.Windows.Input.ICommand PostCheckRequestCommand
            {
            get { return new DelegateCommand(PostCheckRequest, CanPostCheckRequest); }
            }

        /// <summary>
        /// Validates the selected request and each case line, asks ContinuePost for a posting date,
        /// saves, and calls ProcessCheckRequest with GLOperation Post. On failure the request is
        /// reloaded and the error is thrown on. CreateSheriffCheckRequest also calls it directly,
        /// without the command's can-execute.
        /// </summary>
        private void PostCheckRequest()
            {
            // Re-entrancy guard: a double click, or a second command fired from a DoEvents pump
            // while posting, returns at once instead of posting twice. The flag is cleared in the
            // outer finally on every exit path.
            if (_postingCheckRequest == true)
                {
                return;
                }
            _postingCheckRequest = true;

            try
                {
                // Repeated here because direct callers do not go through the command's
                // can-execute.
                if (CanPostCheckRequest() == false)
                    {
                    return;
                    }
                // Posting needs a location preference. Without one, the user is sent to
                // Preferences.
                if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty())
                    {
                    _messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
                    NavigationController.NavigateToWorkspace(Workspace.Preferences);
                    return;
                    }

                // A user without the post right must pass the override window, or the post is
                // abandoned.
                if (HasPermision(RightConstants.PostCheckRequest, "Post Check Request") == false)
                    {
                    return;
                    }

                CheckRequestPostParms p = Entity;

                // Validation stops at the first failing rule, each with its own message, in this
                // order: case line, party, name, address, city, state, zip, request date, and then
                // the amount and fees of each line.
                if (Entity.CaseCheckRequest == null)
                    {
                    _messageBoxService.Show("Cannot Post: At least one case must be on this check request", "Cannot Post");
                    return;
                    }

                if (Entity.CaseCheckRequest.PartyId.GetValueOrDefault() == 0)
                    {
                    _messageBoxService.Show("Cannot Post: Party is missing on Check Request.", "Cannot Post");
                    return;
                    }
                if (p.CheckRequest.ReceiptName.IsEmpty())
                    {
                    _messageBoxService.Show("Cannot Post: Name is missing on Check Request.", "Cannot Post");
                    return;
                    }
                if (p.CheckRequest.Address1.IsEmpty())
                    {
                    _messageBoxService.Show("Cannot Post: Address is missing on Check Request.", "Cannot Post");
                    return;
                    }
                // City, state and zip are not required for a foreign party.
                if (p.CheckRequest.City.IsEmpty() && Entity.CaseCheckRequest.IsForeignParty == false)
                    {
                    _messageBoxService.Show("Cannot Post: City is missing on Check Request.", "Cannot Post");
                    return;
                    }
                if (p.CheckRequest.State.IsEmpty() && Entity.CaseCheckRequest.IsForeignParty == false)
                    {
                    _messageBoxService.Show("Cannot Post: State is missing on Check Request.", "Cannot Post");
                    return;
                    }
                if (p.CheckRequest.Zip.IsEmpty() && Entity.CaseCheckRequest.IsForeignParty == false)
                    {
                    _messageBoxService.Show("Cannot Post: Zip is missing on Check Request.", "Cannot Post");
                    return;
                    }

                if (p.CheckRequest.RequestDate == null || p.CheckRequest.RequestDate == DateTime.MinValue)
                    {
                    _messageBoxService.Show("Cannot Post: Request Date not filled out.", "Cannot Post");
                    return;
                    }
                // The per-line checks run for every case line in Entity, not only the selected
                // one.
                foreach (CaseCheckRequest @case in Entity.CaseCheckRequests)
                    {
                    // Every case line must have a positive amount and at least one fee with a fee
                    // selected.
                    if (@case.Amount.GetValueOrDefault() <= 0)
                        {
                        _messageBoxService.Show("Cannot Post: Check Amount must be greater than zero on " + Singleton.Setting.CaseNumberLabel + " " + @case.CaseObject.CaseNumber, "Cannot Post");
                        return;
                        }
                    if (@case.CaseCheckRequestFees.Count == 0)
                        {
                        _messageBoxService.Show("Cannot Post: A Paid By Fee be assigned to the check request on " + Singleton.Setting.CaseNumberLabel + " " + @case.CaseObject.CaseNumber, "Cannot Post");
                        return;
                        }
                    foreach (CaseCheckRequestFee fee in @case.CaseCheckRequestFees)
                        {
                        if (fee.CaseFeeId.GetValueOrDefault() == 0)
                            {
                            _messageBoxService.Show("Cannot Post: Paid By Fee Not Selected on " + Singleton.Setting.CaseNumberLabel + " " + @case.CaseObject.CaseNumber, "Cannot Post");
                            return;
                            }
                        }

                    // The money still available is the sum over the fees paying this line of what
                    // each fee can still disburse. Depending on the low-funds setting, asking for
                    // more than that either blocks posting or asks the user whether to continue.
                    decimal amt = 0;

                    // Example: two fees with 300.00 and 200.00 still to disburse give amt 500.00.
                    // A line of 600.00 then exceeds it, while a line of 450.00 passes.
                    foreach (CaseCheckRequestFee fee in @case.CaseCheckRequestFees)
                        {
                        // A null fee id compares false here and adds nothing.
                        if (fee.CaseFeeId > 0)
                            {
                            amt += @case.CaseObject.AmountLeftToDisburseToCheckRequest(fee.CaseFeeId.GetValueOrDefault());
                            }
                        }

                    if (amt < @case.Amount.GetValueOrDefault())
                        {
                        // With the warning setting off, exceeding the remaining amount blocks the
                        // post. With it on, the user may answer Yes to continue.
                        if (Setting.GetCheckRequestWarningForLowFunds() == false)
                            {
                            _messageBoxService.Show("Check Request Amount cannot Not be greater than amount remaining to be disbursed of the fees it's paid by: " + amt.ToString("c") + " on " + Singleton.Setting.CaseNumberLabel + " " + @case.CaseObject.CaseNumber, "Cannot Post");
                            return;
                            }
                        else
                            {
                            if (_messageBoxService.Show("Check Request Amount should Not be greater than amount remaining to be disbursed of the fees it's paid by: " + amt.ToString("c") + " on " + Singleton.Setting.CaseNumberLabel + " " + @case.CaseObject.CaseNumber + "\n\nDo you wish to continue?", "Warning", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
                                {
                                return;
                                }
                            }
                        }
                    }
                // An empty note defaults to the description of the request's type.
                if (SelectedCheckRequest.Note.IsEmpty())
                    {
                    // The type is looked up among the cached active types by the request's type
                    // id.
                    SelectedCheckRequest.Note = CheckRequestTypes.FirstOrDefault(t => t.Id == SelectedCheckRequest.CheckRequestTypeId.GetValueOrDefault()).Description;
                    }
                // GLOperation is set before ContinuePost because it chooses the default date the
                // picker offers.
                p.GLOperation = CheckRequestGLOperation.Post;

                // False means the date window or an override was cancelled, and nothing has been
                // saved at this point.
                if (ContinuePost(p) == false)
                    {
                    return;
                    }

                // q stays null when the request has no queue entries, and QueueItemAction is then
                // left as the parameters object already holds it.
                CheckRequestQueue q = null;
                if (HasItemInCheckRequestQueue)
                    {
                    // The latest queue entry is fetched fresh from the service rather than using
                    // the loaded copy, so an approval made elsewhere since this request was opened
                    // is seen here.
                    q = ServiceLocator.CheckRequestQueueService.ById(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    q.UpdateDBCopy();

                    // A queue entry that is not both approved and still valid is flagged for
                    // validation as part of the post.
                    if (q != null && q.IsApprovedAndValid == false)
                        {
                        p.QueueItemAction = QItemAction.Validate;
                        }
                    }

                try
                    {
                    IsBusy = true;

                    DoEvents();
                    // Save writes the request, its lines and any note set above before processing
                    // starts.
                    Save();
                    // Save clears IsBusy in its own finally, so busy is raised again for the
                    // processing call that follows.
                    IsBusy = true;

                    // Save has just persisted the request and every case line, so the processing
                    // call is told not to save the cases again.
                    p.SkipCaseSaves = true;
                    // The service receives p with its GLOperation, date override and queue action
                    // already set.
                    ServiceLocator.CaseManagementService.ProcessCheckRequest(p);
                    // Flags the active case for reload, since its check requests have changed.
                    CheckToReloadCase();
                    }
                catch (Exception expect)
                    {
                    // If processing throws, the request is reloaded from storage so the screen
                    // matches what was actually written, and then the original error propagates.
                    // If even the reload fails, the screen state cannot be trusted and the
                    // application shuts down.
                    try
                        {
                        ReLoad();
                        }
                    catch (Exception e)
                        {
                        TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + e.ToString());
                        _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                        System.Windows.Application.Current.Shutdown();
                        return;
                        }
                    throw expect;
                    }
                finally
                    {
                    IsBusy = false;
                    }

                // After a successful post, the edit, posted and queue flags are re-raised so the
                // buttons reflect the new status, and the total is recomputed.
                PropertyChanged(this, new PropertyChangedEventArgs("CanEditCheckRequest"));
                PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditCheckRequest"));
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
                PropertyChanged(this, new PropertyChangedEventArgs("HasItemInCheckRequestQueue"));
                PropertyChanged(this, new PropertyChangedEventArgs("DoesNotHaveItemInCheckRequestQueue"));
                UpdateCheckRequestBalanceAmounts();
                }
            finally
                {
                // Cleared on every exit, including the early returns from validation and from
                // cancelled prompts.
                _postingCheckRequest = false;
                }
            }

        /// <summary>
        /// Pushes an empty delegate through the dispatcher at Background priority and waits for it.
        /// Every queued item of higher priority, such as layout, render and input, runs first. That
        /// is what lets IsBusy and ProcessingMessage changes actually paint in the middle of a long
        /// synchronous operation on the UI thread.
        /// </summary>
        public static void DoEvents()
            {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
            }

        public System.Windows.Input.ICommand ReviseCheckRequestCommand
            {
            get { return new DelegateCommand(ReviseCheckRequest, CanReviseCheckRequest); }
            }

        /// <summary>
        /// Reprocesses a posted request with GLOperation Revise. A request in the approval queue
        /// must first pass OkToReviseORVoid. After that, either the setting allows marking an entry
        /// that is not approved-and-valid, or the user is told why revision is refused.
        /// </summary>
        private void ReviseCheckRequest()
            {
            CheckRequestPostParms p = Entity;
            CheckRequestQueue q = null;
            if (HasItemInCheckRequestQueue)
                {
                // This uses the first queue entry's approval state, while the entry examined next
                // is the last one.
                if (OkToReviseORVoid() == false)
                    {
                    _messageBoxService.Show("This check is in the Approval Queue and was approved and is past the valid date and cannot be voided here.\n\nVoid the check in the Approval Queue.", "Cannot Perform Action");
                    return;
                    }

                // With the setting on, the latest queue entry is re-read from the service. An
                // entry that is not approved-and-valid is marked by the revise instead of blocking
                // it.
                if (Singleton.Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                    {
                    // Re-read from the service so that an approval made elsewhere since loading is
                    // taken into account.
                    q = ServiceLocator.CheckRequestQueueService.ById(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    q.UpdateDBCopy();
                    }
                if (q != null && q.IsApprovedAndValid == false)
                    {
                    p.QueueItemAction = QItemAction.Mark;
                    }
                else
                    {
                    // With the setting off, or when the entry is approved and valid, revision is
                    // always refused. The latest entry is read only to choose a message that
                    // explains why.
                    q = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    bool isVoid = false;
                    bool isDenied = false;
                    if (q != null)
                        {
                        isVoid = q.IsVoid;
                        isDenied = q.IsDenied;
                        }
                    if (isVoid)
                        {
                        _messageBoxService.Show("This check was voided in the Approval Queue and cannot be revised.\n\nVoid this check request here and then post a new check.", "Cannot Perform Action");
                        return;
                        }
                    if (isDenied)
                        {
                        _messageBoxService.Show("This check was denied in the Approval Queue and cannot be revised.\n\nVoid this check request here and then post a new check.", "Cannot Perform Action");
                        return;
                        }
                    _messageBoxService.Show("This check is in the Approval Queue and cannot be revised.\n\nVoid the request in the Approval Queue to void this check and then post a new check.", "Cannot Perform Action");
                    return;
                    }
                }

            // Setting.ShowOverrideAuditWindow forces the override window even for users who hold
            // the right.
            if (HasPermision(RightConstants.ReviseCheckRequest, "Revise Check Request", Setting.ShowOverrideAuditWindow) == false)
                {
                return;
                }

            // Set before ContinuePost so the picker defaults to the request's current cashier
            // date.
            p.GLOperation = CheckRequestGLOperation.Revise;
            if (ContinuePost(p) == false)
                {
                return;
                }

            try
                {
                IsBusy = true;

                DoEvents();
                // Save clears IsBusy, so the next line turns it on again for processing.
                Save();
                IsBusy = true;

                // Save has just written the request and its lines.
                p.SkipCaseSaves = true;
                ServiceLocator.CaseManagementService.ProcessCheckRequest(p);
                CheckToReloadCase();
                }
            catch (Exception e)
                {
                // Same recovery as PostCheckRequest: reload, shut down if even the reload fails,
                // and otherwise throw the original error on.
                try
                    {
                    ReLoad();
                    }
                catch (Exception x)
                    {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + x.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                    }
                throw e;
                }
            finally
                {
                IsBusy = false;
                }

            PropertyChanged(this, new PropertyChangedEventArgs("CanEditCheckRequest"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditCheckRequest"));
            PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
            UpdateCheckRequestBalanceAmounts();
            }

        public System.Windows.Input.ICommand VoidCheckRequestCommand
            {
            get { return new DelegateCommand(VoidCheckRequest, CanReviseCheckRequest); }
            }

        /// <summary>
        /// Reprocesses a posted request with GLOperation Void. The queue rules start as in revise
        /// with OkToReviseORVoid. Then either an entry that is not approved-and-valid is marked, or
        /// the void goes ahead only if the latest entry was already denied or voided in the queue.
        /// </summary>
        private void VoidCheckRequest()
            {
            CheckRequestPostParms p = Entity;
            CheckRequestQueue q = null;
            if (HasItemInCheckRequestQueue)
                {
                if (OkToReviseORVoid() == false)
                    {
                    _messageBoxService.Show("This check is in the Approval Queue and was approved and is past the valid date and cannot be voided here.\n\nVoid the check in the Approval Queue.", "Cannot Perform Action");
                    return;
                    }

                if (Singleton.Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                    {
                    q = ServiceLocator.CheckRequestQueueService.ById(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    q.UpdateDBCopy();
                    }
                // A queue entry that is not approved-and-valid is marked as part of the void.
                if (q != null && q.IsApprovedAndValid == false)
                    {
                    p.QueueItemAction = QItemAction.Mark;
                    }
                else
                    {
                    // Otherwise the void goes ahead here only when the latest queue entry has
                    // already been denied or voided in the queue. Every other queued state sends
                    // the user to the Approval Queue.
                    q = ServiceLocator.CaseManagementService.GetCheckRequestQueue(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    bool hasVoidOrDenied = false;

                    if (q != null)
                        {
                        if (q.IsDenied || q.IsVoid)
                            hasVoidOrDenied = true;
                        }
                    if (hasVoidOrDenied == false)
                        {
                        _messageBoxService.Show("This check is in the Approval Queue and cannot be voided here.\n\nVoid the request in the Approval Queue to void this check.", "Cannot Perform Action");
                        return;
                        }
                    }
                }

            // Uses the same forced-override setting as revise.
            if (HasPermision(RightConstants.VoidCheckRequest, "Void Check Request", Setting.ShowOverrideAuditWindow) == false)
                {
                return;
                }

            // Void also defaults the date picker to the current cashier date.
            p.GLOperation = CheckRequestGLOperation.Void;
            if (ContinuePost(p) == false)
                {
                return;
                }

            try
                {
                IsBusy = true;

                DoEvents();
                Save();
                IsBusy = true;

                p.SkipCaseSaves = true;
                ServiceLocator.CaseManagementService.ProcessCheckRequest(p);
                CheckToReloadCase();
                }
            catch (Exception e)
                {
                try
                    {
                    ReLoad();
                    }
                catch (Exception x)
                    {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + x.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                    }
                throw e;
                }
            finally
                {
                IsBusy = false;
                }

            PropertyChanged(this, new PropertyChangedEventArgs("CanEditCheckRequest"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditCheckRequest"));
            PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
            UpdateCheckRequestBalanceAmounts();
            }

        public System.Windows.Input.ICommand UnVoidCheckRequestCommand
            {
            get { return new DelegateCommand(UnVoidCheckRequest, CanUnVoidCheckRequest); }
            }

        /// <summary>
        /// Reprocesses a voided request with GLOperation UnVoid. Unlike revise and void, it does
        /// not consult OkToReviseORVoid. A queued request needs the revise-and-void setting and an
        /// entry that is not approved-and-valid, and that entry is then revalidated.
        /// </summary>
        private void UnVoidCheckRequest()
            {
            CheckRequestPostParms p = Entity;

            CheckRequestQueue q = null;
            if (HasItemInCheckRequestQueue)
                {
                if (Singleton.Setting.AllowReviseAndVoidingItemsInApprovalQueue)
                    {
                    q = ServiceLocator.CheckRequestQueueService.ById(SelectedCaseCheckRequest.CheckRequest.CheckRequestQueues.LastOrDefault().Id);
                    q.UpdateDBCopy();
                    }
                // Un-void inside the queue is allowed only when the setting permits it and the
                // entry is not approved-and-valid. The entry is then revalidated. In all other
                // cases the un-void must be done in the Approval Queue.
                if (q != null && q.IsApprovedAndValid == false)
                    {
                    p.QueueItemAction = QItemAction.Validate;
                    }
                else
                    {
                    _messageBoxService.Show("This check is in the Approval Queue and cannot be un-voided here.\n\nUn-void the request in the Approval Queue to un-void this check.", "Cannot Perform Action");
                    return;
                    }
                }

            if (HasPermision(RightConstants.UnVoidCheckRequest, "Un-Void Check Request", Setting.ShowOverrideAuditWindow) == false)
                {
                return;
                }

            // UnVoid takes the same cashier-date default in ContinuePost as revise and void.
            p.GLOperation = CheckRequestGLOperation.UnVoid;
            if (ContinuePost(p) == false)
                {
                return;
                }

            try
                {
                IsBusy = true;

                DoEvents();
                Save();
                IsBusy = true;

                p.SkipCaseSaves = true;
                ServiceLocator.CaseManagementService.ProcessCheckRequest(p);
                CheckToReloadCase();
                }
            catch (Exception e)
                {
                try
                    {
                    ReLoad();
                    }
                catch (Exception x)
                    {
                    TraceLogging.LogInfo("SHUTDOWN Due To Failure To Reload Case: " + x.ToString());
                    _messageBoxService.Show("Data is in an invalid state and TaxSmart must close", "TaxSmart Shutting Down");
                    System.Windows.Application.Current.Shutdown();
                    return;
                    }
                throw e;
                }
            finally
                {
                IsBusy = false;
                }

            PropertyChanged(this, new PropertyChangedEventArgs("CanEditCheckRequest"));
            PropertyChanged(this, new PropertyChangedEventArgs("CanNotEditCheckRequest"));
            PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestHasBeenPosted"));
            UpdateCheckRequestBalanceAmounts();
            }

        /// <summary>
        /// Decides the posting date for a GL operation from the pick-accounting-date setting and
        /// stores it on entity.PostDateOverride, returning false to cancel. Values 1 and 3 demand
        /// the right or an override. Values 2 and 4 prompt only users who hold the right. Any other
        /// value, for example 0, shows nothing and returns true with a not-overridden date.
        /// </summary>
        public bool ContinuePost(CheckRequestPostParms entity)
            {
            // Cleared first so nothing from an earlier operation on the same parameters object
            // carries into this one. When no date is picked, the request always leaves with a "not
            // overridden" value.
            entity.PostDateOverride = null;

            // Settings 1 and 3 require the Pick Accounting Date right. A user without it must pass
            // the override window, and a failed override cancels the whole operation.
            if (Setting.GetPickAccountingDate() == 1 || Setting.GetPickAccountingDate() == 3)
                {
                if (HasPermision(RightConstants.PickAccountingDate, "Pick Accounting Date") == true)
                    {
                    // The picker is given the setting value and the request's cashier user id,
                    // which is 0 when there is none.
                    SelectGLDateParams gp = SelectGLDateParams.CreateNew();
                    gp.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    gp.OriginalCashierID = entity.CheckRequest.CashierByUserId.GetValueOrDefault();

                    switch (entity.GLOperation)
                        {
                        case CheckRequestGLOperation.Post:
                            // A first post defaults the picker to the prior cashier date when one
                            // exists. Revise, void and un-void default to the current cashier
                            // date. DateTime.MinValue is treated as "no date".
                            if (entity.CheckRequest.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                gp.OriginalDate = entity.CheckRequest.PriorCashierDate.GetValueOrDefault();
                                }
                            break;

                        case CheckRequestGLOperation.Revise:
                        case CheckRequestGLOperation.Void:
                        case CheckRequestGLOperation.UnVoid:
                            if (entity.CheckRequest.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                gp.OriginalDate = entity.CheckRequest.CashierDate.GetValueOrDefault();
                                }
                            break;
                        }

                    gp.Message = "Select Posting Date";
                    // When the picker would offer no choices, the dialog is skipped and the
                    // posting date is recorded as not overridden.
                    if (gp.NoOptions)
                        {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                        }

                    // The window returns its parameters with DateSet, Date and CashierID filled in
                    // when the user confirms.
                    gp = NavigationController.ShowSelectGLDateWindow(gp);

                    // Closing the date window without choosing a date cancels the operation.
                    if (gp.DateSet == false)
                        {
                        return false;
                        }
                    // The override records the chosen date and cashier. DateSet is true at this
                    // point.
                    entity.PostDateOverride = PostDateOverride.CreateNew(gp.Date, gp.CashierID, gp.DateSet);
                    }
                else
                    {
                    // A failed override cancels the operation rather than posting with the default
                    // date.
                    return false;
                    }
                }

            // Settings 2 and 4 offer the date picker only to users who already hold the right.
            // Everyone else silently continues with the default posting date, and no override
            // window is shown.
            if (Setting.GetPickAccountingDate() == 2 || Setting.GetPickAccountingDate() == 4)
                {
                // Checked silently: under these settings no override window is shown.
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.PickAccountingDate))
                    {
                    SelectGLDateParams gp = SelectGLDateParams.CreateNew();
                    gp.PickAccountingDateSetting = Setting.GetPickAccountingDate();
                    gp.OriginalCashierID = entity.CheckRequest.CashierByUserId.GetValueOrDefault();

                    switch (entity.GLOperation)
                        {
                        case CheckRequestGLOperation.Post:
                            if (entity.CheckRequest.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                gp.OriginalDate = entity.CheckRequest.PriorCashierDate.GetValueOrDefault();
                                }
                            break;

                        case CheckRequestGLOperation.Revise:
                        case CheckRequestGLOperation.Void:
                        case CheckRequestGLOperation.UnVoid:
                            if (entity.CheckRequest.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                                {
                                gp.OriginalDate = entity.CheckRequest.CashierDate.GetValueOrDefault();
                                }
                            break;
                        }

                    gp.Message = "Select Posting Date";
                    if (gp.NoOptions)
                        {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                        }

                    gp = NavigationController.ShowSelectGLDateWindow(gp);

                    if (gp.DateSet == false)
                        {
                        return false;
                        }
                    entity.PostDateOverride = PostDateOverride.CreateNew(gp.Date, gp.CashierID, gp.DateSet);
                    }
                }
            // Reached when the setting needs no prompt, or when the user lacked the right under
            // setting 2 or 4. The date is then recorded as not overridden.
            if (entity.PostDateOverride == null)
                {
                entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                }
            return true;
            }

        /// <summary>
        /// Returns true when the user holds the right and no override is forced. Otherwise it shows
        /// the override window and returns whether the override succeeded.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
            {
            // The override window is shown when the user lacks the right, and also whenever
            // forceOverride is set, even if the user holds the right. This lets settings demand an
            // audited override for revise, void and un-void.
            if (ServiceLocator.PermissionService.DoesHavePermission(right) == false || forceOverride)
                {
                OverrideParams op = new OverrideParams();
                // The right is passed by its enum name, and the prompt text is the readable
                // description.
                op.Permissions = right.ToString();
                op.Prompt = rightDescription;
                op.ForceOverride = forceOverride;
                // The override is tied to the current request when a case line is selected, so it
                // later appears under ShowOverrides for that request.
                if (SelectedCaseCheckRequest != null)
                    {
                    op.CheckRequestId = SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault();
                    }

                NavigationController.ShowOverrideWindow(op);
                if (op.OverrideSucceeded == false)
                    {
                    return false;
                    }
                }
            return true;
            }

        /// <summary>
        /// Inside this class the name Setting resolves to this property. Calls such as
        /// Setting.GetPickAccountingDate() and Setting.ShowOverrideAuditWindow therefore read the
        /// cached Retriever, while Singleton.Setting is a separate object that is read directly.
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

        public System.Windows.Input.ICommand CheckRequestHistoryCommand
            {
            get { return new DelegateCommand(CheckRequestHistory); }
            }

        /// <summary>
        /// Opens the search window first. The current request is saved and closed only if a request
        /// id greater than 0 comes back, so cancelling leaves the screen as it was.
        /// </summary>
        private void CheckRequestHistory()
            {
            SearchCheckRequestParms p = NavigationController.ShowSearchCheckRequestWindow();
            if (p == null || p.CheckRequestID <= 0)
                {
                return;
                }
            Save();
            SelectedCheckRequest = null;
            Entity = null;
            Entities.Clear();
            CaseNavigationVisible = Visibility.Collapsed;
            OpenCheckRequest(p.CheckRequestID);
            }

        public System.Windows.Input.ICommand AddCaseCommand
            {
            get { return new DelegateCommand(AddCase, IsCheckRequestSelected); }
            }

        /// <summary>
        /// A case can be added only after a request type is chosen and, for the sheriff type, a
        /// sheriff. The case number is then asked for, and the case is added from the prompt's
        /// Closed callback.
        /// </summary>
        private void AddCase()
            {
            if (SelectedCheckRequest.CheckRequestTypeId.GetValueOrDefault() == 0)
                {
                _messageBoxService.Show("Please Select a Check Request Type", "Check Request Type Not Selected");
                return;
                }
            if (IsCheckRequestSheriffType(SelectedCheckRequest))
                {
                if (SelectedCheckRequest.SheriffId.GetValueOrDefault() <= 0)
                    {
                    _messageBoxService.Show("Please Select a Sheriff", "Sheriff Not Selected");
                    return;
                    }
                }
            LookupByCase();
            }

        /// <summary>
        /// Loads the case with its receipts and creates a case line tying it to the current
        /// request, then adjusts auction-proceeds amounts. It adds the case and line to Entity,
        /// recomputes the total and payee, and saves the line at once. It is called by the prompt,
        /// by the search window loop and by the sheriff run.
        /// </summary>
        private void AddCase(long id)
            {
            // AddCase can run inside a batch loop that already shows busy. The previous state is
            // kept so this call does not clear the outer busy indicator when it finishes.
            bool wasBusy = IsBusy;

            try
                {
                if (wasBusy == false)
                    {
                    IsBusy = true;
                    DoEvents();
                    }

                // SelectedCase is replaced before the duplicate check, so a duplicate leaves it
                // pointing at the freshly loaded copy.
                SelectedCase = ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(id);
                // A case already on the request is ignored silently. SelectedCase has been
                // replaced with the loaded case before this check.
                foreach (Case @case in Entity.Cases)
                    {
                    if (@case.Id == SelectedCase.Id)
                        {
                        return;
                        }
                    }

                // Assigning the new line selects it. Its setter raises the line's dependent
                // properties and sets SelectedCase to the line's CaseObject.
                SelectedCaseCheckRequest = ServiceLocator.CaseManagementService.CreateCheckRequest(SelectedCase, SelectedCheckRequest);

                // For an auction-proceeds request, the suggested amount is reduced by the case's
                // already-posted "used for purchase" disbursements and floored at zero. For
                // example, 5,000 - 1,200 = 3,800, and 1,000 - 1,200 gives 0. The request amount is
                // set to match.
                if (SelectedCaseCheckRequest.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "auctionproceeds").Id)
                    {
                    decimal usedForPurchase = 0;
                    CheckRequestType disbursmentUsedForPurchaseThing = CheckRequestTypes.FirstOrDefault(x => x.ProgramControl.NullSafeTrimToLower() == StringExtensions.NullSafeTrimToLower("DisbursmentUsedForPurchase"));

                    usedForPurchase += SelectedCase.CaseCheckRequests.Where(t => t.CheckRequest.IsPosted() && t.CheckRequest.CheckRequestTypeId.GetValueOrDefault() == disbursmentUsedForPurchaseThing.Id)
                                         .Sum(x => x.Amount.GetValueOrDefault());

                    SelectedCaseCheckRequest.Amount -= usedForPurchase;
                    if (SelectedCaseCheckRequest.Amount < 0)
                        {
                        SelectedCaseCheckRequest.Amount = 0;
                        }
                    SelectedCaseCheckRequest.CheckRequest.Amount = SelectedCaseCheckRequest.Amount;
                    }

                // Cases and CaseCheckRequests are kept in step: each added case has its line, and
                // DeleteCase removes both.
                Entity.Cases.Add(SelectedCase);
                Entity.CaseCheckRequests.Add(SelectedCaseCheckRequest);

                UpdateCheckRequestBalanceAmounts();
                // The selection flag is off here, so the payee fields are refreshed from
                // Entity.CaseCheckRequest.
                UpdateCheckRequestParty();
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this, new PropertyChangedEventArgs("Entity"));
                    PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                    }

                // The new case line is persisted immediately, and the case's database copy is
                // refreshed so later change tracking starts from the saved state.
                SelectedCaseCheckRequest.CaseId = SelectedCase.Id;
                ServiceLocator.CaseCheckRequestService.Modify(SelectedCaseCheckRequest);

                SelectedCaseCheckRequest.CaseObject.UpdateDBCopy();
                }
            finally
                {
                if (wasBusy == false)
                    {
                    IsBusy = false;
                    }
                }
            }

        /// <summary>
        /// False when Entity or its case list is null. Otherwise it is true for an empty request
        /// that can still be edited.
        /// </summary>
        public bool HasNoCases
            {
            get
                {
                if (Entity == null || Entity.Cases == null)
                    {
                    return false;
                    }
                // The "no cases" hint appears only while the request can still be edited.
                return (Entity.Cases.Count == 0 && CanEditCheckRequest);
                }
            }

        /// <summary>
        /// Prompts for a case number. The answer is handled in OnPromptClosedCaseNumber.
        /// </summary>
        private void LookupByCase()
            {
            var dialogParameters = new DialogParameters();
            dialogParameters.Content = "Add Case by Case Number";
            dialogParameters.Closed = OnPromptClosedCaseNumber;
            dialogParameters.Owner = App.Current.MainWindow;
            dialogParameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();

            RadWindow.Prompt(dialogParameters);
            }

        /// <summary>
        /// Searches by case number, formatted first and raw second, and adds the single match.
        /// Cancelled or blank input does nothing.
        /// </summary>
        private void OnPromptClosedCaseNumber(object sender, WindowClosedEventArgs e)
            {
            if (e.PromptResult != null && e.PromptResult != String.Empty)
                {
                string s = e.PromptResult;

                SearchFilter criteria = new SearchFilter();
                criteria.SearchType = SearchTypeEnum.CaseNumber;
                criteria.CaseNumber = s;
                criteria.FormatCaseNumberForSearch = true;

                try
                    {
                    IsBusy = true;

                    // The case number is first searched in formatted form. If nothing matches, the
                    // raw text is tried before reporting the case as not found.
                    List<SearchResult> rc = ServiceLocator.SearchService.GetSearchResults(criteria);
                    if (rc.Count == 0)
                        {
                        criteria.CaseNumber = s;
                        criteria.FormatCaseNumberForSearch = false;
                        rc = ServiceLocator.SearchService.GetSearchResults(criteria);
                        if (rc.Count == 0)
                            {
                            // The busy indicator is removed before the not-found message, and the
                            // finally sets it false again.
                            IsBusy = false;
                            System.Windows.Forms.MessageBox.Show("Cannot open Case, Case Number was not found.", "Invalid Case Number", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                            return;
                            }
                        }
                    // Exactly one match is required. A case already on the request is refused, and
                    // several matches ask the user to narrow the number.
                    if (rc.Count == 1)
                        {
                        // verify we don't already have this case.
                        foreach (Domain.Entities.Case c in Entity.Cases)
                            {
                            if (c.Id == rc[0].CaseId)
                                {
                                _messageBoxService.Show("Case Already Exists on Receipt", "Cannot Add");
                                return;
                                }
                            }

                        // IsBusy is already true, so AddCase leaves the indicator to this method's
                        // finally.
                        AddCase(rc[0].CaseId);
                        }
                    else
                        {
                        _messageBoxService.Show("More than one case was returned, please be more specific", "Multiple Cases Returned");
                        }
                    }
                finally
                    {
                    IsBusy = false;
                    }
                }
            }

        public System.Windows.Input.ICommand AddBySearchCasesCommand
            {
            get { return new DelegateCommand(AddBySearchCases, IsCheckRequestSelected); }
            }

        /// <summary>
        /// Runs the same type and sheriff checks as AddCase, then adds every case the user ticked
        /// in the search window, with an "Adding n of m" message for each.
        /// </summary>
        private void AddBySearchCases()
            {
            if (SelectedCheckRequest.CheckRequestTypeId.GetValueOrDefault() == 0)
                {
                _messageBoxService.Show("Please Select a Check Request Type", "Check Request Type Not Selected");
                return;
                }
            if (IsCheckRequestSheriffType(SelectedCheckRequest))
                {
                if (SelectedCheckRequest.SheriffId.GetValueOrDefault() <= 0)
                    {
                    _messageBoxService.Show("Please Select a Sheriff", "Sheriff Not Selected");
                    return;
                    }
                }
            SelectCasesParms p = NavigationController.ShowSelectCasesWindow();

            List<SearchResult> results = null;
            if (p != null)
                {
                results = p.Results;
                }

            // A closed window, or one with no result list, adds nothing.
            if (results == null)
                {
                return;
                }

            List<long> items = new List<long>();

            foreach (SearchResult c in results)
                {
                if (c.Selected)
                    {
                    items.Add(c.CaseId);
                    }
                }

            long cnt = 0;
            long ttl = 0;

            ttl = items.Count;

            try
                {
                // Set before the loop so each AddCase sees an outer busy state and does not clear
                // it between cases.
                IsBusy = true;
                foreach (long id in items)
                    {
                    cnt++;
                    ProcessingMessage = "Adding " + cnt + " of " + ttl;
                    DoEvents();
                    AddCase(id);
                    }
                }
            finally
                {
                IsBusy = false;
                }
            }

        /// <summary>
        /// True when the request's type id matches the active type whose program control compares
        /// equal to "sheriff". It is false for no type, no such active type, or a non-positive id.
        /// </summary>
        private bool IsCheckRequestSheriffType(CheckRequest checkRequest)
            {
            if (checkRequest == null || checkRequest.CheckRequestTypeId.GetValueOrDefault() <= 0)
                {
                return false;
                }

            // The sheriff type is found by its program control value, not by id, so ids may differ
            // between databases.
            var checkrequestType = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "sheriff");

            if (checkrequestType == null || checkrequestType.Id <= 0)
                {
                return false;
                }
            return checkRequest.CheckRequestTypeId.GetValueOrDefault() == checkrequestType.Id;
            }

        /// <summary>
        /// Deleting a line needs an editable request and a selected line.
        /// </summary>
        public bool IsCaseReceiptSelectedAndCanPost()
            {
            return CanPostCheckRequest() && IsCaseCheckRequestSelected();
            }

        public System.Windows.Input.ICommand DeleteCaseCommand
            {
            get { return new DelegateCommand(DeleteCase, IsCaseReceiptSelectedAndCanPost); }
            }

        /// <summary>
        /// Removes the selected line. It deletes the line through the service when the line has a
        /// case object, then drops the case and line from Entity and recomputes the total. The
        /// sheriff run calls it for lines whose amount is 0.
        /// </summary>
        private void DeleteCase()
            {
            if (SelectedCaseCheckRequest == null)
                {
                return;
                }

            bool wasBusy = IsBusy;
            if (SelectedCaseCheckRequest.CaseObject != null)
                {
                try
                    {
                    if (wasBusy == false)
                        {
                        IsBusy = true;
                        }
                    // Pumps so the indicator paints before the service delete.
                    DoEvents();
                    // The line is also removed from the case's in-memory collection, as
                    // DeleteCheckRequest does.
                    SelectedCaseCheckRequest.CaseObject.CaseCheckRequests.Remove(SelectedCaseCheckRequest);
                    ServiceLocator.CaseCheckRequestService.Delete(SelectedCaseCheckRequest);
                    }
                finally
                    {
                    if (wasBusy == false)
                        {
                        IsBusy = false;
                        }
                    }
                }

            // The case and its line are removed from the request even if the line had no case
            // object loaded. The total is recomputed afterwards.
            Entity.Cases.Remove(SelectedCaseCheckRequest.CaseObject);

            Entity.CaseCheckRequests.Remove(SelectedCaseCheckRequest);
            UpdateCheckRequestBalanceAmounts();
            if (PropertyChanged != null)
                {
                PropertyChanged(this, new PropertyChangedEventArgs("Entity"));
                PropertyChanged(this, new PropertyChangedEventArgs("HasNoCases"));
                }
            }

        /// <summary>
        /// Loaded once from the service and cached. Lookups by id elsewhere in the class find only
        /// the types that pass this filter.
        /// </summary>
        public ObservableCollection<CheckRequestType> CheckRequestTypes
            {
            get
                {
                if (_CheckRequestTypes == null)
                    {
                    // Only active types with at least one fee are offered, ordered by sequence and
                    // then by description.
                    _CheckRequestTypes = new ObservableCollection<CheckRequestType>(ServiceLocator.CheckRequestTypeService.GetAll()
                                .Where(t => t.Active.GetValueOrDefault() && t.CheckRequestTypeFees.Count() > 0)
                                .OrderBy(t => t.Sequence.GetValueOrDefault()).ThenBy(t => t.Description));
                    }
                return _CheckRequestTypes;
                }
            set
                {
                _CheckRequestTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypes"));
                }
            }

        public System.Windows.Input.ICommand UpdateCheckRequestPartyCommand
            {
            get { return new DelegateCommand(UpdateCheckRequestParty); }
            }

        /// <summary>
        /// Refreshes the payee fields on the request from the party chosen for
        /// Entity.CaseCheckRequest, falling back to SetPartyOnCases, and copies a matching party to
        /// the other cases. It is skipped while a selection change is in progress.
        /// </summary>
        private void UpdateCheckRequestParty()
            {
            if (_selectingCaseCheckRequest == true)
                {
                return;
                }

            // With no case on the request, the payee fields are cleared so a removed case's party
            // does not stay on the check.
            if (Entity.CaseCheckRequest == null)
                {
                Entity.CheckRequest.ReceiptName = "";
                Entity.CheckRequest.CheckNameCareOf = "";
                Entity.CheckRequest.Address1 = "";
                Entity.CheckRequest.Address2 = "";
                Entity.CheckRequest.City = "";
                Entity.CheckRequest.State = "";
                Entity.CheckRequest.Zip = "";
                Entity.CheckRequest.PartyLookupId = 0;
                Entity.CheckRequest.PartyId = 0;
                return;
                }

            // An explicit party on the case line wins. Without one, or when that party is no
            // longer on the case, the default party for the request type is chosen.
            if (Entity.CaseCheckRequest.PartyId.GetValueOrDefault(0) > 0)
                {
                // If several parties share that id, the last one is used.
                Party item = Entity.CaseCheckRequest.CaseObject.Parties.Where(t => t.Id == Entity.CaseCheckRequest.PartyId.GetValueOrDefault(0)).LastOrDefault();
                if (item != null)
                    {
                    // Names and addresses are trimmed and upper-cased; for example, " first party
                    // " becomes "FIRST PARTY".
                    SelectedCaseCheckRequest.CheckRequest.ReceiptName = item.PartyName.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = item.CareOf.NullSafeTrim().ToUpper();

                    // When field lengths are enforced, both address lines are joined into Address1
                    // and Address2 is left blank. For example, "12 MAIN ST" + "APT 4" becomes "12
                    // MAIN ST APT 4".
                    if (EnforcePeopleSoftFieldLengths)
                        {
                        SelectedCaseCheckRequest.CheckRequest.Address1 = (item.FirstAddress1.NullSafeTrim().ToUpper() + " " + item.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
                        SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                        }
                    else
                        {
                        SelectedCaseCheckRequest.CheckRequest.Address1 = item.FirstAddress1.NullSafeTrim().ToUpper();
                        SelectedCaseCheckRequest.CheckRequest.Address2 = item.FirstAddress2.NullSafeTrim().ToUpper();
                        }

                    SelectedCaseCheckRequest.CheckRequest.City = item.FirstCity.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.State = item.FirstState.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.Zip = item.FirstZip.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.PartyLookupId = item.PartyLookupId.GetValueOrDefault();
                    SelectedCaseCheckRequest.CheckRequest.PartyId = item.Id;

                    // update other case records
                    UpdateOtherCaseParty(item, Entity.CaseCheckRequest.CaseObject.Id);
                    }
                else
                    {
                    // The line's party id no longer names a party on the case, so the request
                    // type's default party is used instead.
                    SetPartyOnCases();
                    }
                }
            else
                {
                SetPartyOnCases();
                }
            }

        private long GetPartyTypeForCheckRequest(CheckRequest checkRequest)
            {
            // Returns 0 when there is no type, when the type is not in the active list, or when
            // its party type does not exist. Callers treat 0 as "no default party".
            if (checkRequest == null || checkRequest.CheckRequestTypeId.GetValueOrDefault() <= 0)
                {
                return 0;
                }
            CheckRequestType checkrequestType = CheckRequestTypes.FirstOrDefault(t => t.Id == checkRequest.CheckRequestTypeId.GetValueOrDefault());

            if (checkrequestType == null || checkrequestType.Id <= 0)
                {
                return 0;
                }

            // The party type is looked up through the service to confirm that it exists.
            var partyType = ServiceLocator.PartyTypeService.ById(checkrequestType.PartyTypeId.GetValueOrDefault());
            if (partyType == null)
                {
                return 0;
                }
            return partyType.Id;
            }

        /// <summary>
        /// Chooses a default party for Entity.CaseCheckRequest from the request type and stores it
        /// on that line. It copies the party's name and address to the request and propagates the
        /// party to the other cases. With no usable party type, nothing changes.
        /// </summary>
        private void SetPartyOnCases()
            {
            long ptID = GetPartyTypeForCheckRequest(SelectedCheckRequest);

            if (ptID > 0)
                {
                Party item = null;

                // Sheriff requests with a sheriff chosen take the case's party for that sheriff.
                // Other requests take the case's party of the type configured on the request type.
                // In both paths, the last match in the case's party list is used.
                if (IsCheckRequestSheriffType(SelectedCheckRequest) && SelectedCheckRequest.SheriffId.GetValueOrDefault() > 0)
                    {
                    item = Entity.CaseCheckRequest.CaseObject.Parties.Where(t => t.SheriffId.GetValueOrDefault() == SelectedCheckRequest.SheriffId.GetValueOrDefault()).LastOrDefault();
                    }
                else
                    {
                    item = Entity.CaseCheckRequest.CaseObject.Parties.Where(t => t.PartyTypeId != null && t.PartyTypeId == ptID).LastOrDefault();
                    }

                if (item != null)
                    {
                    // This path also writes the party id onto the case line. In the explicit-party
                    // path of UpdateCheckRequestParty, the line already holds that id.
                    Entity.CaseCheckRequest.PartyId = item.Id;
                    SelectedCaseCheckRequest.CheckRequest.ReceiptName = item.PartyName.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.CheckNameCareOf = item.CareOf.NullSafeTrim().ToUpper();

                    if (EnforcePeopleSoftFieldLengths)
                        {
                        SelectedCaseCheckRequest.CheckRequest.Address1 = (item.FirstAddress1.NullSafeTrim().ToUpper() + " " + item.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
                        SelectedCaseCheckRequest.CheckRequest.Address2 = "";
                        }
                    else
                        {
                        SelectedCaseCheckRequest.CheckRequest.Address1 = item.FirstAddress1.NullSafeTrim().ToUpper();
                        SelectedCaseCheckRequest.CheckRequest.Address2 = item.FirstAddress2.NullSafeTrim().ToUpper();
                        }

                    SelectedCaseCheckRequest.CheckRequest.City = item.FirstCity.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.State = item.FirstState.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.Zip = item.FirstZip.NullSafeTrim().ToUpper();
                    SelectedCaseCheckRequest.CheckRequest.PartyLookupId = item.PartyLookupId.GetValueOrDefault();
                    SelectedCaseCheckRequest.CheckRequest.PartyId = item.Id;

                    // update other case records
                    UpdateOtherCaseParty(item, Entity.CaseCheckRequest.CaseObject.Id);
                    }
                }
            }

        /// <summary>
        /// Sets PartyId on every case line except the one for caseId. For each such case, its
        /// parties are walked in list order, and the first one that matches on lookup id, sheriff
        /// id or name is taken. A name match early in the list therefore wins over a lookup-id
        /// match later in the list.
        /// </summary>
        private void UpdateOtherCaseParty(Party party, long caseId)
            {
            foreach (CaseCheckRequest @case in Entity.CaseCheckRequests)
                {
                if (@case.CaseObject.Id != caseId)
                    {
                    foreach (Party p in @case.CaseObject.Parties)
                        {
                        // Each other case on the request gets the first party that matches. A
                        // party matches on shared lookup id, then on shared sheriff id, then on
                        // the same name as compared by CompareValue. Cases with no match keep
                        // their current party.
                        if (party.PartyLookupId.GetValueOrDefault() > 0)
                            {
                            if (p.PartyLookupId.GetValueOrDefault() == party.PartyLookupId.GetValueOrDefault())
                                {
                                @case.PartyId = p.Id;
                                break;
                                }
                            }
                        if (party.SheriffId.GetValueOrDefault() > 0)
                            {
                            if (p.SheriffId.GetValueOrDefault() == party.SheriffId.GetValueOrDefault())
                                {
                                @case.PartyId = p.Id;
                                break;
                                }
                            }
                        if (party.PartyName.CompareValue() == p.PartyName.CompareValue())
                            {
                            @case.PartyId = p.Id;
                            break;
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Copies the party named by the given line's PartyId from caseItem onto that line's
        /// request, with the same trimming, upper-casing and address joining as the parameterless
        /// overload. An unset or unmatched party id changes nothing.
        /// </summary>
        private void UpdateCheckRequestParty(CaseCheckRequest caseCheckRequest, Case caseItem)
            {
            if (caseCheckRequest.PartyId.GetValueOrDefault(0) > 0)
                {
                Party item = caseItem.Parties.Where(t => t.Id == caseCheckRequest.PartyId.GetValueOrDefault(0)).LastOrDefault();
                if (item != null)
                    {
                    caseCheckRequest.CheckRequest.ReceiptName = item.PartyName.NullSafeTrim().ToUpper();
                    caseCheckRequest.CheckRequest.CheckNameCareOf = item.CareOf.NullSafeTrim().ToUpper();

                    if (EnforcePeopleSoftFieldLengths)
                        {
                        caseCheckRequest.CheckRequest.Address1 = (item.FirstAddress1.NullSafeTrim().ToUpper() + " " + item.FirstAddress2.NullSafeTrim().ToUpper()).NullSafeTrim();
                        caseCheckRequest.CheckRequest.Address2 = "";
                        }
                    else
                        {
                        caseCheckRequest.CheckRequest.Address1 = item.FirstAddress1.NullSafeTrim().ToUpper();
                        caseCheckRequest.CheckRequest.Address2 = item.FirstAddress2.NullSafeTrim().ToUpper();
                        }

                    caseCheckRequest.CheckRequest.City = item.FirstCity.NullSafeTrim().ToUpper();
                    caseCheckRequest.CheckRequest.State = item.FirstState.NullSafeTrim().ToUpper();
                    caseCheckRequest.CheckRequest.Zip = item.FirstZip.NullSafeTrim().ToUpper();
                    caseCheckRequest.CheckRequest.PartyLookupId = item.PartyLookupId.GetValueOrDefault();
                    SelectedCaseCheckRequest.CheckRequest.PartyId = item.Id;
                    }
                }
            }

        public System.Windows.Input.ICommand RequestChangedCommand
            {
            get { return new DelegateCommand(RequestChanged); }
            }

        /// <summary>
        /// Called when the request type changes, so the sheriff picker shows or hides.
        /// </summary>
        private void RequestChanged()
            {
            if (PropertyChanged != null)
                {
                PropertyChanged(this, new PropertyChangedEventArgs("ShowSheriffs"));
                }
            }

        /// <summary>
        /// False with no request; otherwise, whether the request's type is the sheriff type.
        /// </summary>
        public bool ShowSheriffs
            {
            get
                {
                if (SelectedCheckRequest == null)
                    {
                    return false;
                    }
                return IsCheckRequestSheriffType(SelectedCheckRequest);
                }
            }

        public ObservableCollection<Sheriff> Sheriffs
            {
            get
                {
                if (_sheriffs == null)
                    {
                    _sheriffs = new ObservableCollection<Sheriff>(ServiceLocator.SheriffService.GetAll());
                    // A blank sheriff is put first so the list can show "no sheriff selected".
                    _sheriffs.Insert(0, new Sheriff());
                    }
                return _sheriffs;
                }
            set
                {
                _sheriffs = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Sheriffs"));
                }
            }

        /// <summary>
        /// Asks for an auction date with the clear option hidden and returns its id, or 0 when no
        /// date was set.
        /// </summary>
        private long GetAuctionDate()
            {
            SelectAuctionDateParams p = new SelectAuctionDateParams();
            p.ClearVisible = false;
            p.Message = "Create Sheriffs' Checks Requests for this Auction Date:";

            p = NavigationController.ShowSelectAuctionDateWindow(p);
            if (p.DateSet)
                {
                return p.Date.Id;
                }
            return 0;
            }

        public System.Windows.Input.ICommand CreateSheriffChecksForSaleDateCommand
            {
            get { return new DelegateCommand(CreateSheriffChecksForSaleDate); }
            }

        /// <summary>
        /// Creates, fills and posts one sheriff request per sheriff on the chosen auction date,
        /// collects the new ids in Entities, and then opens the first. Location and post permission
        /// are checked once up front, and each request is then posted through PostCheckRequest.
        /// </summary>
        private void CreateSheriffChecksForSaleDate()
            {
            Save();
            SelectedCheckRequest = null;
            Entity = null;
            Entities.Clear();
            CaseNavigationVisible = Visibility.Collapsed;

            if (ServiceLocator.UserPreferenceManagementService.GetUserLocationPreference().IsEmpty())
                {
                _messageBoxService.Show("Please select a Location in Preferences before Posting", "Location Not Set");
                NavigationController.NavigateToWorkspace(Workspace.Preferences);
                return;
                }

            if (HasPermision(RightConstants.PostCheckRequest, "Post Check Request") == false)
                {
                return;
                }

            long auctionID = GetAuctionDate();
            if (auctionID == 0)
                {
                return;
                }

            // Sheriff ids for the auction; one request is attempted for each.
            List<long> sheriffIDs = ServiceLocator.CaseManagementService.GetSheriffsForAucton(auctionID);

            try
                {
                IsBusy = true;
                DoEvents();
                // These counters feed the "Sheriff # x of y" progress text shown while each
                // sheriff's cases are added.
                _totalSheriffsToProcess = sheriffIDs.Count;
                _currentSheriffToProcess = 0;
                foreach (long sheriffId in sheriffIDs)
                    {
                    _currentSheriffToProcess++;
                    CreateSheriffCheckRequest(sheriffId, auctionID);
                    }
                // The Entities list only grows through CreateSheriffCheckRequest, so an empty list
                // means every sheriff was skipped for having no payable amount.
                if (Entities.Count() == 0)
                    {
                    _messageBoxService.Show("No Check Requests Created - No Outstanding Amounts Found", "Process Complete");
                    SelectedCheckRequest = null;
                    Entity = null;
                    return;
                    }

                // Both branches open the first created request. They differ only in the singular
                // or plural message.
                if (Entities.Count() == 1)
                    {
                    _messageBoxService.Show("Created " + Entities.Count() + " Check Request", "Process Complete");
                    SelectedIndex = 0;
                    OpenSelectedCase();
                    }
                else
                    {
                    _messageBoxService.Show("Created " + Entities.Count() + " Check Requests", "Process Complete");
                    SelectedIndex = 0;
                    OpenSelectedCase();
                    }
                }
            finally
                {
                IsBusy = false;
                }
            }

        /// <summary>
        /// Builds one request for a sheriff. It creates a new sheriff-type request, adds every case
        /// of that sheriff at the auction, and removes lines whose amount is zero. It then either
        /// deletes the request if it is empty, or sets the payee and batch id and posts it.
        /// </summary>
        private void CreateSheriffCheckRequest(long sheriffId, long auctionID)
            {
            // true keeps the batch id list, so every request created for this auction date stays
            // navigable as one set.
            AddCheckRequest(true);

            // The sheriff type is found by program control, as in IsCheckRequestSheriffType.
            SelectedCheckRequest.CheckRequestTypeId = CheckRequestTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "sheriff").Id;
            SelectedCheckRequest.SheriffId = sheriffId;

            List<long> caseIDs = ServiceLocator.CaseManagementService.GetCasesIdsForAucton(auctionID, sheriffId);

            long ttl = caseIDs.Count;
            long cnt = 0;

            foreach (long caseId in caseIDs)
                {
                cnt++;
                // Example text: "Sheriff # 2 of 3", then the case number label, then "4 of 10".
                ProcessingMessage = "Sheriff # " + _currentSheriffToProcess + " of " + _totalSheriffsToProcess + " " + Singleton.Setting.CaseNumberLabel + " " + cnt + " of " + ttl;
                DoEvents();
                AddCase(caseId);
                // A case with nothing left to pay is dropped from the request straight away. This
                // relies on the case just added being the selected line.
                if (SelectedCaseCheckRequest.Amount == 0)
                    {
                    DeleteCase();
                    }
                }

            // A sheriff with no payable cases gets no request at all. The empty request is deleted
            // without a confirmation prompt.
            if (SelectedCheckRequest.Amount == 0)
                {
                DeleteCheckRequest(true);
                return;
                }

            // The payee comes from the sheriff's party on the case, because the request type is
            // sheriff and SheriffId is set.
            SetPartyOnCases();

            // Every request in the run shares the id of the first request as its batch id. The
            // first request uses its own id.
            if (Entities.Count > 0)
                {
                // Example: the first request in the run, with id 500, gets BatchId 500 and is
                // added to Entities. Later requests in the run then take BatchId 500 from
                // Entities[0].
                SelectedCheckRequest.BatchId = Entities[0];
                }
            else
                {
                SelectedCheckRequest.BatchId = SelectedCheckRequest.Id;
                }

            // Posting runs the same validation, permission and date prompts as a manual post, once
            // per sheriff.
            PostCheckRequest();
            // The id is added whether or not PostCheckRequest posted the request, so the run's
            // list holds every request that had a payable amount.
            Entities.Add(SelectedCheckRequest.Id);
            }

        public System.Windows.Input.ICommand ShowCheckRequestAuditsCommand
            {
            get { return new DelegateCommand(ShowCheckRequestAudits); }
            }

        /// <summary>
        /// Opens the audit window for the selected saved line, keyed by table name: the request,
        /// its receipt GL rows, the line and its fees.
        /// </summary>
        private void ShowCheckRequestAudits()
            {
            try
                {
                IsBusy = true;

                if (SelectedCaseCheckRequest != null && SelectedCaseCheckRequest.Id > 0)
                    {
                    Dictionary<String, List<long>> items = new Dictionary<string, List<long>>() {
                                    {"CheckRequest", new List<long>{ SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault() }},
                                    {"ReceiptGL", SelectedCaseCheckRequest.CheckRequest.ReceiptGLs.Select(x => x.Id).ToList() },
                                    {"CaseCheckRequest", new List<long>{SelectedCaseCheckRequest.Id} },
                                    {"CaseCheckRequestFee", SelectedCaseCheckRequest.CaseCheckRequestFees.Select(c => c.Id).ToList() }};

                    NavigationController.ShowAuditWindow(items, "Receipt Audits");
                    }
                }
            finally
                {
                IsBusy = false;
                }
            }

        public System.Windows.Input.ICommand ShowOverridesCommand
            {
            get { return new DelegateCommand(ShowOverrides); }
            }

        /// <summary>
        /// Shows logged overrides filtered to the selected line's request. HasPermision tags
        /// overrides with this same request id.
        /// </summary>
        private void ShowOverrides()
            {
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault() == 0)
                {
                return;
                }

            LoginfoFilter filter = new LoginfoFilter();
            filter.CheckRequestId = SelectedCaseCheckRequest.CheckRequestId.GetValueOrDefault();

            NavigationController.ShowOverrideView(filter);
            }

        /// <summary>
        /// Case number label from settings, also used in the posting error messages.
        /// </summary>
        public string CaseNumberLabel
            {
            get { return Singleton.Setting.CaseNumberLabel; }
            }

        /// <summary>
        /// These labels are read from Singleton.Setting on each access. The plural forms just
        /// append "s", so a label of "Parcel" gives "Parcels".
        /// </summary>
        public string CasesLabel
            {
            get { return $"{Singleton.Setting.CaseLabel}s"; }
            }

        public string AddCasesLabel
            {
            get { return $"Add {Singleton.Setting.CaseLabel} To Check Request"; }
            }

        public string SearchCasesLabel
            {
            get { return $"Lookup {Singleton.Setting.CaseLabel}s To Add To Check Request"; }
            }

        public string RemoveCasesLabel
            {
            get { return $"Remove {Singleton.Setting.CaseLabel} From Check Request"; }
            }
        }
    }
