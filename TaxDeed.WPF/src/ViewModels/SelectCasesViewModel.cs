/*
 * Drives a case-selection window: the user picks a search type, the view shows only the inputs
 * that type needs, and a search command turns those inputs into a SearchFilter for the search
 * service. Results land in SearchResults, whose setter marks each row selected and puts the rows
 * into Parms.Results as a list, the object through which the chosen cases leave the window. Fail,
 * SelectActiveCase and Print close the window through NavigationController; Fail nulls
 * Parms.Results, SelectActiveCase replaces it with one row for the active case, and Print only
 * checks that some row is selected. Lookup lists are loaded on first read and cached in fields.
 * Parms must be assigned before a search runs, because the search path writes to it without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;


namespace TaxDeed.WPF.ViewModels
{
    /// <summary>
    /// View model for the case-selection window. It implements INotifyPropertyChanged itself, so
    /// its setters raise its own PropertyChanged event with the property name as a string literal;
    /// renaming a property means updating that literal too, or bindings stop refreshing.
    /// </summary>
    public class SelectCasesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Private Variables

        /// <summary>
        /// Set around the search service call in Search so the view can show a busy indicator.
        /// </summary>
        private bool _isBusy = false;
        private ObservableCollection<SearchResult> _searchResults;
        private SearchResult _selectedSearchResult;
        private ObservableCollection<Sheriff> _sheriffs;
        private Sheriff _selectedSheriff;
        private ObservableCollection<AuctionDate> _auctionDates;
        private AuctionDate _selectedDate;
        private ObservableCollection<Status> _statuses;
        private ObservableCollection<Status> _statuses2;
        private Status _selectedStatus;
        private ObservableCollection<TaskType> _taskTypes;
        private ObservableCollection<NoteType> _noteTypes;
        private ObservableCollection<ClaimStatus> _claimStatuses;
        /// <summary>
        /// Zero means no value chosen yet; the getters of StatusID, TaskTypeID, NoteTypeID and
        /// ClaimStatusId treat zero as the trigger to fill in a default.
        /// </summary>
        private long _statusID;
        private long _taskTypeID;
        private long _noteTypeID;
        private long _claimStatusId;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private ObservableCollection<string> _searchtypes;
        private ObservableCollection<string> _completedTypes;
        private string _searchText = "";
        private string _searchResultsInfo = "";
        /// <summary>
        /// These defaults match the layout that ShowHideSearchTypeOptions gives "Sale Date", the
        /// starting search type: sheriffs, sale dates and the second status list are shown,
        /// everything else is hidden. The initial search type is stored straight into its field, so
        /// the setter never runs for it and these values stand in for that first call.
        /// </summary>
        private bool _showDates = false;
        private bool _showStatusList2 = true;
        /// <summary>
        /// Guards the one-time default in the SelectedStatus getter; once true, the getter returns
        /// whatever is stored without recomputing it.
        /// </summary>
        private bool _defaultedSelectedStatus = false;
        private bool _showSheriffs = true;
        private bool _showSaleDates = true;
        private bool _showSearchText = false;
        private bool _showStatuses = false;
        private bool _showTaskTypes = false;
        private bool _showNoteTypes = false;
        private bool _showClaimStatuses = false;

        /// <summary>
        /// Raised by the property setters below; the view binds to it to pick up changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Private Variables

        #region Public Properties

        /// <summary>
        /// Raised with a null check, unlike several setters further down.
        /// </summary>
        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsBusy")); } }

        /// <summary>
        /// Each read builds a new SimpleDelegateCommand around the method; the commands hold no
        /// state of their own.
        /// </summary>
        public ICommand FailCommand { get { return new SimpleDelegateCommand(Fail); } }

        /// <summary>
        /// Closes the window without returning any cases: Parms.Results is set to null first, so
        /// whatever a search had placed there is dropped.
        /// </summary>
        private void Fail()
        {
            Parms.Results = null;
            NavigationController.CloseSelectCasesWindow();
        }

        /// <summary>
        /// Collapsed unless NavigationController reports a loaded case, so the "use active case"
        /// control only appears when there is one to use.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (!NavigationController.CurrentCaseLoaded) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public ICommand SelectActiveCaseCommand { get { return new SimpleDelegateCommand(SelectActiveCase); } }

        /// <summary>
        /// Skips searching altogether: returns a single result containing only the active case's
        /// Id, already marked selected, and closes the window. Only CaseId and Selected are set on
        /// that result; other fields keep whatever a new SearchResult starts with.
        /// </summary>
        private void SelectActiveCase()
        {
            List<SearchResult> sr = new List<SearchResult>();
            SearchResult res = new SearchResult();
            res.CaseId = Singleton.ActiveCaseId;
            res.Selected = true;
            sr.Add(res);
            Parms.Results = sr;
            NavigationController.CloseSelectCasesWindow();
        }

        public ICommand PrintCommand { get { return new SimpleDelegateCommand(Print); } }
        public ICommand SelectAllCommand { get { return new SimpleDelegateCommand(SelectAll); } }

        /// <summary>
        /// Toggles every row to the opposite of the first row's state rather than checking each
        /// row. Example: rows selected as true, false, true become all false, because row 0 was
        /// true; rows false, true become all true. An empty or null list is left alone.
        /// </summary>
        private void SelectAll()
        {
            if (SearchResults == null || SearchResults.Count() == 0) return;
            bool s = !SearchResults[0].Selected;
            foreach (var r in SearchResults)
            {
                r.Selected = s;
            }
        }

        /// <summary>
        /// Only validates and closes the window; it does no printing here. The cases go out through
        /// Parms.Results, which the SearchResults setter filled, with each row's Selected flag
        /// showing what the user picked.
        /// </summary>
        private void Print()
        {
            // f becomes true when there is nothing to print: a null or empty result list, or a
            // list where no row is selected.
            bool f = false;
            if (SearchResults == null || SearchResults.Count() == 0) f = true;
            if (!f)
            {
                f = true;
                // Stops at the first selected row; one selected row is enough to proceed.
                foreach (var r in SearchResults)
                {
                    if (r.Selected)
                    {
                        f = false;
                        break;
                    }
                }
            }
            if (f)
            {
                _messageBoxService.Show("Please select some cases", "No Cases Selected");
                return;
            }
            NavigationController.CloseSelectCasesWindow();
        }

        /// <summary>
        /// Shared with whoever opens the window; the window writes Results and AuctionDateId here
        /// for the caller to read after it closes.
        /// </summary>
        public SelectCasesParms Parms { get; set; }

        /// <summary>
        /// Assigning a new list resets the selection: each row is marked selected, then the rows
        /// are placed in Parms.Results. Assigning null clears Parms.Results. Parms must not be null
        /// here.
        /// </summary>
        public ObservableCollection<SearchResult> SearchResults
        {
            get
            {
                return _searchResults;
            }
            set
            {
                _searchResults = value;
                // Raised before the rows are marked selected, so the view is told of the new list
                // first and then sees each row's Selected change.
                PropertyChanged(this, new PropertyChangedEventArgs("SearchResults"));
                if (_searchResults != null)
                {
                    foreach (var r in SearchResults)
                    {
                        r.Selected = true;
                    }
                    Parms.Results = _searchResults.ToList();
                }
                else Parms.Results = null;
            }
        }

        public SearchResult SelectedSearchResult
        {
            get
            {
                return _selectedSearchResult;
            }
            set
            {
                _selectedSearchResult = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResult"));
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new SimpleDelegateCommand(Search);
            }
        }

        public string SearchText { get { return _searchText; } set { _searchText = value; PropertyChanged(this, new PropertyChangedEventArgs("SearchText")); } }
        public string SearchResultsInfo { get { return _searchResultsInfo; } set { _searchResultsInfo = value; PropertyChanged(this, new PropertyChangedEventArgs("SearchResultsInfo")); } }

        /// <summary>
        /// Loaded from the sheriff service on first read. A new, empty Sheriff is inserted at index
        /// 0 so the list starts with a blank entry ahead of the real sheriffs.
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

        /// <summary>
        /// Read only by the "Sale Date" search; null there is sent as sheriff Id 0.
        /// </summary>
        public Sheriff SelectedSheriff { get { return _selectedSheriff; } set { _selectedSheriff = value; PropertyChanged(this, new PropertyChangedEventArgs("SelectedSheriff")); } }

        /// <summary>
        /// Builds a SearchFilter from SelectedSearchType and the inputs that type uses, then runs
        /// the search. Each validation failure shows a message and returns before IsBusy is set,
        /// leaving the previous results untouched. A search type that matches no case still runs
        /// the search with an otherwise empty filter.
        /// </summary>
        private void Search()
        {
            SearchFilter sf = new SearchFilter();
            switch (SelectedSearchType)
            {
                case "Certificate #":
                    // Blank search text is rejected unless the AllowBlankSearchText application
                    // setting is on; the same check repeats in every free-text search type below.
                    if (StringExtensions.IsEmpty(SearchText) && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on", "Missing Search Text");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.Certificate;
                    sf.CertificateNumber = SearchText;
                    break;

                // Both labels map to the same file-number search; SearchTypes offers one of them,
                // depending on the UseCaseLabel setting.
                case "File #":
                case "Case #":
                    if (StringExtensions.IsEmpty(SearchText) && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on", "Missing Search Text");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.FileNumber;
                    sf.CaseNumber = SearchText;
                    break;

                case "Tax Collector #":
                    if (StringExtensions.IsEmpty(SearchText) && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on", "Missing Search Text");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.TaxCollectorNumber;
                    sf.TaxCollectorNumber = SearchText;
                    break;

                case "Parcel Id":
                    if (StringExtensions.IsEmpty(SearchText) && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on", "Missing Search Text");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.Parcel;
                    sf.ParcelID = SearchText;
                    break;

                case "Applicant Name":
                    if (StringExtensions.IsEmpty(SearchText) && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on", "Missing Search Text");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.Applicant;
                    sf.Applicant = SearchText;
                    // Missing dates are sent as DateTime.MinValue rather than left unset; this
                    // pattern repeats in the other date-filtered types below.
                    sf.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Owner Name":
                    if (StringExtensions.IsEmpty(SearchText) && !TaxDeed.WPF.Properties.Settings.Default.AllowBlankSearchText)
                    {
                        _messageBoxService.Show("Please enter something to search on", "Missing Search Text");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.Owner;
                    sf.Owner = SearchText;
                    sf.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Lands Available":
                    sf.SearchType = SearchTypeEnum.LandsAvailable;
                    // Looks up the status whose ProgramControl is exactly "landsavailable" and
                    // sends its Id.
                    sf.StatusID = ServiceLocator.StatusService.GetAll().Where(t => t.ProgramControl == "landsavailable").FirstOrDefault().Id;
                    break;

                case "Redeemed w/o App Bill":
                    sf.SearchType = SearchTypeEnum.RedeemedNoAppBill;
                    break;

                case "Surplus":
                    sf.SearchType = SearchTypeEnum.HasSurplus;
                    break;

                case "Non-Zero Ledger":
                    sf.SearchType = SearchTypeEnum.NonZeroLedger;
                    break;

                case "No Auction Date":
                    sf.SearchType = SearchTypeEnum.NoAuctionDate;
                    break;

                case "Status":
                    sf.SearchType = SearchTypeEnum.Status;
                    sf.StatusID = StatusID;
                    sf.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Task Type":
                    sf.SearchType = SearchTypeEnum.TaskType;
                    sf.TaskTypeID = TaskTypeID;
                    // Maps the completed-type text to the enum; "ALL" and any other text fall to
                    // SearchCompletedType.All.
                    switch (SelectedCompletedType)
                    {
                        case "Not Completed":
                            sf.CompletedType = SearchCompletedType.NotCompleted;
                            break;

                        case "Completed":
                            sf.CompletedType = SearchCompletedType.Completed;
                            break;

                        default:
                            sf.CompletedType = SearchCompletedType.All;
                            break;
                    }
                    sf.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Note Type":
                    sf.SearchType = SearchTypeEnum.NoteType;
                    sf.NoteTypeID = NoteTypeID;
                    sf.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Claim":
                    sf.SearchType = SearchTypeEnum.Claim;
                    sf.ClaimStatusID = ClaimStatusId;
                    sf.StartDate = StartDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = EndDate.GetValueOrDefault(DateTime.MinValue);
                    break;

                case "Sale Date":
                    // A sale date must be picked; sheriff and status are optional and are sent as
                    // 0 when not chosen.
                    if (SelectedDate == null)
                    {
                        _messageBoxService.Show("Please select a Sale Date", "Date Missing");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.DateSelection;
                    sf.AuctionID = SelectedDate.Id;
                    // Start and end are both the auction's sale date, so the search covers that
                    // single day; an auction with no sale date sends DateTime.MinValue for both.
                    sf.StartDate = SelectedDate.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue);
                    sf.EndDate = SelectedDate.AuctionSaleDate.GetValueOrDefault(DateTime.MinValue);
                    if (SelectedSheriff == null) sf.SheriffID = 0;
                    else sf.SheriffID = SelectedSheriff.Id;
                    if (SelectedStatus == null) sf.StatusID = 0;
                    else sf.StatusID = SelectedStatus.Id;
                    break;

                // Uses the same DateSelection search type as "Sale Date" but without an auction Id
                // or sheriff, filtering by the From and To dates instead.
                case "Sale Date Range":

                    // Both dates are required here, unlike the text searches, which send
                    // DateTime.MinValue when a date is empty.
                    if (StartDate == null || EndDate == null)
                    {
                        _messageBoxService.Show("From and To Dates must have values", "Dates Missing");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.DateSelection;
                    sf.StartDate = StartDate.Value;
                    sf.EndDate = EndDate.Value;
                    if (SelectedStatus == null) sf.StatusID = 0;
                    else sf.StatusID = SelectedStatus.Id;
                    break;

                case "Entry Date Range":

                    if (StartDate == null || EndDate == null)
                    {
                        _messageBoxService.Show("From and To Dates must have values", "Dates Missing");
                        return;
                    }
                    sf.SearchType = SearchTypeEnum.EntryDate;
                    sf.StartDate = StartDate.Value;
                    sf.EndDate = EndDate.Value;
                    break;
            }

            IsBusy = true;
            try
            {
                // AuctionDateId is cleared before the call and set only after the service returns,
                // so if the search throws, Parms keeps 0 instead of the auction from an earlier
                // search.
                Parms.AuctionDateId = 0;
                // Going through the SearchResults setter marks all new rows selected and fills
                // Parms.Results.
                SearchResults = new ObservableCollection<SearchResult>(ServiceLocator.SearchService.GetSearchResults(sf));
                Parms.AuctionDateId = sf.AuctionID;
            }
            finally
            {
                IsBusy = false;
                // Runs even when the search failed. Example: 12 rows returned gives "(12
                // records)".
                SearchResultsInfo = "(" + SearchResults.Count + " records)";
            }
        }

        /// <summary>
        /// Loaded once, newest sale date first; auctions with no sale date are sorted as
        /// DateTime.MinValue and so fall to the end.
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

        /// <summary>
        /// Must be non-null for a "Sale Date" search; its Id and sale date feed the filter.
        /// </summary>
        public AuctionDate SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                _selectedDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDate"));
            }
        }

        /// <summary>
        /// Status list with no blank entry, used by the "Status" search type.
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
        /// Same statuses as Statuses but with an empty Status inserted at index 0 as a blank
        /// choice; SelectedStatus picks its default from this list.
        /// </summary>
        public ObservableCollection<Status> Statuses2
        {
            get
            {
                if (_statuses2 == null)
                {
                    _statuses2 = new ObservableCollection<Status>(TaxDeed.ServiceAgent.ServiceLocator.StatusService.GetAll());
                    _statuses2.Insert(0, new Status());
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
        /// On the first read, if the DefaultSearchStatusToSale setting is on, picks the Statuses2
        /// entry whose ProgramControl, passed through NullSafeTrimToLower, equals "sale". The guard
        /// flag is set after that first read whether or not the setting is on, so later reads
        /// return the stored value unchanged. No change notification is raised for the default.
        /// </summary>
        public Status SelectedStatus
        {
            get
            {
                if (!_defaultedSelectedStatus)
                    if (TaxDeed.WPF.Singleton.Setting.DefaultSearchStatusToSale)
                        _selectedStatus = Statuses2.FirstOrDefault(t => StringExtensions.NullSafeTrimToLower(t.ProgramControl) == "sale");
                _defaultedSelectedStatus = true;
                return _selectedStatus;
            }

            set
            {
                _selectedStatus = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedStatus"));
            }
        }

        /// <summary>
        /// Shown for "Sale Date" and "Sale Date Range", the two search types that read
        /// SelectedStatus.
        /// </summary>
        public bool ShowStatusList2 { get { return _showStatusList2; } set { _showStatusList2 = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowStatusList2")); } }

        /// <summary>
        /// Task types ordered by Sequence, with a missing Sequence counted as 0. An
        /// "&lt;&lt;ALL&gt;&gt;" entry with Id -8675309 is inserted at index 0.
        /// </summary>
        public ObservableCollection<TaskType> TaskTypes
        {
            get
            {
                if (_taskTypes == null)
                {
                    _taskTypes = new ObservableCollection<TaskType>(Singleton.TaskTypes.OrderBy(t => t.Sequence.GetValueOrDefault()));
                    _taskTypes.Insert(0, new TaskType { Id = -8675309, Description = "<<ALL>>" });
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
        /// Built the same way as TaskTypes: ordered by Sequence, with an "&lt;&lt;ALL&gt;&gt;"
        /// entry at index 0 carrying Id -8675309.
        /// </summary>
        public ObservableCollection<NoteType> NoteTypes
        {
            get
            {
                if (_noteTypes == null)
                {
                    _noteTypes = new ObservableCollection<NoteType>(Singleton.NoteTypes.OrderBy(t => t.Sequence.GetValueOrDefault()));
                    _noteTypes.Insert(0, new NoteType { Id = -8675309, Description = "<<ALL>>" });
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
        /// Kept in the order Singleton.ClaimStatuses supplies, not sorted, with the same
        /// "&lt;&lt;ALL&gt;&gt;" entry at index 0.
        /// </summary>
        public ObservableCollection<ClaimStatus> ClaimStatuses
        {
            get
            {
                if (_claimStatuses == null)
                {
                    _claimStatuses = new ObservableCollection<ClaimStatus>(Singleton.ClaimStatuses);
                    _claimStatuses.Insert(0, new ClaimStatus { Id = -8675309, Description = "<<ALL>>" });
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
        /// Used by the "Status" search. While unset (0), the getter loads the status whose
        /// ProgramControl is exactly "sale" and caches its Id, so that status is the default until
        /// the user picks another.
        /// </summary>
        public long StatusID
        {
            get
            {
                if (_statusID == 0)
                {
                    _statusID = ServiceLocator.StatusService.GetAll().Where(t => t.ProgramControl == "sale").FirstOrDefault().Id;
                }
                return _statusID;
            }
            set
            {
                _statusID = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("StatusID"));
            }
        }

        /// <summary>
        /// While unset (0), defaults to the first entry of TaskTypes, which is the inserted
        /// "&lt;&lt;ALL&gt;&gt;" row, so a task-type search starts with Id -8675309. If
        /// Singleton.TaskTypes is empty, the value stays 0 and the lookup is tried again on the
        /// next read.
        /// </summary>
        public long TaskTypeID
        {
            get
            {
                if (_taskTypeID == 0)
                {
                    if (Singleton.TaskTypes.Count > 0)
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
        /// Same defaulting as TaskTypeID: with any note types present, an unset value becomes the
        /// "&lt;&lt;ALL&gt;&gt;" row's Id; otherwise it stays 0.
        /// </summary>
        public long NoteTypeID
        {
            get
            {
                if (_noteTypeID == 0)
                {
                    if (Singleton.NoteTypes.Count > 0)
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
        /// Same defaulting as TaskTypeID, based on Singleton.ClaimStatuses, so an unset value
        /// becomes the "&lt;&lt;ALL&gt;&gt;" row's Id.
        /// </summary>
        public long ClaimStatusId
        {
            get { if (_claimStatusId == 0) { if (Singleton.ClaimStatuses.Count > 0) { _claimStatusId = ClaimStatuses.FirstOrDefault().Id; } } return _claimStatusId; }
            set { _claimStatusId = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ClaimStatusId")); } }
        }

        /// <summary>
        /// Shared From and To dates for every date-filtered search type; null means not entered.
        /// </summary>
        public DateTime? StartDate { get { return _startDate; } set { _startDate = value; PropertyChanged(this, new PropertyChangedEventArgs("StartDate")); } }
        public DateTime? EndDate { get { return _endDate; } set { _endDate = value; PropertyChanged(this, new PropertyChangedEventArgs("EndDate")); } }

        /// <summary>
        /// Built once. Each string must exactly match a case label in Search and in
        /// ShowHideSearchTypeOptions, since those switches compare the text itself. The second
        /// entry reads "Case #" or "File #" depending on the UseCaseLabel setting; both lead to the
        /// same search.
        /// </summary>
        public ObservableCollection<string> SearchTypes
        {
            get
            {
                if (_searchtypes == null)
                {
                    _searchtypes = new ObservableCollection<string>();
                    _searchtypes.Add("Certificate #");
                    if (Singleton.Setting.UseCaseLabel)
                        _searchtypes.Add("Case #");
                    else
                        _searchtypes.Add("File #");
                    _searchtypes.Add("Parcel Id");
                    _searchtypes.Add("Tax Collector #");
                    _searchtypes.Add("Applicant Name");
                    _searchtypes.Add("Owner Name");
                    _searchtypes.Add("Status");
                    _searchtypes.Add("Sale Date");
                    _searchtypes.Add("Sale Date Range");
                    _searchtypes.Add("Entry Date Range");
                    _searchtypes.Add("Surplus");
                    _searchtypes.Add("Non-Zero Ledger");
                    _searchtypes.Add("No Auction Date");
                    _searchtypes.Add("Redeemed w/o App Bill");
                    _searchtypes.Add("Task Type");
                    _searchtypes.Add("Note Type");
                    _searchtypes.Add("Claim");
                }
                return _searchtypes;
            }
            set
            {
                _searchtypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SearchTypes"));
            }
        }

        /// <summary>
        /// Choices for the task-type search; Search matches "Not Completed" and "Completed" by
        /// text, and "ALL" falls through to its default branch.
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
            set
            {
                _completedTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CompletedTypes"));
            }
        }

        /// <summary>
        /// Starts as "Not Completed", so a task-type search returns only open tasks unless the user
        /// changes it.
        /// </summary>
        private string _selectedCompletedType = "Not Completed";

        public string SelectedCompletedType { get { return _selectedCompletedType; } set { _selectedCompletedType = value; PropertyChanged(this, new PropertyChangedEventArgs("SelectedCompletedType")); } }

        /// <summary>
        /// Sets all nine visibility flags for the current search type, so no panel stays visible
        /// from the previous type. The view binds to these flags to show only the inputs that
        /// Search reads for that type. A search type that matches no case leaves the flags as they
        /// were.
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
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Surplus":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Non-Zero Ledger":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "No Auction Date":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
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
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Sale Date":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = false;
                    ShowSaleDates = true;
                    ShowSheriffs = true;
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
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    // Seeds both dates with today when neither has a value, so the range starts as
                    // a single day; dates the user already entered are kept.
                    if (StartDate == null && EndDate == null)
                    {
                        StartDate = DateTime.Now.Date;
                        EndDate = StartDate;
                    }
                    break;

                case "Task Type":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
                    ShowTaskTypes = true;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = false;
                    ShowStatusList2 = false;
                    break;

                case "Note Type":
                    ShowSearchText = false;
                    ShowStatuses = false;
                    ShowDates = true;
                    ShowSaleDates = false;
                    ShowSheriffs = false;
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
                    ShowTaskTypes = false;
                    ShowNoteTypes = false;
                    ShowClaimStatuses = true;
                    ShowStatusList2 = false;
                    break;
            }
        }

        public bool ShowSheriffs { get { return _showSheriffs; } set { _showSheriffs = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowSheriffs")); } }

        public bool ShowSaleDates { get { return _showSaleDates; } set { _showSaleDates = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowSaleDates")); } }

        public bool ShowDates { get { return _showDates; } set { _showDates = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowDates")); } }

        public bool ShowSearchText { get { return _showSearchText; } set { _showSearchText = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowSearchText")); } }

        public bool ShowStatuses { get { return _showStatuses; } set { _showStatuses = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowStatuses")); } }

        public bool ShowTaskTypes { get { return _showTaskTypes; } set { _showTaskTypes = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowTaskTypes")); } }

        public bool ShowNoteTypes { get { return _showNoteTypes; } set { _showNoteTypes = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowNoteTypes")); } }

        public bool ShowClaimStatuses { get { return _showClaimStatuses; } set { _showClaimStatuses = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ShowClaimStatuses")); } }

        /// <summary>
        /// The window opens on the "Sale Date" search; the visibility field defaults above match
        /// that type's layout.
        /// </summary>
        private string _selectedSearchType = "Sale Date";

        /// <summary>
        /// Changing the search type immediately reshapes the form: the setter raises its change
        /// notification and then calls ShowHideSearchTypeOptions.
        /// </summary>
        public string SelectedSearchType
        {
            get { return _selectedSearchType; }
            set
            {
                _selectedSearchType = value; PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchType"));
                ShowHideSearchTypeOptions();
            }
        }

        /// <summary>
        /// Read through from the application settings on each access; no change notification is
        /// raised for it.
        /// </summary>
        public string CaseNumberLabel { get { return Singleton.Setting.CaseNumberLabel; } }

        #endregion Public Properties
    }
}
