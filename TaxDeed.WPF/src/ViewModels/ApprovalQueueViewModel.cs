/*
 * Drives a window for searching check request queue rows and applying batch actions to the rows
 * the user selects. Search turns the filter properties into a CheckRequestQueueSearchFilter and
 * replaces SearchResults. The multi-row selection lives in SelectedSearchResults, and the
 * Show*Button properties derive from it; RaiseVisibilityPropertyChanges refreshes them after the
 * selection or item state changes. Approve, Deny, the bypass-date actions, Void, UnVoid and
 * Combine ask the user to confirm, then change the selected items and save them one at a time
 * through CheckRequestQueueService.ModifyAndUpdateDBCopy. ShowDetail, Success and Fail close the
 * window, and ShowDetail hands the loaded CheckRequest back through Parms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TaxDeed.ServiceAgent;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;
using TaxDeed.WPF.Views;
using System.ComponentModel;

namespace TaxDeed.WPF.ViewModels
{
    /// <summary>
    /// Raises its own PropertyChanged event, declared below, from each notifying setter by a
    /// literal property name. Renaming a property means updating its string here and in
    /// RaiseVisibilityPropertyChanges, or bindings silently stop refreshing.
    /// </summary>
    public class ApprovalQueueViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isBusy = false;
        private bool? _queueMode = true;
        private bool? _customSearch = false;
        private List<string> _approveTypes;
        /// <summary>
        /// Starts as "Pending", the value Clear restores. It must equal one of the ApproveTypes
        /// strings for Search's switch to set an approval status on the filter.
        /// </summary>
        private string _selectedApproveType = "Pending";
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _includeCaseNumbers;
        private ObservableCollection<CheckRequestQueue> _searchResults;
        private ObservableCollection<CheckRequestQueue> _selectedSearchResults;
        private CheckRequestQueue _selectedSearchResult;
        private ObservableCollection<CheckRequestType> _checkRequestTypes;
        private CheckRequestType _selectedCheckRequestType;
        private string _checkName = string.Empty;
        private DateTime? _createDateStart;
        private DateTime? _createDateEnd;
        private DateTime? _postDateStart;
        private DateTime? _postDateEnd;
        private DateTime? _exportDateStart;
        private DateTime? _exportDateEnd;
        private DateTime? _voidDateStart;
        private DateTime? _voidDateEnd;
        private string _checkNumber = string.Empty;
        private string _caseNumber = string.Empty;
        private string _checkRequestNumber = string.Empty;
        /// <summary>
        /// Both amount bounds start at 0 rather than null, and Clear resets them to 0. Search
        /// copies them into the filter as they are, so the 0 defaults reach the service too.
        /// </summary>
        private decimal? _checkAmountFrom = 0m;
        private decimal? _checkAmountTo = 0m;
        private string _address1 = string.Empty;
        private string _address2 = string.Empty;
        private string _city = string.Empty;
        private string _state = string.Empty;
        private string _zip = string.Empty;
        private string _processingMessage;

        public ApprovalQueueViewModel() : base()
        {
            // In the designer no dates are set, which keeps the constructor from doing runtime
            // work while the view is being designed.
            if (NavigationController.IsInDesignMode == false)
            {
                this.EndDate = DateTime.Now;
                // StartDate is derived from EndDate, so EndDate must be set first. AddMonths(-3)
                // clamps the day when the target month is shorter: an end on day 31 whose target
                // month has 30 days gives day 30.
                this.StartDate = EndDate.Value.AddMonths(-3);
            }
            _processingMessage = "Processing...";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        /// <summary>
        /// Shared with whoever opened the window. ShowDetail writes the chosen CheckRequest into it
        /// just before closing, so the opener can read the result from the same object after the
        /// window is gone.
        /// </summary>
        public ApprovalQueueParms Parms { get; set; }

        /// <summary>
        /// Each read of a command property builds a new command object that wraps the private
        /// method. The commands themselves hold no state.
        /// </summary>
        public ICommand ShowDetailCommand
        {
            get
            {
                return new DelegateCommand(this.ShowDetail);
            }
        }

        private void ShowDetail()
        {
            // Looks up the full CheckRequest by the selected row's CheckRequestId; a null id
            // becomes 0 through GetValueOrDefault. The result is stored in Parms before the window
            // closes, because closing is the signal that a result is ready.
            CheckRequest entity = ServiceLocator.CheckRequestService.ById(SelectedSearchResult.CheckRequestId.GetValueOrDefault());
            Parms.CheckRequest = entity;
            NavigationController.CloseApprovalQueueWindow();
        }

        public ICommand FailCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Fail);
            }
        }

        private void Fail()
        {
            // Closes without touching Parms, so Parms.CheckRequest keeps whatever value it had
            // before.
            NavigationController.CloseApprovalQueueWindow();
        }

        public ICommand SuccessCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Success);
            }
        }

        private void Success()
        {
            // A row whose Id is 0 counts as no selection, the same as a null SelectedSearchResult.
            // The user is told and the window stays open.
            if (SelectedSearchResult == null || SelectedSearchResult.Id == 0)
            {
                _messageBoxService.Show(
                    "Please select a CheckRequestQueue"
                    , "Nothing Selected"
                    , MessageboxService.GenericMessageBoxButton.Ok
                    , ApprovalQueueWindow.GetInstance());
                return;
            }

            // IsBusy is set and not reset here; the window closes right after.
            IsBusy = true;

            NavigationController.CloseApprovalQueueWindow();
        }

        public bool? QueueMode
        {
            get
            {
                return _queueMode;
            }
            set
            {
                _queueMode = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("QueueMode"));
                }
            }
        }

        public bool? CustomSearch
        {
            get
            {
                return _customSearch;
            }
            set
            {
                _customSearch = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CustomSearch"));
                }
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(this.Refresh);
            }
        }

        /// <summary>
        /// Because Clear runs first, the reload uses reset criteria: approve type "Pending", empty
        /// text fields, null dates, zero amounts and no check request type, whatever the user had
        /// entered. Approve and Deny call this after a failure as well.
        /// </summary>
        private void Refresh()
        {
            Clear();
            Search();
        }

        public ICommand SearchCommand
        {
            get
            {
                return new DelegateCommand(this.Search);
            }
        }

        private void Search()
        {
            try
            {
                // The try/finally resets IsBusy even when the service call throws. The exception
                // itself still propagates to the caller.
                IsBusy = true;

                // Text criteria are trimmed with NullSafeTrim, and date and amount bounds are
                // copied as they are. With no check request type selected, CheckRequestTypeId
                // becomes 0 through the ?. and ?? pair.
                CheckRequestQueueSearchFilter filter = new CheckRequestQueueSearchFilter
                {
                    CheckName = CheckName.NullSafeTrim()
                    ,
                    CheckNumber = CheckNumber.NullSafeTrim()
                    ,
                    CaseNumber = CaseNumber.NullSafeTrim()
                    ,
                    CreateDateStart = CreateDateStart
                    ,
                    CreateDateEnd = CreateDateEnd
                    ,
                    ExportDateStart = ExportDateStart
                    ,
                    ExportDateEnd = ExportDateEnd
                    ,
                    PostDateStart = PostDateStart
                    ,
                    PostDateEnd = PostDateEnd
                    ,
                    VoidDateStart = VoidDateStart
                    ,
                    VoidDateEnd = VoidDateEnd
                    ,
                    CheckAmountFrom = CheckAmountFrom
                    ,
                    CheckAmountTo = CheckAmountTo
                    ,
                    Address1 = Address1.NullSafeTrim()
                    ,
                    Address2 = Address2.NullSafeTrim()
                    ,
                    City = City.NullSafeTrim()
                    ,
                    State = State.NullSafeTrim()
                    ,
                    Zip = Zip.NullSafeTrim()
                    ,
                    CheckRequestTypeId = SelectedCheckRequestType?.Id ?? 0
                };

                // TryParse leaves 0 on failure, and only a positive result is copied into the
                // filter. For example, "00123" sets 123, while "abc", "-5" or an empty string
                // leave CheckRequestNumber unset on the filter.
                long.TryParse(this.CheckRequestNumber, out long checkRequestNumber);
                if (checkRequestNumber > 0)
                {
                    filter.CheckRequestNumber = checkRequestNumber;
                }

                // Maps the display strings from ApproveTypes onto the enum, with "Voided" mapping
                // to ApproveType.Void. "ALL" matches no case, so the filter keeps its own default
                // ApproveType for that choice.
                switch (this.SelectedApproveType)
                {
                    case "Pending":
                        filter.ApproveType = ApproveType.Pending;
                        break;
                    case "Approved":
                        filter.ApproveType = ApproveType.Approved;
                        break;
                    case "Denied":
                        filter.ApproveType = ApproveType.Denied;
                        break;
                    case "Voided":
                        filter.ApproveType = ApproveType.Void;
                        break;
                }


                // Replaces the whole collection instead of filling the old one. The setter then
                // raises SearchResults so the grid rebinds, and the old selection collection is
                // not cleared here.
                SearchResults = new ObservableCollection<CheckRequestQueue>(ServiceLocator.CaseManagementService.SearchCheckRequestQueues(filter));

                foreach (CheckRequestQueue item in SearchResults)
                {
                    // StatusString is filled on the client from StatusStringWithApprovals after
                    // each load. Combine refreshes it the same way for the items it voids.
                    item.StatusString = item.StatusStringWithApprovals();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public List<string> ApproveTypes
        {
            get
            {
                // Built once on first read. The order here is the order shown to the user, and the
                // strings must stay in step with the cases in Search's switch.
                if (_approveTypes == null)
                {
                    _approveTypes = new List<string>();
                    _approveTypes.Add("ALL");
                    _approveTypes.Add("Pending");
                    _approveTypes.Add("Approved");
                    _approveTypes.Add("Denied");
                    _approveTypes.Add("Voided");
                }
                return _approveTypes;
            }
        }

        public string SelectedApproveType
        {
            get
            {
                return _selectedApproveType;
            }
            set
            {
                _selectedApproveType = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedApproveType"));
                }
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return new DelegateCommand(this.Clear);
            }
        }

        /// <summary>
        /// Resets every search criterion to its initial value and drops the results.
        /// SelectedApproveType goes back to "Pending", matching the field's initial value.
        /// </summary>
        private void Clear()
        {
            SearchResults = null;
            // Setting SelectedSearchResult to null also fires RaiseVisibilityPropertyChanges
            // through its setter, so buttons tied to the single selection collapse.
            SelectedSearchResult = null;
            CheckName = "";
            CheckNumber = "";
            CheckRequestNumber = "";
            CaseNumber = "";
            CreateDateStart = null;
            CreateDateEnd = null;
            ExportDateStart = null;
            ExportDateEnd = null;
            PostDateStart = null;
            PostDateEnd = null;
            VoidDateStart = null;
            VoidDateEnd = null;
            CheckAmountFrom = 0;
            CheckAmountTo = 0;
            Address1 = "";
            Address2 = "";
            City = "";
            State = "";
            Zip = "";
            SelectedCheckRequestType = null;
            SelectedApproveType = "Pending";
        }

        public ICommand CheckToSearchCommand
        {
            get
            {
                return new DelegateCommand(this.CheckToSearch);
            }
        }

        /// <summary>
        /// Re-runs the search only when the last search produced at least one row. With null or
        /// empty results the command does nothing, so it never starts a first search by itself.
        /// </summary>
        private void CheckToSearch()
        {
            if (_searchResults == null || _searchResults.Count == 0)
            {
                return;
            }

            Search();
        }

        public DateTime? StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("StartDate"));
                }
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("EndDate"));
                }
            }
        }

        public bool IncludeCaseNumbers
        {
            get
            {
                return _includeCaseNumbers;
            }
            set
            {
                _includeCaseNumbers = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IncludeCaseNumbers"));
                }
            }
        }

        public ObservableCollection<CheckRequestQueue> SearchResults
        {
            get
            {
                return _searchResults;
            }
            set
            {
                _searchResults = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SearchResults"));
                }
            }
        }

        public ObservableCollection<CheckRequestQueue> SelectedSearchResults
        {
            get
            {
                // Created on first read, so this getter never returns null. The null checks on
                // SelectedSearchResults elsewhere therefore always pass, and emptiness is the test
                // that matters.
                if (_selectedSearchResults == null)
                {
                    _selectedSearchResults = new ObservableCollection<CheckRequestQueue>();
                }
                return _selectedSearchResults;
            }
            set
            {
                _selectedSearchResults = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));
                }
            }
        }

        public CheckRequestQueue SelectedSearchResult
        {
            get
            {
                return _selectedSearchResult;
            }
            set
            {
                _selectedSearchResult = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResult"));
                }

                // Changing the single selected row raises the visibility properties too, so
                // ShowDocumentsButton, which depends on SelectedSearchResult, updates at once.
                RaiseVisibilityPropertyChanges();
            }
        }

        public ObservableCollection<CheckRequestType> CheckRequestTypes
        {
            get
            {
                if (_checkRequestTypes == null)
                {
                    // Loaded from CheckRequestTypeService on first read and sorted by Description.
                    // Later reads return the cached collection, so types added afterwards appear
                    // only when the setter is used.
                    _checkRequestTypes = new ObservableCollection<CheckRequestType>(
                        ServiceLocator.CheckRequestTypeService
                        .GetAll()
                        .OrderBy(t => t.Description));
                }

                return _checkRequestTypes;
            }
            set
            {
                _checkRequestTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypes"));
            }
        }

        public CheckRequestType SelectedCheckRequestType
        {
            get
            {
                return _selectedCheckRequestType;
            }
            set
            {
                _selectedCheckRequestType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedCheckRequestType"));
            }
        }

        public string CheckName
        {
            get
            {
                return _checkName;
            }
            set
            {
                _checkName = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckName"));
            }
        }

        public DateTime? CreateDateStart
        {
            get
            {
                return _createDateStart;
            }
            set
            {
                _createDateStart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CreateDateStart"));
            }
        }

        public DateTime? CreateDateEnd
        {
            get
            {
                return _createDateEnd;
            }
            set
            {
                _createDateEnd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CreateDateEnd"));
            }
        }

        public DateTime? PostDateStart
        {
            get
            {
                return _postDateStart;
            }
            set
            {
                _postDateStart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PostDateStart"));
            }
        }

        public DateTime? PostDateEnd
        {
            get
            {
                return _postDateEnd;
            }
            set
            {
                _postDateEnd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PostDateEnd"));
            }
        }

        public DateTime? ExportDateStart
        {
            get
            {
                return _exportDateStart;
            }
            set
            {
                _exportDateStart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ExportDateStart"));
            }
        }

        public DateTime? ExportDateEnd
        {
            get
            {
                return _exportDateEnd;
            }
            set
            {
                _exportDateEnd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ExportDateEnd"));
            }
        }

        public DateTime? VoidDateStart
        {
            get
            {
                return _voidDateStart;
            }
            set
            {
                _voidDateStart = value;
                PropertyChanged(this, new PropertyChangedEventArgs("VoidDateStart"));
            }
        }

        public DateTime? VoidDateEnd
        {
            get
            {
                return _voidDateEnd;
            }
            set
            {
                _voidDateEnd = value;
                PropertyChanged(this, new PropertyChangedEventArgs("VoidDateEnd"));
            }
        }

        public string CheckNumber
        {
            get
            {
                return _checkNumber;
            }
            set
            {
                _checkNumber = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckNumber"));
            }
        }

        public string CaseNumber
        {
            get
            {
                return _caseNumber;
            }
            set
            {
                _caseNumber = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CaseNumber"));
            }
        }

        public string CheckRequestNumber
        {
            get
            {
                return _checkRequestNumber;
            }
            set
            {
                _checkRequestNumber = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestNumber"));
            }
        }

        public decimal? CheckAmountFrom
        {
            get
            {
                return _checkAmountFrom;
            }
            set
            {
                _checkAmountFrom = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckAmountFrom"));
            }
        }

        public decimal? CheckAmountTo
        {
            get
            {
                return _checkAmountTo;
            }
            set
            {
                _checkAmountTo = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CheckAmountTo"));
            }
        }

        public string Address1
        {
            get
            {
                return _address1;
            }
            set
            {
                _address1 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Address1"));
            }
        }

        public string Address2
        {
            get
            {
                return _address2;
            }
            set
            {
                _address2 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Address2"));
            }
        }

        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
                PropertyChanged(this, new PropertyChangedEventArgs("City"));
            }
        }

        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                PropertyChanged(this, new PropertyChangedEventArgs("State"));
            }
        }

        public string Zip
        {
            get
            {
                return _zip;
            }
            set
            {
                _zip = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Zip"));
            }
        }


        public Visibility ShowSetByPassButton
        {
            get
            {
                // Visible only when at least one row is selected and every selected row has bypass
                // off and at least one approval; a null ByPassValidDate counts as off. For
                // example, with one row at null bypass and one approval plus a second row at
                // bypass true, All fails and the button collapses.
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 0
                    && (SelectedSearchResults.All(x => x.ByPassValidDate.GetValueOrDefault() == false && x.HasAtLeastOneApproval == true) == true)
                    )
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowClearByPassButton
        {
            get
            {
                // This is the mirror of ShowSetByPassButton: every selected row must already have
                // bypass on and at least one approval. In a mixed selection like the one above,
                // both bypass buttons collapse, so a batch is always all-set or all-cleared.
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 0 && (SelectedSearchResults.All(x => x.ByPassValidDate.GetValueOrDefault() == true && x.HasAtLeastOneApproval == true) == true))
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }


        public ICommand SetByPassSelectedRefundsCommand
        {
            get
            {
                return new DelegateCommand(this.SetByPassSelectedRefunds);
            }
        }

        public ICommand ClearByPassSelectedRefundsCommand
        {
            get
            {
                return new DelegateCommand(this.ClearByPassSelectedRefunds);
            }
        }


        /// <summary>
        /// Turns on bypass of the valid date for every selected row. The steps are: confirm with
        /// the user, pass the cutoff-days check (which may require an override), take one comment
        /// for the batch, then change and save each row. The view is refreshed only after the whole
        /// loop.
        /// </summary>
        private void SetByPassSelectedRefunds()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count > 0)
            {
                GenericMessageBoxResult bypassResult = _messageBoxService.Show(
                "Do you want to bypass the valid date for the selected refunds?"
                , "Bypass Valid Date"
                , MessageboxService.GenericMessageBoxButton.YesNo
                , ApprovalQueueWindow.GetInstance());

                if (bypassResult == MessageboxService.GenericMessageBoxResult.Yes)
                {
                    // Check if valid cutoff date is past
                    if (PassesCutoffDaysCheck() == false)
                    {
                        // Declining the override, or failing it, stops before any comment prompt
                        // or save, so no row is changed.
                        return;
                    }

                    string comment = "";

                    comment = Singleton.InputBox("Bypass Valid Date", "Please enter a comment.", "", ApprovalQueueWindow.GetInstance());

                    foreach (CheckRequestQueue item in SelectedSearchResults.ToList())
                    {
                        // Each existing approval's Dirty flag is reset before the row's state
                        // changes and the row is saved. Approve, Deny, Void, UnVoid and the
                        // clear-bypass action do the same reset before their saves.
                        foreach (CheckRequestQueueApproval approval in item.CheckRequestQueueApprovals)
                        {
                            approval.Dirty = false;
                        }

                        // The current user name is appended to the shared comment for each row.
                        // For a comment "ok" and user name X the text becomes "ok (X) ", including
                        // the trailing space.
                        string itemComment = comment + string.Format(" ({0}) ", ConnectionSingleton.Instance.ActiveConnection.UserName);
                        item.SetByPassValidDate(itemComment);
                        long userid = ConnectionSingleton.Instance.ActiveConnection.UserID;

                        try
                        {
                            // During the save, the active connection's UserID is swapped to the
                            // row's ModifyByUserId (0 when null), so the save runs under that id
                            // rather than the signed-in user's.
                            ConnectionSingleton.Instance.ActiveConnection.UserID = item.ModifyByUserId.GetValueOrDefault();

                            ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);
                        }
                        finally
                        {
                            // Restoring in finally puts the signed-in user's id back even when
                            // ModifyAndUpdateDBCopy throws. Without it, later calls would keep
                            // running under the row's modifier id.
                            ConnectionSingleton.Instance.ActiveConnection.UserID = userid;
                        }
                    }


                    // The rows are changed in place, so the collection reference stays the same.
                    // Raising the name and the visibility properties makes bindings re-read the
                    // changed bypass flags and button states.
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                    RaiseVisibilityPropertyChanges();

                }

            }
            else
            {
                new MessageboxService.MessageBoxService().Show(
                "No refunds selected to bypass valid date. Please select at least one refund and try again."
                , "Bypass Valid Date"
                , MessageboxService.GenericMessageBoxButton.Ok
                , ApprovalQueueWindow.GetInstance());
            }
        }

        /// <summary>
        /// Mirrors SetByPassSelectedRefunds step for step: the same confirm prompt, cutoff check,
        /// single comment, Dirty reset, user-name suffix, UserID swap and restore, and refresh. The
        /// only difference is that each row calls ClearByPassValidDate instead.
        /// </summary>
        private void ClearByPassSelectedRefunds()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count > 0)
            {
                GenericMessageBoxResult clearbypassResult = _messageBoxService.Show(
                "Do you want to clear the bypass the valid date for the selected refunds?"
                , "Clear Bypass Valid Date"
                , MessageboxService.GenericMessageBoxButton.YesNo
                , ApprovalQueueWindow.GetInstance());

                if (clearbypassResult == MessageboxService.GenericMessageBoxResult.Yes)
                {

                    // Check if valid cutoff date is past
                    if (PassesCutoffDaysCheck() == false)
                    {
                        return;
                    }

                    string comment = "";

                    comment = Singleton.InputBox("Clear Bypass Valid Date", "Please enter a comment.", "", ApprovalQueueWindow.GetInstance());

                    foreach (CheckRequestQueue item in SelectedSearchResults.ToList())
                    {
                        foreach (CheckRequestQueueApproval approval in item.CheckRequestQueueApprovals)
                        {
                            approval.Dirty = false;
                        }

                        string itemComment = comment + string.Format(" ({0}) ", ConnectionSingleton.Instance.ActiveConnection.UserName);
                        // The suffixed comment is handed to ClearByPassValidDate with the row. The
                        // UserID swap below applies to the save that follows.
                        item.ClearByPassValidDate(itemComment);

                        long userid = ConnectionSingleton.Instance.ActiveConnection.UserID;

                        try
                        {
                            ConnectionSingleton.Instance.ActiveConnection.UserID = item.ModifyByUserId.GetValueOrDefault();

                            ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);
                        }
                        finally
                        {
                            ConnectionSingleton.Instance.ActiveConnection.UserID = userid;
                        }

                    }

                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                    RaiseVisibilityPropertyChanges();

                }

            }
            else
            {
                new MessageboxService.MessageBoxService().Show(
                "No refunds selected to clear the bypass valid date. Please select at least one refund and try again."
                , "Clear Bypass Valid Date"
                , MessageboxService.GenericMessageBoxButton.Ok
                , ApprovalQueueWindow.GetInstance());
            }
        }

        public Visibility ShowDocumentsButton
        {
            get
            {
                // Depends only on the single SelectedSearchResult, not on the multi-row selection,
                // because ShowDocuments works from that one row.
                if (SelectedSearchResult == null)
                {
                    return System.Windows.Visibility.Collapsed;
                }

                return System.Windows.Visibility.Visible;
            }
        }

        public Visibility ShowApproveButton
        {
            get
            {
                // Every selected row must pass UserCanApproveRefund. One row the user cannot
                // approve, or one void row, hides the button for the whole selection.
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 0 && SelectedSearchResults.All(x => UserCanApproveRefund(x)) == true)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowDenyButton
        {
            get
            {
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 0 && SelectedSearchResults.All(x => UserCanDenyRefund(x)) == true)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowCombineButton
        {
            get
            {
                // Needs at least two rows, none of them void, approved or denied. A single row, or
                // any row already past approval, collapses the button.
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 1 && SelectedSearchResults.All(x => x.IsVoid == false && x.IsApproved == false && x.IsDenied == false))
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowUnCombineButton
        {
            get
            {
                // Needs exactly one selected row, and that row must report IsCombined.
                if (SelectedSearchResults != null && SelectedSearchResults.Count == 1 && SelectedSearchResults.All(x => x.IsCombined == true))
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowVoidButton
        {
            get
            {
                // Shown while no selected row is void. A mix of void and non-void rows hides both
                // this button and ShowUnVoidButton.
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 0 && SelectedSearchResults.All(x => x.IsVoid == false) == true)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowUnVoidButton
        {
            get
            {
                // Every selected row must be void with no CombineToId (null or 0 counts as none).
                // Rows voided by Combine get a CombineToId, so they never offer Unvoid here.
                if (SelectedSearchResults != null && SelectedSearchResults.Count > 0 && SelectedSearchResults.All(x => x.IsVoid == true && x.CombineToId.GetValueOrDefault() == 0) == true)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ShowEditDetailsButton
        {
            get
            {
                // Exactly one row, and the user must be able to approve it. Editing is offered
                // under the same rights as approving.
                if (SelectedSearchResults != null && SelectedSearchResults.Count == 1 && SelectedSearchResults.All(x => UserCanApproveRefund(x)) == true)
                {
                    return System.Windows.Visibility.Visible;
                }

                return System.Windows.Visibility.Collapsed;
            }
        }

        public ICommand UpdateSelectionCommand
        {
            get
            {
                return new DelegateCommand(this.UpdateSelection);
            }
        }

        private void UpdateSelection()
        {
            // Adding to or removing from SelectedSearchResults raises nothing from this class.
            // This command is the hook for recomputing the buttons after the multi-row selection
            // changes.
            RaiseVisibilityPropertyChanges();
        }

        private bool HasOutstandingApprovals(CheckRequestQueue r)
        {
            // Treats any non-null NextApprovalLevel as work still outstanding.
            return r.NextApprovalLevel() != null;
        }

        /// <summary>
        /// Picks the level whose right decides approval and checks the current user against it. A
        /// row with no approval levels, or with none outstanding and not denied, yields false.
        /// </summary>
        private bool UserCanApproveRefund(CheckRequestQueue r)
        {
            bool result = false;
            if (r.ApprovalLevels != null && r.ApprovalLevels.Count > 0)
            {
                ApprovalLevel level = null;
                // A denied row is judged at its current level, the one where it was denied.
                // Otherwise the next outstanding level is used. With neither, level stays null and
                // result stays false.
                if (r.IsDenied == true)
                {
                    level = r.CurrentApprovalLevel();
                }
                else if (HasOutstandingApprovals(r) == true)
                {
                    level = r.NextApprovalLevel();
                }

                if (level != null)
                {
                    // An empty RightName needs no permission, so anyone may act at that level;
                    // otherwise PermissionService decides.
                    if (!string.IsNullOrEmpty(level.RightName))
                    {
                        result = ServiceLocator.PermissionService.DoesHavePermission(level.RightName);
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            // A void row is never approvable, whatever the level check gave. For example, a void
            // row whose next level has an empty RightName still returns false.
            return result && (r.IsVoid == false);
        }

        /// <summary>
        /// Works like UserCanApproveRefund, with two differences. A row with no approval levels
        /// counts as deniable, and a fully approved row is judged at its current level.
        /// </summary>
        private bool UserCanDenyRefund(CheckRequestQueue r)
        {
            bool result = false;
            if (r.ApprovalLevels != null && r.ApprovalLevels.Count > 0)
            {
                ApprovalLevel level = null;
                bool outstanding = HasOutstandingApprovals(r);
                // HasApprovals with nothing outstanding means fully approved, and the current
                // level's right then decides denial. If approvals are still outstanding, the next
                // level's right decides. A row with levels but no approvals and nothing
                // outstanding gets level null and returns false.
                if (r.HasApprovals == true && outstanding == false)
                {
                    level = r.CurrentApprovalLevel();
                }
                else if (outstanding == true)
                {
                    level = r.NextApprovalLevel();
                }

                if (level != null)
                {
                    if (!string.IsNullOrEmpty(level.RightName))
                    {
                        result = ServiceLocator.PermissionService.DoesHavePermission(level.RightName);
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            else
            {
                // Without approval levels, denying needs no right at all. Only the void check
                // below can still block it.
                result = true;
            }

            return result && (r.IsVoid == false);
        }

        private void RaiseVisibilityPropertyChanges()
        {
            // With no subscriber nothing needs updating, and returning early avoids invoking a
            // null event.
            if (PropertyChanged == null) return;

            PropertyChanged(this, new PropertyChangedEventArgs("ShowVoidButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowUnVoidButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowApproveButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowDenyButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowCombineButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowUnCombineButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowEditDetailsButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowDocumentsButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowSetByPassButton"));
            PropertyChanged(this, new PropertyChangedEventArgs("ShowClearByPassButton"));
        }

        /// <summary>
        /// Returns true without a prompt when nothing is selected or every selected row
        /// PassesApprovalDays. If even one row fails, for example one of three, a single override
        /// prompt covers the whole batch.
        /// </summary>
        private bool PassesCutoffDaysCheck()
        {
            // Check if valid cutoff date is past
            if (SelectedSearchResults == null || SelectedSearchResults.Count == 0 || SelectedSearchResults.All(t => t.PassesApprovalDays) == true)
            {
                return true;
            }

            // The override window asks for the ApproveChecksBeforeApprovalDate right. The code
            // reads OverrideSucceeded back from the same params object once ShowOverrideWindow
            // returns.
            OverrideParams overrideParms = new OverrideParams();
            overrideParms.Permissions = RightConstants.ApproveChecksBeforeApprovalDate.ToString();
            overrideParms.Prompt = "Approve/Deny Checks Before Cutoff Days";
            NavigationController.ShowOverrideWindow(overrideParms);
            if (overrideParms.OverrideSucceeded == false)
            {
                return false;
            }

            return true;
        }

        public ICommand ApproveCommand
        {
            get
            {
                return new DelegateCommand(this.Approve);
            }
        }

        /// <summary>
        /// Validates field lengths when that setting is on, then confirms, passes the cutoff check
        /// and takes one comment. It then runs ProcessApprove and saves each selected row in order.
        /// Rows saved before a failure stay saved; the catch then reloads the grid from the server.
        /// </summary>
        private void Approve()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count > 0)
            {
                // This check runs before any prompt, so one row that fails the field-length check
                // blocks the whole batch with no confirmation shown.
                if (EnforcePeopleSoftFieldLengths)
                {
                    if (SelectedSearchResults.Any(t => !t.PassesPeopleSoftFieldLengths))
                    {
                        _messageBoxService.Show(
                            "Cannot Approve - one or more selected checks has invalid name or address field lengths, this must be updated before these checks can be approved."
                            , "Invalid Field Lengths"
                            , MessageboxService.GenericMessageBoxButton.Ok
                            , ApprovalQueueWindow.GetInstance());
                        return;
                    }
                }

                GenericMessageBoxResult approveResult = _messageBoxService.Show(
                "Do you want to approve the selected items?"
                , "Approve Items"
                , MessageboxService.GenericMessageBoxButton.YesNo
                , ApprovalQueueWindow.GetInstance());

                if (approveResult == MessageboxService.GenericMessageBoxResult.Yes)
                {
                    // Check if valid cutoff date is past
                    if (PassesCutoffDaysCheck() == false)
                    {
                        return;
                    }

                    string comment = "";

                    comment = Singleton.InputBox("Approve Items", "Please enter a comment for this approval.", "", ApprovalQueueWindow.GetInstance());
                    CheckRequestPostParms checkRequestPostParms = new CheckRequestPostParms();

                    try
                    {
                        // DoEvents lets the dispatcher render the busy state before the loop
                        // starts, because the loop runs on the UI thread and would otherwise block
                        // the update.
                        IsBusy = true; DoEvents();
                        foreach (CheckRequestQueue item in SelectedSearchResults.ToList())
                        {
                            foreach (CheckRequestQueueApproval approval in item.CheckRequestQueueApprovals)
                            {
                                approval.Dirty = false;
                            }

                            // The same comment goes to every row in the batch, and each row is
                            // saved right after its own state change.
                            item.ProcessApprove(comment);
                            ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);
                        }

                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                        RaiseVisibilityPropertyChanges();
                    }
                    catch (Exception)
                    {
                        // After a failure, the in-memory rows may no longer match what was saved.
                        // Refresh reloads them, though it also resets the search criteria, and the
                        // exception is rethrown to the caller.
                        _messageBoxService.Show(
                            "An error has occurred and the items in this grid must be re-loaded to protect data integrity"
                            , "Need to Re-load Grid"
                            , MessageboxService.GenericMessageBoxButton.Ok
                            , ApprovalQueueWindow.GetInstance());
                        Refresh();
                        throw;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
            else
            {
                _messageBoxService.Show(
                    "No items selected to approve. Please select at least one item and try again.",
                    "Approve Items");
            }
        }

        private void CheckToReloadCase(CheckRequestPostParms entity)
        {
            foreach (TaxDeed.Domain.Entities.Case @case in entity.Cases)
            {
                if (@case.Id == Singleton.ActiveCaseId)
                {
                    Singleton.NeedToReloadCase = true;
                }
            }
        }

        public ICommand DenyCommand
        {
            get
            {
                return new DelegateCommand(this.Deny);
            }
        }

        /// <summary>
        /// Works like Approve: confirm, cutoff check, one comment, then ProcessDeny and a save for
        /// each row. A failure shows the reload message, refreshes and rethrows. There is no
        /// field-length check here.
        /// </summary>
        private void Deny()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count > 0)
            {
                // When this setting is on, one row with Approved true blocks the whole batch; a
                // null Approved counts as not approved.
                if (Singleton.Setting.PreventApprovedCheckRequestsFromBeingDeniedVodied)
                {
                    if (SelectedSearchResults.Any(t => t.Approved.GetValueOrDefault()))
                    {
                        _messageBoxService.Show(
                            "Once an item has been fully appoved it cannot be denied."
                            , "Cannot Continue"
                            , MessageboxService.GenericMessageBoxButton.Ok
                            , ApprovalQueueWindow.GetInstance());
                        return;
                    }
                }

                GenericMessageBoxResult denyResult = _messageBoxService.Show(
                "Do you want to deny the selected items?"
                , "Deny Items"
                , MessageboxService.GenericMessageBoxButton.YesNo
                , ApprovalQueueWindow.GetInstance());

                if (denyResult == MessageboxService.GenericMessageBoxResult.Yes)
                {
                    // Check if valid cutoff date is past
                    if (PassesCutoffDaysCheck() == false)
                    {
                        return;
                    }

                    string comment = "";

                    comment = Singleton.InputBox("Deny Items", "Please enter a comment for this denial.", "", ApprovalQueueWindow.GetInstance());

                    try
                    {
                        IsBusy = true; DoEvents();
                        foreach (CheckRequestQueue item in SelectedSearchResults.ToList())
                        {
                            foreach (CheckRequestQueueApproval approval in item.CheckRequestQueueApprovals)
                            {
                                approval.Dirty = false;
                            }

                            item.ProcessDeny(comment);
                            ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);
                        }

                        PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                        RaiseVisibilityPropertyChanges();
                    }
                    catch (Exception)
                    {
                        _messageBoxService.Show(
                            "An error has occurred and the items in this grid must be re-loaded to protect data integrity"
                            , "Need to Re-load Grid"
                            , MessageboxService.GenericMessageBoxButton.Ok
                            , ApprovalQueueWindow.GetInstance());
                        Refresh();
                        throw;
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
            else
            {
                _messageBoxService.Show(
                    "No items selected to deny. Please select at least one item and try again.",
                    "Deny Items", MessageboxService.GenericMessageBoxButton.Ok
                    , ApprovalQueueWindow.GetInstance());
            }
        }

        private void DisplayMessage(string message)
        {
            // Assigning the message and then calling DoEvents lets the new text render before the
            // caller continues.
            ProcessingMessage = message;
            DoEvents();
        }

        public string ProcessingMessage
        {
            get
            {
                // Starts as "Processing..." from the constructor.
                return _processingMessage;
            }
            set
            {
                _processingMessage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ProcessingMessage"));
                }
            }
        }

        /// <summary>
        /// Invoking an empty delegate at Background priority on the dispatcher returns only after
        /// queued work of higher priority, such as render and layout, has run. Bound changes made
        /// just before the call therefore appear during long synchronous work.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                new ThreadStart(delegate { }));
        }

        /// <summary>
        /// Decides the posting date override for a check request post from the PickAccountingDate
        /// setting. It returns false when the user cancels or is refused, and true otherwise,
        /// always leaving PostDateOverride set on true. Setting values 1 and 3 require the right,
        /// allowing an override prompt. Values 2 and 4 offer the picker only to users who already
        /// hold the right. Any other value gets a not-overridden date.
        /// </summary>
        public bool ContinuePost(CheckRequestPostParms entity)
        {
            // Clearing it first lets the final null check catch every path that did not choose a
            // date.
            entity.PostDateOverride = null;

            if (Singleton.Setting.GetPickAccountingDate() == 1 || Singleton.Setting.GetPickAccountingDate() == 3)
            {
                // For settings 1 and 3, a user without PickAccountingDate gets an override prompt
                // through HasPermision. Failing it returns false below, so the post does not
                // continue.
                if (HasPermision(RightConstants.PickAccountingDate, "Pick Accounting Date"))
                {
                    SelectGLDateParams parms = SelectGLDateParams.CreateNew();
                    parms.PickAccountingDateSetting = Singleton.Setting.GetPickAccountingDate();
                    parms.OriginalCashierID = entity.CheckRequest.CashierByUserId.GetValueOrDefault();
                    // Refund suggests the PriorCashierDate, while Approve, Void and Unvoid suggest
                    // the CashierDate. A null date becomes DateTime.MinValue through
                    // GetValueOrDefault, and OriginalDate is then left unset.
                    switch (entity.GLOperation)
                    {
                        case CheckRequestGLOperation.Refund:
                            if (entity.CheckRequest.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.CheckRequest.PriorCashierDate.GetValueOrDefault();
                            }
                            break;
                        case CheckRequestGLOperation.Approve:
                        case CheckRequestGLOperation.Void:
                        case CheckRequestGLOperation.Unvoid:
                            if (entity.CheckRequest.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.CheckRequest.CashierDate.GetValueOrDefault();
                            }
                            break;
                    }
                    parms.Message = "Select Posting Date";
                    // When the parameters leave nothing to choose, no window opens and the post
                    // goes ahead with a not-overridden date.
                    if (parms.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                    }

                    // The window returns the parameters. DateSet false means the user closed it
                    // without picking a date, which stops the post.
                    parms = NavigationController.ShowSelectGLDateWindow(parms);
                    if (parms.DateSet == false)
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

            // For settings 2 and 4 there is no override prompt. A user without the right skips
            // this block and ends with a not-overridden date and true. For example, setting 2
            // without the right returns true.
            if (Singleton.Setting.GetPickAccountingDate() == 2 || Singleton.Setting.GetPickAccountingDate() == 4)
            {
                if (ServiceLocator.PermissionService.DoesHavePermission(RightConstants.PickAccountingDate))
                {
                    SelectGLDateParams parms = SelectGLDateParams.CreateNew();
                    parms.PickAccountingDateSetting = Singleton.Setting.GetPickAccountingDate();
                    parms.OriginalCashierID = entity.CheckRequest.CashierByUserId.GetValueOrDefault();
                    switch (entity.GLOperation)
                    {
                        case CheckRequestGLOperation.Refund:
                            if (entity.CheckRequest.PriorCashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.CheckRequest.PriorCashierDate.GetValueOrDefault();
                            }
                            break;
                        case CheckRequestGLOperation.Approve:
                        case CheckRequestGLOperation.Void:
                        case CheckRequestGLOperation.Unvoid:
                            if (entity.CheckRequest.CashierDate.GetValueOrDefault() != DateTime.MinValue)
                            {
                                parms.OriginalDate = entity.CheckRequest.CashierDate.GetValueOrDefault();
                            }
                            break;
                    }
                    parms.Message = "Select Posting Date";
                    if (parms.NoOptions)
                    {
                        entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        return true;
                    }

                    parms = NavigationController.ShowSelectGLDateWindow(parms);
                    if (parms.DateSet == false)
                    {
                        return false;
                    }
                    entity.PostDateOverride = PostDateOverride.CreateNew(parms.Date, parms.CashierID, parms.DateSet);
                }
            }
            // Reached only when neither block set an override: settings other than 1 through 4, or
            // 2 or 4 without the right.
            if (entity.PostDateOverride == null)
            {
                entity.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
            }

            return true;
        }

        /// <summary>
        /// Returns true right away when the user holds the right and forceOverride is false.
        /// Otherwise it shows the override window for that right and returns whether the override
        /// succeeded.
        /// </summary>
        private bool HasPermision(RightConstants right, string rightDescription, bool forceOverride = false)
        {
            if ((!ServiceLocator.PermissionService.DoesHavePermission(right)) || forceOverride)
            {
                OverrideParams overrideParms = new OverrideParams();
                overrideParms.Permissions = right.ToString();
                overrideParms.Prompt = rightDescription;
                overrideParms.ForceOverride = forceOverride;
                // The override is tied to the single SelectedSearchResult's CheckRequestId, with
                // null becoming 0.
                overrideParms.CheckRequestId = _selectedSearchResult.CheckRequestId.GetValueOrDefault();
                NavigationController.ShowOverrideWindow(overrideParms);
                if (overrideParms.OverrideSucceeded == false)
                {
                    return false;
                }
            }

            return true;
        }

        public ICommand CombineCommand
        {
            get
            {
                return new DelegateCommand(this.Combine);
            }
        }

        /// <summary>
        /// Merges the selection into its first row. The first row receives the summed amount, and
        /// every other row is voided with CombineToId pointing at it and saved. The first row is
        /// saved only after the detail dialog, using whatever queue object the dialog returns.
        /// </summary>
        private void Combine()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count() > 0)
            {
                GenericMessageBoxResult combineResult = _messageBoxService.Show(
                "Do you want to combine the selected items?"
                , "Combine Items"
                , MessageboxService.GenericMessageBoxButton.YesNo
                , ApprovalQueueWindow.GetInstance());

                if (combineResult == MessageboxService.GenericMessageBoxResult.Yes)
                {
                    // The survivor is the first row in selection order, not the lowest Id or the
                    // earliest created.
                    CheckRequestQueue firstItem = SelectedSearchResults.FirstOrDefault();
                    long combineToId = firstItem.Id;
                    // Sum over decimal? skips null amounts. For example, 100, 250 and null give
                    // 350 on the survivor. With a single selected row, the row keeps its own
                    // amount and nothing below is voided.
                    decimal amount = SelectedSearchResults.Sum(x => x.Amount).GetValueOrDefault();
                    firstItem.Amount = amount;

                    // Rows are chosen by Id, so only the survivor's Id stays out of the void list.
                    List<CheckRequestQueue> itemsToVoid = SelectedSearchResults.Where(x => x.Id != combineToId).ToList();
                    // The timestamp and user id are read once, so every row merged in one batch
                    // gets the same VoidDate and VoidByUserId.
                    DateTime now = DateTime.Now;
                    long userId = ConnectionSingleton.Instance.ActiveConnection.UserID;
                    foreach (CheckRequestQueue item in itemsToVoid)
                    {
                        item.VoidDate = now;
                        item.VoidByUserId = userId;
                        item.CombineToId = combineToId;
                        ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);

                        item.StatusString = item.StatusStringWithApprovals();
                    }

                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                    RaiseVisibilityPropertyChanges();

                    // The survivor already holds the new total in memory, so the detail window
                    // opens on the combined amount. Its save happens only after the window
                    // returns.
                    CheckRequestQueueDetailViewModelParams dialogParm = new CheckRequestQueueDetailViewModelParams();
                    dialogParm.CheckRequestQueue = firstItem;
                    dialogParm = NavigationController.ShowCheckRequestQueueDetailWindow(dialogParm);
                    ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(dialogParm.CheckRequestQueue);
                }
            }
            else
            {
                _messageBoxService.Show(
                    "No items selected to combine. Please select at least two items and try again.",
                    "Combine Items"
                    , MessageboxService.GenericMessageBoxButton.Ok
                    , ApprovalQueueWindow.GetInstance());
            }
        }

        public ICommand EditDetailsCommand
        {
            get
            {
                return new DelegateCommand(this.EditDetails);
            }
        }

        /// <summary>
        /// Opens the detail window on the single SelectedSearchResult and saves the queue object
        /// the window returns. The save runs after any way of closing the window.
        /// </summary>
        private void EditDetails()
        {
            CheckRequestQueueDetailViewModelParams dialogParm = new CheckRequestQueueDetailViewModelParams();
            dialogParm.CheckRequestQueue = SelectedSearchResult;
            dialogParm = NavigationController.ShowCheckRequestQueueDetailWindow(dialogParm);
            ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(dialogParm.CheckRequestQueue);
        }

        public ICommand ShowDocumentsCommand
        {
            get
            {
                return new DelegateCommand(this.ShowDocuments);
            }
        }

        /// <summary>
        /// For each case linked to the selected request, it preselects the linked images and opens
        /// a document window on the first document, by Sequence, that has a selected image. The
        /// finally resets IsBusy on every exit, including the early return when the user declines.
        /// </summary>
        private void ShowDocuments()
        {
            try
            {
                IsBusy = true; DoEvents();
                CheckRequest entity = ServiceLocator.CheckRequestService.ById(SelectedSearchResult.CheckRequestId.GetValueOrDefault());

                List<CaseDocLinks> caseDocLinksList = entity.GetCaseDocLinks();

                int i = 0;
                foreach (CaseDocLinks item in caseDocLinksList)
                {
                    // Cases that come back null or with Id 0 are skipped and do not count toward
                    // i, so the "see more" prompt is based on cases actually shown.
                    TaxDeed.Domain.Entities.Case caseItem = ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(item.CaseID);
                    if (caseItem != null && caseItem.Id > 0)
                    {
                        i++;
                        caseItem.SetSelectedImages(item.DocLinks);
                       
                        DocumentParms docParms = new DocumentParms();
                        docParms.ShowSelected = true;
                        docParms.CaseItem = caseItem;
                        
                        // A null Sequence sorts as 0. If no document has a selected image,
                        // SelectedDocument stays unset on the parameters.
                        foreach (Document document in caseItem.Documents.OrderBy(t => t.Sequence.GetValueOrDefault()))
                        {
                            if (document.DocumentImages.Any(t => t.Selected))
                            {
                                docParms.SelectedDocument = document;

                                break;
                            }
                        }
                       
                        // The first shown case opens without asking, and each later one asks
                        // first. For example, with three valid cases the user sees one window,
                        // then a prompt before the second and another before the third. Answering
                        // No stops the rest.
                        if (i > 1)
                        {
                            if (_messageBoxService.Show(
                                "Do you want to see more case Documents?"
                                , "Confirm Viewing Document"
                                , MessageboxService.GenericMessageBoxButton.YesNo
                                , ApprovalQueueWindow.GetInstance()) == MessageboxService.GenericMessageBoxResult.No)
                            {
                                return;
                            }
                        }
                        NavigationController.ShowDocumentWindow(docParms);
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand UnCombineCommand
        {
            get
            {
                return new DelegateCommand(this.UnCombine);
            }
        }

        private void UnCombine()
        {

        }

        public ICommand VoidCommand
        {
            get
            {
                return new DelegateCommand(this.Void);
            }
        }

        /// <summary>
        /// Blocked by the same approved-item setting as Deny. After confirmation, each row is
        /// voided with one shared timestamp and the current user, saved, and then posted as a GL
        /// Void using a not-overridden date and SkipCaseSaves. No comment or cutoff check is
        /// involved.
        /// </summary>
        private void Void()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count() > 0)
            {
                if (Singleton.Setting.PreventApprovedCheckRequestsFromBeingDeniedVodied)
                {
                    if (SelectedSearchResults.Any(t => t.Approved.GetValueOrDefault()))
                    {
                        _messageBoxService.Show(
                            "Once an item has been fully appoved it cannot be voided."
                            , "Cannot Continue"
                            , MessageboxService.GenericMessageBoxButton.Ok
                            , ApprovalQueueWindow.GetInstance());
                        return;
                    }
                }
                GenericMessageBoxResult voidResult = _messageBoxService.Show(
                    "Do you want to void the selected items?"
                    , "Void Items"
                    , MessageboxService.GenericMessageBoxButton.YesNo
                    , ApprovalQueueWindow.GetInstance());

                if (voidResult == MessageboxService.GenericMessageBoxResult.Yes)
                {
                    // One timestamp is read for the whole batch, so all rows voided together share
                    // the same void date.
                    DateTime voidDate = DateTime.Now;
                    foreach (CheckRequestQueue item in SelectedSearchResults.ToList())
                    {
                        foreach (CheckRequestQueueApproval approval in item.CheckRequestQueueApprovals)
                        {
                            approval.Dirty = false;
                        }

                        item.ProcessVoid(voidDate, ConnectionSingleton.Instance.ActiveConnection.UserID);
                        ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);

                        // After the queue row is saved, the full check request is loaded and
                        // posted with GLOperation Void. SkipCaseSaves is set on the post, and the
                        // post date is a fixed not-overridden one rather than a prompt.
                        CheckRequestPostParms cp = ServiceLocator.CaseManagementService.GetFullLoadedCheckRequest(item.CheckRequestId.GetValueOrDefault());
                        cp.GLOperation = CheckRequestGLOperation.Void; 
                        cp.SkipCaseSaves = true;
                        cp.PostDateOverride = null;
                        cp.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        ServiceLocator.CaseManagementService.ProcessCheckRequest(cp);
                    }

                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                    RaiseVisibilityPropertyChanges();
                }
            }
            else
            {
                _messageBoxService.Show(
                    "No items selected to void. Please select at least one item and try again.",
                    "Void Items"
                    , MessageboxService.GenericMessageBoxButton.Ok
                    , ApprovalQueueWindow.GetInstance());
            }
        }

        public ICommand UnVoidCommand
        {
            get
            {
                return new DelegateCommand(this.UnVoid);
            }
        }

        /// <summary>
        /// Has no approved-item guard, cutoff check or comment. Each row runs ProcessUnVoid, is
        /// saved, and then the full check request is posted as a GL Unvoid, mirroring Void.
        /// </summary>
        private void UnVoid()
        {
            if (SelectedSearchResults != null && SelectedSearchResults.Count() > 0)
            {
                GenericMessageBoxResult unVoidResult = _messageBoxService.Show(
                "Do you want to unvoid the selected items?"
                , "Unvoid Items"
                , MessageboxService.GenericMessageBoxButton.YesNo
                , ApprovalQueueWindow.GetInstance());

                if (unVoidResult == MessageboxService.GenericMessageBoxResult.Yes)
                {
                    foreach (CheckRequestQueue item in SelectedSearchResults.ToList())
                    {
                        foreach (CheckRequestQueueApproval approval in item.CheckRequestQueueApprovals)
                        {
                            approval.Dirty = false;
                        }

                        // ProcessUnVoid needs no date or user, unlike ProcessVoid. The GL post
                        // that follows uses the same not-overridden date and SkipCaseSaves pattern
                        // as Void.
                        item.ProcessUnVoid();
                        ServiceLocator.CheckRequestQueueService.ModifyAndUpdateDBCopy(item);

                        CheckRequestPostParms cp = ServiceLocator.CaseManagementService.GetFullLoadedCheckRequest(item.CheckRequestId.GetValueOrDefault());
                        cp.GLOperation = CheckRequestGLOperation.Unvoid;
                        cp.SkipCaseSaves = true;
                        cp.PostDateOverride = null;
                        cp.PostDateOverride = PostDateOverride.CreateNewNotOverriden();
                        ServiceLocator.CaseManagementService.ProcessCheckRequest(cp);
                    }

                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedSearchResults"));

                    RaiseVisibilityPropertyChanges();
                }
            }
            else
            {
                _messageBoxService.Show(
                    "No items selected to unvoid. Please select at least one item and try again.",
                    "Unvoid Items", MessageboxService.GenericMessageBoxButton.Ok
                    , ApprovalQueueWindow.GetInstance());
            }
        }

        public bool EnforcePeopleSoftFieldLengths
        {
            get
            {
                // Read from settings on every get, so a changed setting takes effect on the next
                // Approve without rebuilding the view model.
                return Singleton.Setting.EnforcePeopleSoftFieldLengths;
            }
        }

        public bool DoNotEnforceFieldLengths
        {
            get
            {
                // The inverse of EnforcePeopleSoftFieldLengths, for bindings that need the negated
                // flag.
                return !EnforcePeopleSoftFieldLengths;
            }
        }


        public string CaseNumberLabel
        {
            get
            {
                // Taken from settings on each read, so the label for the case number field can
                // differ between installations.
                return Singleton.Setting.CaseNumberLabel;
            }
        }
    }
}
