/*
 * Backs the WPF search screen for tax deed cases: the user picks a search type string, fills in
 * the inputs that type reveals, and Search turns them into a SearchFilter, or a TaskSearchFilter
 * for task summaries, which the search service answers. SelectedSearchType drives the screen: its
 * setter switches the Show* visibility flags and chooses between the case grid and the task grid.
 * Results are wrapped in Telerik QueryableCollectionView objects, which are rebuilt whenever the
 * source collection is replaced. Bulk commands act on the rows the grids selected, and other
 * commands and published events move the user to case detail, reports or other workspaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    /// <summary>
    /// Lookup lists load from services or Singleton on their first read and are then kept for the
    /// life of the view model. Selected rows arrive through the bound SelectedSearchResults and
    /// SelectedTaskSearchResults collections. Searches can also be started from outside through the
    /// events that SubscribeToEvents wires up.
    /// </summary>
    public class SearchViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until the Setting property is first read, which then builds it once from
        /// every stored setting.
        /// </summary>
        private TaxDeed.Domain.Entities.Setting.Retriever _retriever;
        private string _searchText = "";
        private string _searchResultsInfo = "";
        private ObservableCollection<SearchResult> _searchResults;

        /// <summary>
        /// This is the grid's view over _searchResults. It is reset to null whenever SearchResults
        /// is replaced, so the next read wraps the new collection instead of the old one.
        /// </summary>
        private Telerik.Windows.Data.QueryableCollectionView _searchResultsCollection;
        private SearchResult _selectedSearchResult;
        private ObservableCollection<SearchResult> _selectedSearchResults;

        private ObservableCollection<TaskSearchResultSummary> _taskSearchResults;
        /// <summary>
        /// This is the task grid's view over _taskSearchResults. It is reset to null by the
        /// TaskSearchResults setter and rebuilt on the next read, just like
        /// _searchResultsCollection.
        /// </summary>
        private Telerik.Windows.Data.QueryableCollectionView _taskSearchResultsCollection;
        private TaskSearchResultSummary _selectedTaskSearchResultSummary;
        private TaskSearchResult _selectedTaskSearchResult;
        private ObservableCollection<TaskSearchResult> _selectedTaskSearchResults;

        private ObservableCollection<Sheriff> _sheriffs;
        private Sheriff _selectedSheriff;

        private ObservableCollection<User> _users;

        private bool _expandRows;

        private ObservableCollection<AuctionDate> _auctionDates;
        private AuctionDate _selectedDate;
        private ObservableCollection<Status> _statuses;
        private ObservableCollection<Status> _statuses2;
        /// <summary>
        /// Becomes true after SelectedStatus has applied its configured default, so the lookup for
        /// the "sale" status runs at most once.
        /// </summary>
        private bool _defaultedSelectedStatus;
        private Status _selectedStatus;
        private ObservableCollection<TaskType> _taskTypes;
        private ObservableCollection<NoteType> _noteTypes;
        private ObservableCollection<ClaimStatus> _claimStatuses;

        /// <summary>
        /// A value of zero means no status has been chosen yet. In that case the StatusID getter
        /// replaces it with the Id of the status whose ProgramControl is "sale".
        /// </summary>
        private long _statusID;
        /// <summary>
        /// A value of zero means not yet chosen. The TaskTypeID getter then fills it with the Id of
        /// the first TaskTypes entry, which is the inserted &lt;&lt;ALL&gt;&gt; item.
        /// </summary>
        private long _taskTypeID;
        private long _noteTypeID;
        private long _claimStatusId;

        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _isBusy;
        private ObservableCollection<string> _searchtypes;
        private ObservableCollection<string> _completedTypes;
        /// <summary>
        /// This string must match the first entry of CompletedTypes and the "Not Completed" case in
        /// Search, so that task searches start out limited to incomplete tasks.
        /// </summary>
        private string _selectedCompletedType = "Not Completed";
        private bool _showSaleDates;
        private bool _showSheriffs;
        private bool _showStatusList2;
        private bool _showChangeSaleDate;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event subscription is skipped in the designer, so a design-time instance never attaches
        /// to the event aggregator. ExpandRows still starts from the saved user setting either way.
        /// </summary>
        public SearchViewModel()
        {
            if (!NavigationController.IsInDesignMode)
            {
                SubscribeToEvents();
            }

            //set the default expand
            ExpandRows = Settings.Default.ExpandSearchGridRows;
        }

        /// <summary>
        /// Connects the events published elsewhere in the app to the handlers that run certificate,
        /// tax collector and case number searches here. It also connects the handler that refreshes
        /// CurrentCaseLoaded when a case opens.
        /// </summary>
        public void SubscribeToEvents()
        {
            GetEvent<OpenSearchForTaxCertificate>().Subscribe(PerformTaxCertificateSearch);
            GetEvent<OpenSearchForTaxCollectorNumber>().Subscribe(PerformTaxCollcetorSearch);
            GetEvent<OpenSearchForCaseNumber>().Subscribe(PerformCaseNumberSearch);
            GetEvent<CaseOpened>().Subscribe(CaseOpened);
        }

        /// <summary>
        /// Detaches the same four handlers that SubscribeToEvents attached. Any handler added there
        /// must also be removed here, or the published events will keep reaching this view model.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<OpenSearchForTaxCertificate>().Unsubscribe(PerformTaxCertificateSearch);
            GetEvent<OpenSearchForTaxCollectorNumber>().Unsubscribe(PerformTaxCollcetorSearch);
            GetEvent<OpenSearchForCaseNumber>().Unsubscribe(PerformCaseNumberSearch);
            GetEvent<CaseOpened>().Unsubscribe(CaseOpened);
        }



        /// <summary>
        /// A new command object is created on every read. The same applies to the other command
        /// properties.
        /// </summary>
        public ICommand ShowCheckSearchCommand
        {
            get { return new DelegateCommand(ShowCheckSearch); }
        }

        /// <summary>
        /// Navigation to the Reports workspace happens before the report name is published, so the
        /// publish goes out only after the switch has been requested.
        /// </summary>
        private void ShowCheckSearch()
        {
            NavigationController.NavigateToWorkspace(Workspace.Reports);
            GetEvent<SelectReport>().Publish("FENRIZACheckSearch");
        }



        /// <summary>
        /// Handles the CaseOpened event. It raises a change notification only for
        /// CurrentCaseLoaded, so a bound element re-reads NavigationController.CurrentCaseLoaded.
        /// The case argument itself is not used.
        /// </summary>
        private void CaseOpened(Case value)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("CurrentCaseLoaded"));
        }

        /// <summary>
        /// Other members read Singleton.Setting directly. Only ShowSurplusFields, LedgerFieldLabel
        /// and PrintSearchVisible use this cached Retriever.
        /// </summary>
        public TaxDeed.Domain.Entities.Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new TaxDeed.Domain.Entities.Setting.Retriever(ServiceLocator.SettingService.GetAll());
                }
                return _retriever;
            }
        }

        /// <summary>
        /// Both conditions must hold: the setting must be on and the trimmed, lower-cased search
        /// type must contain "surplus". For example, "Surplus Funds" gives true, while "Non-Zero
        /// Ledger" gives false even when the setting is on.
        /// </summary>
        public bool ShowSurplusFields
        {
            get
            {
                return Setting.ShowSurplusFields &&
                       SelectedSearchType.NullSafeTrimToLower().Contains("surplus");
            }
        }

        /// <summary>
        /// The result depends only on the ShowSurplusFields setting. If the setting is on the label
        /// reads "Ledger"; otherwise it reads "Surplus".
        /// </summary>
        public string LedgerFieldLabel
        {
            get
            {
                if (Setting.ShowSurplusFields)
                {
                    return "Ledger";
                }
                return "Surplus";
            }
        }

        /// <summary>
        /// Only the values 1 and 2 of ReportGridPrintPreview make the print button visible. Zero or
        /// any other value hides it.
        /// </summary>
        public bool PrintSearchVisible
        {
            get
            {
                if (Setting.ReportGridPrintPreview == 1 || Setting.ReportGridPrintPreview == 2 )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs when an OpenSearchForTaxCollectorNumber event is published. It fills SearchText and
        /// SelectedSearchType to mirror the search on screen, which also sets the input panel
        /// through the SelectedSearchType setter, and then asks the service directly. Unlike
        /// Search, it does not clear grid filters, toggle IsBusy or update SearchResultsInfo.
        /// </summary>
        private void PerformTaxCollcetorSearch(string taxCollectorNumber)
        {
            SearchFilter filter = new SearchFilter();
            filter.SearchType = SearchTypeEnum.ByTaxCollectorNumber;
            filter.TaxCollectorNumber = taxCollectorNumber;
            SearchText = taxCollectorNumber;
            SelectedSearchType = "Tax Collector #";
            SearchResults = new ObservableCollection<SearchResult>(ServiceLocator.SearchService.GetSearchResults(filter));
        }

        /// <summary>
        /// Runs when an OpenSearchForTaxCertificate event is published and follows the same steps
        /// as PerformTaxCollcetorSearch, but searches by certificate number.
        /// </summary>
        private void PerformTaxCertificateSearch(string taxCertificateNumber)
        {
            SearchFilter filter = new SearchFilter();
            filter.SearchType = SearchTypeEnum.ByCertificateNumber;
            filter.CertificateNumber = taxCertificateNumber;
            SearchText = taxCertificateNumber;
            SelectedSearchType = "Certificate #";
            SearchResults = new ObservableCollection<SearchResult>(ServiceLocator.SearchService.GetSearchResults(filter));
        }

        /// <summary>
        /// Runs when an OpenSearchForCaseNumber event is published and searches by case number,
        /// mirroring the text and type on screen before calling the service.
        /// </summary>
        private void PerformCaseNumberSearch(string caseNumber)
        {
            SearchFilter filter = new SearchFilter();
            filter.SearchType = SearchTypeEnum.ByCaseNumber;
            filter.CaseNumber = caseNumber;
            SearchText = caseNumber;

            // The label chosen here must be the same one that SearchTypes offered for this
            // setting. Otherwise the selected type would not match any item in the list.
            if (Singleton.Setting.UseCaseLabel)
            {
                SelectedSearchType = "Case #";
            }
            else
            {
                SelectedSearchType = "File #";
            }

            SearchResults = new ObservableCollection<SearchResult>(ServiceLocator.SearchService.GetSearchResults(filter));
        }

        /// <summary>
        /// Replacing the collection is what makes the grid refresh. Adding items to the existing
        /// collection would still show through the old view, but only assigning a new collection
        /// resets the cached view.
        /// </summary>
        public ObservableCollection<SearchResult> SearchResults
        {
            get { return _searchResults; }
            set
            {
                // The cached view is cleared before the notifications are raised. When the binding
                // re-reads SearchResultsCollection after the notification, it therefore gets a
                // view over the new collection.
                _searchResultsCollection = null;
                _searchResults = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SearchResults"));
                PropertyChanged(this, new PropertyChangedEventArgs("SearchResultsCollection"));
            }
        }

        /// <summary>
        /// The view is created on first read after each reset. While SearchResults is null this
        /// returns null, so a binding sees nothing until a search has run.
        /// </summary>
        public Telerik.Windows.Data.QueryableCollectionView SearchResultsCollection
        {
            get
            {
                if (_searchResultsCollection == null && SearchResults != null)
                {
                    _searchResultsCollection = new Telerik.Windows.Data.QueryableCollectionView(SearchResults);
                }
                return _searchResultsCollection;
            }
        }

        public SearchResult SelectedSearchResult
        {
            get { return _selectedSearchResult; }
            set
            {
                _selectedSearchResult = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResult"));
            }
        }

        /// <summary>
        /// The getter creates an empty collection when the field is null, so callers such as
        /// ChangeSaleDate can read Count without getting a null.
        /// </summary>
        public ObservableCollection<SearchResult> SelectedSearchResults
        {
            get
            {
                if (_selectedSearchResults == null)
                {
                    _selectedSearchResults = new ObservableCollection<SearchResult>();
                }
                return _selectedSearchResults;
            }
            set
            {
                _selectedSearchResults = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));
            }
        }

        /// <summary>
        /// Returns true at once for the Administrator right without asking the permission service.
        /// For any other right it shows the override window when the user lacks the right or when
        /// forceOverride is set. It then returns false only if that override did not succeed.
        /// </summary>
        bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {

            if (right == RightConstants.Administrator)
            {
                return true;
            }

            // The non-short-circuit | evaluates both operands, so the permission service is always
            // queried here. Either a missing right or forceOverride leads to the prompt.
            if (!ServiceLocator.PermissionService.DoesHavePermission(right) | forceOverride)
            {
                OverrideParams pm = new OverrideParams();
                pm.Permissions = right.ToString();
                pm.Prompt = rightDescription;
                pm.ForceOverride = forceOverride;

                // The window reports its outcome back through the same OverrideParams object,
                // which is why OverrideSucceeded is read from pm once the call returns.
                NavigationController.ShowOverrideWindow(pm);
                if (!pm.OverrideSucceeded)
                {
                    return false;
                }
            }

            return true;
        }

        public ICommand CompleteCommand
        {
            get { return new DelegateCommand(Complete); }
        }

        /// <summary>
        /// Marks the selected tasks complete. The steps run in a fixed order: stop on an empty
        /// selection, reject selections containing already completed tasks, ask for confirmation,
        /// check the right if the setting requires it, call the service, and finally flag the
        /// active case for reload.
        /// </summary>
        private void Complete()
        {

            if (SelectedTaskSearchResults == null || SelectedTaskSearchResults.Count == 0)
            {
                return;
            }

            // A task whose Completed flag is null counts as not completed, because
            // GetValueOrDefault turns null into false.
            if (SelectedTaskSearchResults.Any(t => t.Completed.GetValueOrDefault()))
            {
                _messageBoxService.Show("At Least one task selected is aleady completed. Please select only tasks that are not yet completed", "Cannot Continue");
                return;
            }

            // Answering No stops the operation before any permission prompt appears.
            if (_messageBoxService.Show("Are you sure you want to Complete these tasks?", "Confirm Action",
                                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            // The CompleteTask right is checked only when RequireCompleteTasksRight is on. When
            // the setting is off, any user who confirms can complete the tasks.
            if ( Singleton.Setting.RequireCompleteTasksRight && !HasPermision(RightConstants.CompleteTask, "Complete Task"))
            {
                return;
            }


            ServiceLocator.CaseManagementService.CompleteCaseTasks(SelectedTaskSearchResults);

            // If any selected task belongs to the case currently open, NeedToReloadCase is set so
            // that OpenCurrentCase and the case view know the loaded case is stale.
            foreach (TaskSearchResult r in SelectedTaskSearchResults)
            {
                if (r.CaseId == Singleton.ActiveCaseId)
                {
                    Singleton.NeedToReloadCase = true;
                }
            }
        }

        public ICommand UnCompleteCommand
        {
            get { return new DelegateCommand(UnComplete); }
        }

        /// <summary>
        /// Mirrors Complete but requires every selected task to be already completed. A null
        /// Completed flag counts as not completed and blocks the action. It uses the same
        /// confirmation, the same optional CompleteTask check and the same reload flag, and sends
        /// the selection to the case management service.
        /// </summary>
        private void UnComplete()
        {

            if (SelectedTaskSearchResults == null || SelectedTaskSearchResults.Count == 0)
            {
                return;
            }

            if (SelectedTaskSearchResults.Any(t => !t.Completed.GetValueOrDefault()))
            {
                _messageBoxService.Show("At Least one task selected is NOT aleady completed. Please select only tasks that are completed", "Cannot Continue");
                return;
            }

            if (_messageBoxService.Show("Are you sure you want to Un-Complete these tasks?", "Confirm Action",
                                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            if (Singleton.Setting.RequireCompleteTasksRight && !HasPermision(RightConstants.CompleteTask, "Complete Task"))
            {
                return;
            }

            ServiceLocator.CaseManagementService.CompleteCaseTasks(SelectedTaskSearchResults);

            foreach (TaskSearchResult r in SelectedTaskSearchResults)
            {
                if (r.CaseId == Singleton.ActiveCaseId)
                {
                    Singleton.NeedToReloadCase = true;
                }
            }
        }

        public ICommand SetDueDateCommand
        {
            get { return new DelegateCommand(SetDueDate); }
        }

        /// <summary>
        /// Sets or clears the due date on every selected task. Every selected task must be
        /// incomplete. The date dialog opens on the first selected task's date, and the bulk-change
        /// right is always required, whatever the settings say.
        /// </summary>
        private void SetDueDate()
        {
            if (SelectedTaskSearchResults == null || SelectedTaskSearchResults.Count == 0)
            {
                return;
            }

            if (SelectedTaskSearchResults.Any(t => t.Completed.GetValueOrDefault()))
            {
                _messageBoxService.Show("At Least one task selected is aleady completed. Please select only tasks that are not yet completed", "Cannot Continue");
                return;
            }

            GetDateParms gd = new GetDateParms();
            gd.Date = DateTime.Now;
            // The dialog starts at today's date unless the first selected task already has a date.
            // For example, if the first task is due on a set date, the picker opens on that date;
            // a null TaskDate becomes DateTime.MinValue and leaves today in place.
            if (SelectedTaskSearchResults[0].TaskDate.GetValueOrDefault() != DateTime.MinValue)
            {
                gd.Date = SelectedTaskSearchResults[0].TaskDate.GetValueOrDefault();
            }
            gd.ShowClearDate = true;

            gd.Label = "Select Due Date:";

            // The dialog returns its own parameter object. Selected means the user picked a date,
            // and ClearDate means the user chose to remove it. If neither is set, the dialog was
            // dismissed and nothing changes.
            gd = NavigationController.ShowGetDateView(gd);
            if (!gd.Selected && !gd.ClearDate)
            {
                return;
            }

            
            // The right is checked only after the dialog, so the override prompt appears after the
            // user has already chosen the date.
            if (!HasPermision(RightConstants.ChangeTaskDueDatesInBulk, "Change Task Due Dates in Bulk"))
            {
                return;
            }


            // The value stays null when the user chose to clear the date, so the service receives
            // null rather than a date. It becomes the picked date only when Selected is true.
            DateTime? d = null;

            if (gd.Selected)
            {
                d = gd.Date;
            }
             

            ServiceLocator.CaseManagementService.SetDueDatesOnCaseTasks(SelectedTaskSearchResults, d);

            foreach (TaskSearchResult r in SelectedTaskSearchResults)
            {
                if (r.CaseId == Singleton.ActiveCaseId)
                {
                    Singleton.NeedToReloadCase = true;
                }
            }

            // The task grid is not refreshed here; the message tells the user to search again to
            // see the new dates.
            _messageBoxService.Show("Due Dates have been updated - run the search again to see the updated results.", "Due Dates Updated");
        }

        /// <summary>
        /// Works like SearchResults: the cached task view is cleared before the notifications so
        /// that the next read of TaskSearchResultsCollection wraps the new summaries.
        /// </summary>
        public ObservableCollection<TaskSearchResultSummary> TaskSearchResults
        {
            get { return _taskSearchResults; }
            set
            {
                _taskSearchResultsCollection = null;
                _taskSearchResults = value;
                PropertyChanged(this, new PropertyChangedEventArgs("TaskSearchResults"));
                PropertyChanged(this, new PropertyChangedEventArgs("TaskSearchResultsCollection"));
            }
        }

        /// <summary>
        /// Returns null until a "Tasks by Sale Date" search has filled TaskSearchResults.
        /// </summary>
        public Telerik.Windows.Data.QueryableCollectionView TaskSearchResultsCollection
        {
            get
            {
                if (_taskSearchResultsCollection == null && TaskSearchResults != null)
                {
                    _taskSearchResultsCollection = new Telerik.Windows.Data.QueryableCollectionView(TaskSearchResults);
                }
                return _taskSearchResultsCollection;
            }
        }

        public TaskSearchResultSummary SelectedTaskSearchResultSummary
        {
            get { return _selectedTaskSearchResultSummary; }
            set
            {
                _selectedTaskSearchResultSummary = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedTaskSearchResultSummary"));
            }
        }

        public TaskSearchResult SelectedTaskSearchResult
        {
            get { return _selectedTaskSearchResult; }
            set
            {
                _selectedTaskSearchResult = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedTaskSearchResult"));
            }
        }

        /// <summary>
        /// Like SelectedSearchResults, the getter never returns null. Complete, UnComplete and
        /// SetDueDate still check for null and zero count before acting.
        /// </summary>
        public ObservableCollection<TaskSearchResult> SelectedTaskSearchResults
        {
            get
            {
                if (_selectedTaskSearchResults == null)
                {
                    _selectedTaskSearchResults = new ObservableCollection<TaskSearchResult>();
                }
                return _selectedTaskSearchResults;
            }
            set
            {
                _selectedTaskSearchResults = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("SelectedTaskSearchResults"));
            }
        }

        public ICommand ChangeSaleDateCommand
        {
            get { return new DelegateCommand(ChangeSaleDate); }
        }

        /// <summary>
        /// Assigns an auction date to the selected cases. It refuses to run unless every selected
        /// case has no sale date yet, and it then applies the chosen date by opening each case in
        /// turn and publishing an update event for it.
        /// </summary>
        private void ChangeSaleDate()
        {

            if (SelectedSearchResults == null || SelectedSearchResults.Count == 0)
            {
                _messageBoxService.Show("Select Cases to Change Sale Date", "No Cases Selected");
                return;
            }

            // A null SaleDate reads as DateTime.MinValue, so it passes. Any case with a real date
            // stops the whole operation before the dialog opens.
            foreach (SearchResult r in SelectedSearchResults)
            {
                if (r.SaleDate.GetValueOrDefault() != DateTime.MinValue)
                {
                    _messageBoxService.Show("Auction Date Already set on Case.", "Cannot Continue");
                    return;
                }
            }

            // ClearVisible is set to false, so the dialog cannot clear a date here. It only
            // assigns one, and DateSet reports whether the user confirmed.
            SelectAuctionDateParams dtParams = new SelectAuctionDateParams();
            dtParams.ClearVisible = false;
            dtParams.Message = "Assign Cases to Sale Date:";
            dtParams = NavigationController.ShowSelectAuctionDateWindow(dtParams);

            if (dtParams.DateSet)
            {
                try
                {
                    // IsBusy is raised before DoEvents so that the dispatcher can render the busy
                    // indicator before the loop blocks the UI thread.
                    IsBusy = true;
                    DoEvents();

                    // BatchMode is set on the shared parameter object after the dialog returns,
                    // and that same object is published once for each case.
                    dtParams.BatchMode = true;

                    // For each case, the case detail workspace is opened and the case is published
                    // with OpenCase before UpdateAuctionDateEvent goes out. The update is
                    // therefore always published after that case's open request.
                    foreach (SearchResult r in SelectedSearchResults)
                    {
                        NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                        GetEvent<OpenCase>().Publish(r.CaseId);
                        GetEvent<UpdateAuctionDateEvent>().Publish(dtParams);
                    }

                    // After the loop the user is returned to the search screen before the
                    // completion message is shown.
                    NavigationController.NavigateToWorkspace(Workspace.Search);

                    _messageBoxService.Show("Assign Cases to Sale Date Complete", "Update Complete");
                }
                finally
                {
                    // Runs even if a handler throws, so the busy indicator is always cleared.
                    IsBusy = false;
                    DoEvents();
                }
            }
        }

        public ICommand SearchCommand
        {
            get { return new SimpleDelegateCommand(Search); }
        }

        /// <summary>
        /// Text for the search types that take free text. Search checks it for emptiness unless
        /// AllowBlankSearchText is set.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SearchText"));
            }
        }

        /// <summary>
        /// Filled by Search with the result count, for example "(12 records)" for twelve rows.
        /// </summary>
        public string SearchResultsInfo
        {
            get { return _searchResultsInfo; }
            set
            {
                _searchResultsInfo = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SearchResultsInfo"));
            }
        }

        /// <summary>
        /// On first read the sheriffs are loaded and an empty Sheriff is inserted at index 0, so
        /// the list offers a blank first choice.
        /// </summary>
        public ObservableCollection<Sheriff> Sheriffs
        {
            get
            {
                if (_sheriffs == null)
                {
                    _sheriffs = new ObservableCollection<Sheriff>(ServiceLocator.SheriffService.GetAll());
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

        public Sheriff SelectedSheriff
        {
            get { return _selectedSheriff; }
            set
            {
                _selectedSheriff = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedSheriff"));
            }
        }

        /// <summary>
        /// Builds a filter from SelectedSearchType and the matching inputs, then loads
        /// SearchResults. The "Tasks by Sale Date" case instead loads TaskSearchResults and returns
        /// early. Validation failures show a message and return before IsBusy changes. If the type
        /// matches no case, a default SearchFilter is sent as is.
        /// </summary>
        private void Search()
        {
            // Column filters left on the grid from an earlier search are cleared before the new
            // search runs.
            SearchView.GetInstance().ClearGridFilters();

            SearchFilter filter = new SearchFilter();

            switch (SelectedSearchType)
            {
                case "Certificate #":

                    // The same guard is repeated in each free-text case: empty text is rejected
                    // unless the AllowBlankSearchText user setting allows it.
                    if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByCertificateNumber;

                    filter.CertificateNumber = SearchText;
                    break;
                // The "File #" and "Case #" labels share one branch, because SearchTypes offers
                // only one of them depending on the UseCaseLabel setting.
                case "File #":
                case "Case #":
                    if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }
                    filter.SearchType = SearchTypeEnum.ByCaseNumber;
                    filter.CaseNumber = SearchText;
                    break;
                
                
               case "Property Address":

                    if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByPropertyAddress;

                    filter.PropertyAddress = SearchText;
                    break;
                   
                    
                case "Tax Collector #":
                    if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByTaxCollectorNumber;

                    filter.TaxCollectorNumber = SearchText;
                    break;

                case "Parcel Id":

                    if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByParcelID;

                    filter.ParcelID = SearchText;
                    
                    break;
                    
                    
                    case "Applicant Name":

                    if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByApplicant;

                    filter.Applicant = SearchText;
                    // Unset From and To dates are sent as DateTime.MinValue, and the party name
                    // searches also pass them along with the text.
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);


                    break;

                case "Owner Name":
                          if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                          filter.SearchType = SearchTypeEnum.ByOwner;

                    filter.Owner = SearchText;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);


                    break;
                    
                    case "All Parties":

                              if (SearchText.IsEmpty() && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on",
                                        "Missing Search Text");
                        return;
                    }

                              filter.SearchType = SearchTypeEnum.ByAnyParty;

                    filter.AnyParty = SearchText;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);


                    break;
                    case "Lands Available":

                    filter.SearchType = SearchTypeEnum.LandsAvailable;

                    // The status is found by its ProgramControl value "landsavailable", looked up
                    // from the full status list at search time rather than taken from a selection.
                    filter.StatusID =
                        ServiceLocator.StatusService.GetAll().Where(
                            t => t.ProgramControl == "landsavailable").
                            FirstOrDefault().Id;
                    break;

                    // This case takes no inputs: it sends only the search type, leaving the other
                    // filter fields at their defaults.
                    case "Redeemed w/o App Bill":
                    filter.SearchType = SearchTypeEnum.RedeemedBeforeBilling;
                    break;
                    

                // This case and "Non-Zero Ledger" take only the optional date range, with unset
                // dates sent as DateTime.MinValue.
                case "Surplus Funds":
                    filter.SearchType = SearchTypeEnum.SurplusFunds;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Non-Zero Ledger":
                    filter.SearchType = SearchTypeEnum.NonZeroLedger;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                // No inputs apply here. The cases found can then be given a date through
                // ChangeSaleDate, whose button ShowHideSearchTypeOptions shows for this type.
                case "No Auction Date":
                    filter.SearchType = SearchTypeEnum.NoSaleDate;
                    break;

                // Reading StatusID here may trigger its getter to default to the "sale" status if
                // the user has not picked one.
                case "Status":
                    filter.SearchType = SearchTypeEnum.ByStatus;
                    filter.StatusID = StatusID;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Task Type":
                    filter.SearchType = SearchTypeEnum.ByTaskType;
                    filter.TaskTypeID = TaskTypeID;

                    // The chosen string maps onto the completed filter: "Not Completed" gives
                    // Incomplete, "Completed" gives Completed, and "ALL" or any other value gives
                    // AllTasks.
                    switch (SelectedCompletedType)
                    {
                        case "Not Completed":
                            filter.CompletedType = SearchCompletedType.Incomplete;
                            break;
                        case "Completed":
                            filter.CompletedType = SearchCompletedType.Completed;
                            break;
                        default:
                            filter.CompletedType = SearchCompletedType.AllTasks;
                            break;
                    }
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;
                    
                // TaskTypeID, NoteTypeID and ClaimStatusId start at the Id of their <<ALL>>
                // entries, so the filter carries that Id unless the user picks a real entry.
                case "Note Type":
                    filter.SearchType = SearchTypeEnum.ByNoteType;
                    filter.NoteTypeID = NoteTypeID;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;
                    
                case "Claim":
                    filter.SearchType = SearchTypeEnum.ByClaimStatus;
                    filter.ClaimStatusID = ClaimStatusId;
                    filter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                // This case requires an auction date to be picked from AuctionDates. Both the
                // start date and the end date are set to that auction's sale date, so the range
                // covers a single day's value.
                case "Sale Date":

                    if (SelectedDate == null)
                    {
                        _messageBoxService.Show("Please select a Sale Date",
                                        "Date Missing");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByAuctionDate;

                    filter.AuctionID = SelectedDate.Id;
                    filter.StartDate = SelectedDate.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue);
                    filter.EndDate = SelectedDate.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue);

                    // Zero is sent when no sheriff or status is chosen. Picking the blank first
                    // entry sends that entry's own Id instead.
                    if (SelectedSheriff == null)
                    {
                        filter.SheriffID = 0;
                    }
                    else
                    {
                        filter.SheriffID = SelectedSheriff.Id;
                    }

                    if (SelectedStatus == null)
                    {
                        filter.StatusID = 0;
                    }
                    else
                    {
                        filter.StatusID = SelectedStatus.Id;
                    }

                    break;

                case "Sale Date Range":
                    // Both dates are mandatory here, unlike the types that send DateTime.MinValue
                    // for a missing date.
                    if (!StartDate.HasValue || !EndDate.HasValue)
                    {
                        _messageBoxService.Show("From and To Dates must have values",
                                        "Dates Missing");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByAuctionDate;
                    filter.StartDate = StartDate.Value;
                    filter.EndDate = EndDate.Value;

                    if (SelectedStatus == null)
                    {
                        filter.StatusID = 0;
                    }
                    else
                    {
                        filter.StatusID = SelectedStatus.Id;
                    }
                    break;

                case "Entry Date Range":
                    if (!StartDate.HasValue || !EndDate.HasValue)
                    {
                        _messageBoxService.Show("From and To Dates must have values",
                                        "Dates Missing");
                        return;
                    }

                    filter.SearchType = SearchTypeEnum.ByEntryDate;
                    filter.StartDate = StartDate.Value;
                    filter.EndDate = EndDate.Value;
                    break;


                    // Takes a separate path: a TaskSearchFilter is built, the task service is
                    // called, and the results are summarized for the task grid. This branch
                    // returns before the shared search at the end of the method, so SearchResults
                    // is left unchanged.
                    case "Tasks by Sale Date":
                    TaskSearchFilter tfiilter = new TaskSearchFilter();
                    tfiilter.TaskTypeID = TaskTypeID;

                    switch (SelectedCompletedType)
                    {
                        case "Not Completed":
                            tfiilter.CompletedType = SearchCompletedType.Incomplete;
                            break;
                        case "Completed":
                            tfiilter.CompletedType = SearchCompletedType.Completed;
                            break;
                        default:
                            tfiilter.CompletedType = SearchCompletedType.AllTasks;
                            break;
                    }
                    tfiilter.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    tfiilter.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                        
                        if (SelectedStatus == null)
                    {
                        tfiilter.StatusID = 0;
                    }
                    else
                    {
                        tfiilter.StatusID = SelectedStatus.Id;
                    }

                        // IsBusy is set before DoEvents so the busy indicator can paint before the
                        // service call blocks the UI thread.
                        IsBusy = true;
                        DoEvents();
                    try
                    {
                    List<TaskSearchResult> results = ServiceLocator.SearchService.GetTaskSearchResults(tfiilter);
                    // The raw task rows are condensed into TaskSearchResultSummary objects, and
                    // these summaries are what the task grid binds to.
                    List<TaskSearchResultSummary> sumResults = TaskSearchResultSummary.GetSummaryTasks(results);

                    TaskSearchResults = new ObservableCollection<TaskSearchResultSummary>(sumResults);
                    }
                    finally
                    {
                        IsBusy = false;
                        // The count shown is the number of summaries, not the number of raw tasks.
                        SearchResultsInfo = "(" + TaskSearchResults.Count.ToString() + " records)";
                    }
                    // Leaving here skips the case search below, because this search type fills
                    // only the task grid.
                    return;
            }

            // All case searches end here. The finally block clears IsBusy and writes the record
            // count even if the service call throws.
            IsBusy = true;
            try
            {
                SearchResults = new ObservableCollection<SearchResult>(ServiceLocator.SearchService.GetSearchResults(filter));
            }
            finally
            {
                IsBusy = false;
                SearchResultsInfo = "(" + SearchResults.Count.ToString() + " records)";
            }
        }

        /// <summary>
        /// Loaded from the user service on first read and kept afterwards.
        /// </summary>
        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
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

        /// <summary>
        /// Raises NotExpandRows as well, because that property is computed from this one and
        /// bindings to it would otherwise go stale.
        /// </summary>
        public bool ExpandRows
        {
            get { return _expandRows; }
            set { _expandRows = value;
            if (PropertyChanged != null)
            {
                   PropertyChanged(this, new PropertyChangedEventArgs("ExpandRows"));
                    PropertyChanged(this, new PropertyChangedEventArgs("NotExpandRows"));
            } 
            }
        }

        public bool NotExpandRows
        {
            get { return !ExpandRows; }
        }

        /// <summary>
        /// Ordered newest first. An auction with no sale date is ranked as DateTime.MinValue and so
        /// falls to the end of the list.
        /// </summary>
        public ObservableCollection<AuctionDate> AuctionDates
        {
            get
            {
                if (_auctionDates == null)
                {
                    _auctionDates = new ObservableCollection<AuctionDate>(ServiceLocator.AuctionDateService.GetAll().OrderByDescending(t => t.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue)));
                }
                return _auctionDates;
            }
            set
            {
                _auctionDates = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AuctionDates"));
            }
        }

        public AuctionDate SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDate"));
            }
        }

        /// <summary>
        /// The full status list with no blank entry. It is loaded separately from Statuses2, so
        /// each list makes its own service call.
        /// </summary>
        public ObservableCollection<Status> Statuses
        {
            get
            {
                if (_statuses == null)
                {
                    _statuses = new ObservableCollection<Status>(ServiceLocator.StatusService.GetAll());
                }
                return _statuses;
            }
            set
            {
                _statuses = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Statuses"));
            }
        }

        /// <summary>
        /// The same statuses as Statuses, with an empty Status inserted at index 0 as a blank
        /// choice. SelectedStatus draws its default from this list.
        /// </summary>
        public ObservableCollection<Status> Statuses2
        {
            get
            {
                if (_statuses2 == null)
                {
                    _statuses2 = new ObservableCollection<Status>(ServiceLocator.StatusService.GetAll());
                    _statuses2.Insert(0,new Status());
                }
                return _statuses2;
            }
            set
            {
                _statuses2 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Statuses2"));
            }
        }

        /// <summary>
        /// On the first read, if DefaultSearchStatusToSale is on, the selection is set to the
        /// Statuses2 entry whose ProgramControl trims and lower-cases to "sale". The flag is then
        /// set so this default is not applied again. If no entry matches, the selection is null.
        /// </summary>
        public Status SelectedStatus
        {
            get {
                if (!_defaultedSelectedStatus)
                {
                    if (Singleton.Setting.DefaultSearchStatusToSale)
                    {
                        _selectedStatus = Statuses2.FirstOrDefault(t => t.ProgramControl.NullSafeTrimToLower() == "sale");
                    }

                    _defaultedSelectedStatus = true;
                }

                
                return _selectedStatus; }
            set
            {
                _selectedStatus = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedStatus"));
            }
        }

        /// <summary>
        /// Task types come from Singleton, sorted by Sequence with a null Sequence treated as 0.
        /// For example, sequences 2, null and 1 sort as null, 1, 2. The &lt;&lt;ALL&gt;&gt; entry,
        /// with its fixed negative Id, is then placed in front of them.
        /// </summary>
        public ObservableCollection<TaskType> TaskTypes
        {
            get
            {
                if (_taskTypes == null)
                {
                    _taskTypes = new ObservableCollection<TaskType>(Singleton.TaskTypes.OrderBy(t => t.Sequence ?? 0));
                    _taskTypes.Insert(0, new TaskType() { Id = -8675309, Description = "<<ALL>>" });
                }
                return _taskTypes;
            }
            set
            {
                _taskTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("TaskTypes"));
            }
        }

        /// <summary>
        /// Built the same way as TaskTypes: sorted by Sequence with null as 0, with the
        /// &lt;&lt;ALL&gt;&gt; entry in front.
        /// </summary>
        public ObservableCollection<NoteType> NoteTypes
        {
            get
            {
                if (_noteTypes == null)
                {
                    _noteTypes = new ObservableCollection<NoteType>(Singleton.NoteTypes.OrderBy(t => t.Sequence ?? 0));
                    _noteTypes.Insert(0, new NoteType() { Id = -8675309, Description = "<<ALL>>" });
                }
                return _noteTypes;
            }
            set
            {
                _noteTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("NoteTypes"));
            }
        }
        
        /// <summary>
        /// Claim statuses keep the order Singleton gives them; only the &lt;&lt;ALL&gt;&gt; entry
        /// is placed in front.
        /// </summary>
        public ObservableCollection<ClaimStatus> ClaimStatuses
        {
            get
            {
                if (_claimStatuses == null)
                {
                    _claimStatuses =
                        new ObservableCollection<ClaimStatus>(Singleton.ClaimStatuses);
                    _claimStatuses.Insert(0, new ClaimStatus() {Id = -8675309, Description = "<<ALL>>"});
                }
                return _claimStatuses;
            }
            set
            {
                _claimStatuses = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ClaimStatuses"));
            }
        }

        /// <summary>
        /// While the field is zero, reading it fetches all statuses and stores the Id of the one
        /// whose ProgramControl is exactly "sale". That fetch is repeated on each read until the
        /// field is non-zero.
        /// </summary>
        public long StatusID
        {
            get {
                if (_statusID == 0)
                {
                    _statusID =
                        ServiceLocator.StatusService.GetAll().Where(
                            t => t.ProgramControl == "sale").
                            FirstOrDefault().Id;
                }
                return _statusID; }
            set
            {
                _statusID = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("StatusID"));
            }
        }


        /// <summary>
        /// If nothing has been chosen and Singleton has task types, the first TaskTypes entry is
        /// taken, and that entry is always &lt;&lt;ALL&gt;&gt;. The default is therefore its
        /// negative Id. With no task types in Singleton, the value stays zero.
        /// </summary>
        public long TaskTypeID
        {
            get
            {
                if (_taskTypeID == 0 && Singleton.TaskTypes.Count > 0)
                {
                    _taskTypeID = TaskTypes.FirstOrDefault().Id;
                }
                return _taskTypeID;
            }
            set
            {
                _taskTypeID = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("TaskTypeID"));
            }
        }

        /// <summary>
        /// Follows the same default rule as TaskTypeID, using the &lt;&lt;ALL&gt;&gt; entry of
        /// NoteTypes.
        /// </summary>
        public long NoteTypeID
        {
            get
            {
                if (_noteTypeID == 0 && Singleton.NoteTypes.Count > 0)
                {
                    _noteTypeID = NoteTypes.FirstOrDefault().Id;
                }
                return _noteTypeID;
            }
            set
            {
                _noteTypeID = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("NoteTypeID"));
            }
        }
        
         /// <summary>
         /// Follows the same default rule as TaskTypeID, using the &lt;&lt;ALL&gt;&gt; entry of
         /// ClaimStatuses.
         /// </summary>
         public long ClaimStatusId
        {
            get
            {
                if (_claimStatusId == 0 && Singleton.ClaimStatuses.Count > 0)
                {
                    _claimStatusId = ClaimStatuses.FirstOrDefault().Id;
                }
                return _claimStatusId;
            }
            set
            {
                _claimStatusId = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ClaimStatusId"));
            }
        }
         
        /// <summary>
        /// Null means no From date. Most searches then send DateTime.MinValue, while "Sale Date
        /// Range" and "Entry Date Range" refuse to run.
        /// </summary>
        public DateTime? StartDate
        {
            get { return _startDate; }
            set { _startDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("StartDate"));}
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value;
            PropertyChanged(this, new PropertyChangedEventArgs("EndDate"));}
        }

        /// <summary>
        /// Bound to the busy indicator. Long operations set it before calling DoEvents so that it
        /// shows before they block the UI thread.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        public ICommand ShowDetailCommand
        {
            get { return new SimpleDelegateCommand(ShowDetail); }
        }

        /// <summary>
        /// Opens case detail for the selected row and passes along every row in the grid's current
        /// view, so the detail screen can step through them. Because the loop reads
        /// SearchResultsCollection, the list and the index follow the grid's view rather than the
        /// raw SearchResults order.
        /// </summary>
        private void ShowDetail()
        {
            if (SelectedSearchResult == null)
            {
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();

                // Navigation is requested before the OpenSearchCases payload is published.
                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);

                List<SearchResult> results= new List<SearchResult>();
                int selectedIndex = -1;
                Boolean foundIndex = false;

                foreach (SearchResult r in SearchResultsCollection)
                {
                    results.Add(r);
                    if (!foundIndex)
                    {
                        // The index counts up until the selected row is met and then stops. For
                        // example, if the selected row is third in the view, the index goes 0, 1,
                        // 2 and stays at 2 while the rest of the rows are still added. If no row
                        // matches, it ends at the last row's index.
                        selectedIndex++;

                        if (r.Equals(SelectedSearchResult))
                        {
                            foundIndex = true;
                        }
                    }
                }

                GetEvent<OpenSearchCases>().Publish(new OpenSearchCasesPayload(results, selectedIndex));
            }
            finally
            {
                // Only IsBusy is reset here. Navigation and the published event are not undone if
                // the publish throws.
                IsBusy = false;
            }
        }

        public ICommand ShowTaskDetailCommand
        {
            get { return new SimpleDelegateCommand(ShowTaskDetail); }
        }

        /// <summary>
        /// Works like ShowDetail, but the list is taken from the tasks of the summary that the
        /// selected task belongs to, reached through its Parent.
        /// </summary>
        private void ShowTaskDetail()
        {
            if (SelectedTaskSearchResult == null)
            {
                return;
            }

            try
            {
                IsBusy = true;
                DoEvents();

                NavigationController.NavigateToWorkspace(Workspace.CaseDetail);

                List<SearchResult> results = new List<SearchResult>();
                int selectedIndex = -1;
                Boolean foundIndex = false;

                foreach (TaskSearchResult r in SelectedTaskSearchResult.Parent.Tasks)
                {
                    // Each task becomes a minimal SearchResult holding only CaseId and CaseNumber,
                    // which is enough for the OpenSearchCasesPayload receiver to open that case.
                    results.Add(new SearchResult() { CaseId = r.CaseId, CaseNumber = r.CaseNumber });
                    if (!foundIndex)
                    {
                        selectedIndex++;

                        if (r.Equals(SelectedTaskSearchResult))
                        {
                            foundIndex = true;
                        }
                    }
                }

                GetEvent<OpenSearchCases>().Publish(new OpenSearchCasesPayload(results, selectedIndex));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns the position of SelectedSearchResult in the raw SearchResults order, or -1 if it
        /// is not there. This order can differ from the sorted or filtered view that ShowDetail
        /// uses.
        /// </summary>
        public int GetSearchResultIndex()
        {
            int i = -1;
            foreach (SearchResult r in SearchResults)
            {
                i++;

                if (r.Equals(SelectedSearchResult))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Each string listed here must match a case label in Search and in
        /// ShowHideSearchTypeOptions exactly. A type added here without those cases sends a default
        /// filter and leaves the input panel as it was. Twenty-one types are built on first read.
        /// </summary>
        public ObservableCollection<string> SearchTypes
        {
            get {
                if (_searchtypes ==null)
                {
                    _searchtypes = new ObservableCollection<string>();

                    

                    _searchtypes.Add("Certificate #");
                    // Only one of "Case #" and "File #" is offered, chosen by the same setting
                    // that PerformCaseNumberSearch reads.
                    if (Singleton.Setting.UseCaseLabel)
                    {
                        _searchtypes.Add("Case #");
                    }
                    else
                    {
                        _searchtypes.Add("File #");
                    }
                    _searchtypes.Add("Parcel Id");
                    _searchtypes.Add("Tax Collector #");
                    _searchtypes.Add("Applicant Name");
                    _searchtypes.Add("Owner Name");
                    _searchtypes.Add("All Parties");
                    _searchtypes.Add("Property Address");
                    _searchtypes.Add("Lands Available");
                    _searchtypes.Add("Status");
                    _searchtypes.Add("Sale Date");
                    _searchtypes.Add("Sale Date Range");
                    _searchtypes.Add("Entry Date Range");
                    _searchtypes.Add("Surplus Funds");
                    _searchtypes.Add("Non-Zero Ledger");
                    _searchtypes.Add("No Auction Date");
                    _searchtypes.Add("Redeemed w/o App Bill");
                    _searchtypes.Add("Task Type");
                    _searchtypes.Add("Note Type");
                    _searchtypes.Add("Claim");
                    _searchtypes.Add("Tasks by Sale Date");
                }
                
                return _searchtypes; }
            set { _searchtypes = value;
            PropertyChanged(this, new PropertyChangedEventArgs("SearchTypes"));}
        }

        /// <summary>
        /// Search maps the three strings listed here onto the completed filter. Renaming "Not
        /// Completed" or "Completed" would make that choice fall through to AllTasks.
        /// </summary>
        public ObservableCollection<string> CompletedTypes
        {
            get
            {
                if (_completedTypes == null)
                {
                    _completedTypes = new ObservableCollection<string>();
                    _completedTypes.Add("Not Completed");
                    _completedTypes.Add("Completed");
                    _completedTypes.Add("ALL");
                }

                return _completedTypes;
            }
            set { _completedTypes = value;
            PropertyChanged(this, new PropertyChangedEventArgs("CompletedTypes"));}
        }

        public string SelectedCompletedType
        {
            get { return _selectedCompletedType; }
            set { _selectedCompletedType = value;
            PropertyChanged(this, new PropertyChangedEventArgs("SelectedCompletedType"));}
        }
        /// <summary>
        /// Each case assigns all ten visibility flags, so nothing left visible by the previous type
        /// carries over. A type with no case leaves every flag as it was.
        /// </summary>
        private void ShowHideSearchTypeOptions()
        {
            switch (SelectedSearchType)
            {
                case "Certificate #":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "File #":
                case "Case #":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Property Address":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Tax Collector #":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Parcel Id":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Applicant Name":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Owner Name":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "All Parties":
                    ShowSearchText = true;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Surplus Funds":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Non-Zero Ledger":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                // This is the only type that shows the Change Sale Date action, which matches the
                // rule in ChangeSaleDate that the cases must have no date yet.
                case "No Auction Date":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = true;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Lands Available":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                    case "Redeemed w/o App Bill":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Status":
                    ShowSearchText = false;
                    ShowStatuses = true;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                // Shows the auction date list, the sheriff list and the blank-first status list,
                // which are the inputs that the "Sale Date" branch of Search reads.
                case "Sale Date":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = true;
                    ShowSheriffs = true;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = true;
                    
                    break;

                case "Sale Date Range":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = true;
                    break;

                case "Entry Date Range":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Task Type":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = true;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                // Shows the same inputs that the task filter reads: the date range, the task types
                // and the blank-first status list.
                case "Tasks by Sale Date":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = true;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = true;
                    break;
                    
                case "Note Type":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = true;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;
                    
                case "Claim":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowChangeSaleDate = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = true;
                    ShowStatusList2 = false;
                    break;


            }
        }

        public bool ShowSaleDates
        {
            get { return _showSaleDates; }
            set { _showSaleDates = value;
            if (PropertyChanged != null) PropertyChanged(this,new PropertyChangedEventArgs("ShowSaleDates"));}
        }

        public bool ShowSheriffs
        {
            get { return _showSheriffs; }
            set { _showSheriffs = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("ShowSheriffs"));}
        }

        public bool ShowStatusList2
        {
            get { return _showStatusList2; }
            set { _showStatusList2 = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("ShowStatusList2"));}
        }

        public bool ShowChangeSaleDate
        {
            get { return _showChangeSaleDate; }
            set { _showChangeSaleDate = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("ShowChangeSaleDate"));}
        }

        private bool _showdates;

        public bool ShowDates
        {
            get { return _showdates; }
            set { _showdates = value;
            if (PropertyChanged != null) PropertyChanged(this,new PropertyChangedEventArgs("ShowDates"));}
        }

        /// <summary>
        /// Starts true because the initial search type, "Certificate #", uses the text box. The
        /// other flags start false, so the initial state matches that type's case without the
        /// setter having run.
        /// </summary>
        private bool _showSearchText = true;

        public bool ShowSearchText
        {
            get { return _showSearchText; }
            set { _showSearchText = value;
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowSearchText"));}
        }

        private bool _showStatuses;

        public bool ShowStatuses
        {
            get { return _showStatuses; }
            set { _showStatuses = value;
            if (PropertyChanged != null) PropertyChanged(this,new PropertyChangedEventArgs("ShowStatuses"));}
        }

        private bool _showTaskTypes;

        public bool ShowTaskTypes
        {
            get { return _showTaskTypes; }
            set { _showTaskTypes = value;
            if (PropertyChanged != null) PropertyChanged(this,new PropertyChangedEventArgs("ShowTaskTypes"));}
        }
        
        private bool _showNoteTypes;

        public bool ShowNoteTypes
        {
            get { return _showNoteTypes; }
            set { _showNoteTypes = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("ShowNoteTypes"));}
        }
         
        private bool _showClaimStatuses;

        public bool ShowClaimStatuses
        {
            get { return _showClaimStatuses; }
            set { _showClaimStatuses = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("ShowClaimStatuses"));}
        }
         
        /// <summary>
        /// The field initializer does not go through the setter, so ShowHideSearchTypeOptions is
        /// not called for this starting value. The Show* field defaults stand in for it.
        /// </summary>
        private string _selectedSearchType = "Certificate #";

        /// <summary>
        /// Raises notifications for the three properties computed from the search type, then
        /// recalculates the input visibility flags. Both the user's combo choice and the
        /// event-driven searches go through here.
        /// </summary>
        public string SelectedSearchType
        {
            get { return _selectedSearchType; }
            set
            {
                _selectedSearchType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchType"));
                PropertyChanged(this, new PropertyChangedEventArgs("ShowTaskGrid"));
                PropertyChanged(this, new PropertyChangedEventArgs("ShowSearchGrid"));
                PropertyChanged(this, new PropertyChangedEventArgs("ShowSurplusFields"));
           
                ShowHideSearchTypeOptions();
            }
        }

        public bool ShowTaskGrid
        {
            get
            {
                // The comparison uses trimmed, lower-cased forms on both sides, so differences in
                // case or surrounding spaces still select the task grid.
                return this.SelectedSearchType.NullSafeTrimToLower() == "Tasks by Sale Date".NullSafeTrimToLower();
            }
        }

        public bool ShowSearchGrid
        {
            get
            {
                // Exactly one of the two grids is shown at a time.
                return !ShowTaskGrid;
            }
        }

        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }
        
        public void ShowMenu()
        {
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        /// <summary>
        /// The busy indicator is shown only when the case has been flagged for reload by Complete,
        /// UnComplete or SetDueDate. It is cleared in every case once navigation returns.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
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
       /// Invoke blocks until the dispatcher has run the empty action at Background priority.
       /// Pending work with higher priority, such as rendering and layout, is processed first, so
       /// changes like IsBusy become visible before a long call on the UI thread.
       /// </summary>
       public static void DoEvents()
       {
           System.Windows.Application.Current.Dispatcher.Invoke(
               DispatcherPriority.Background,
               new Action(() => { }));
        }

        /// <summary>
        /// Converts NavigationController.CurrentCaseLoaded into a WPF Visibility. The CaseOpened
        /// handler raises the change notification that makes bindings read this again.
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

        /// <summary>
        /// Read live from Singleton.Setting on each access; no change notification is raised for
        /// it.
        /// </summary>
        public string CaseNumberLabel
        {
            get { return Singleton.Setting.CaseNumberLabel; }
        }
    }
}
