/*
 * Runs a date-range search over check-request history and lets the user pick one result. The
 * constructor defaults the range to the last three months and restores IncludeCaseNumbers from
 * user settings. Search validates the dates and replaces SearchResults with the service's results,
 * and CheckToSearch saves the IncludeCaseNumbers choice and searches again. The outcome travels
 * only through Parms.CheckRequestID: the chosen Id on Success, or 0 on Fail.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SearchCheckRequestViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _includeCaseNumbers;
        ObservableCollection<CheckRequest> _searchResults;
        CheckRequest _selectedSearchResult;

        public event PropertyChangedEventHandler PropertyChanged;

        public SearchCheckRequestViewModel()
        {
            // In design mode the dates stay null and IncludeCaseNumbers stays false.
            if (NavigationController.IsInDesignMode == false)
            {
                EndDate = DateTime.Now;
                // AddMonths keeps the time of day and clamps the day to the target month's length,
                // so an end on day 31 gives a start on day 30 or earlier when that month is
                // shorter.
                StartDate = EndDate.Value.AddMonths(-3);
                IncludeCaseNumbers = Settings.Default.CheckRequestSearchCaseNumbers;
            }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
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
        /// Must be set before Fail or Success runs, since both write to it.
        /// </summary>
        public SearchCheckRequestParms Parms { get; set; }

        public System.Windows.Input.ICommand FailCommand
        {
            get
            {
                return new SimpleDelegateCommand(Fail);
            }
        }

        private void Fail()
        {
            // 0 is the no-selection value, which Success never writes.
            Parms.CheckRequestID = 0;
            NavigationController.CloseSearchCheckRequestWindow();
        }

        public System.Windows.Input.ICommand SuccessCommand
        {
            get
            {
                return new SimpleDelegateCommand(Success);
            }
        }

        private void Success()
        {
            // A row with Id 0 counts as no selection, so a 0 left in Parms means nothing was
            // chosen.
            if (SelectedSearchResult == null || SelectedSearchResult.Id == 0)
            {
                _messageBoxService.Show("Please select a CheckRequest", "Nothing Selected");
                return;
            }

            // IsBusy is not reset here, because the window closes straight after.
            IsBusy = true;
            Parms.CheckRequestID = SelectedSearchResult.Id;
            NavigationController.CloseSearchCheckRequestWindow();
        }

        public System.Windows.Input.ICommand SearchCommand
        {
            get
            {
                return new DelegateCommand(Search);
            }
        }

         private void Search()
        {
            // Only the date parts are compared, so a start and end on the same day pass whatever
            // their times. If either date is null the check is skipped and the null goes to the
            // service.
            if (StartDate.HasValue && EndDate.HasValue )
            {
                if (EndDate.Value.Date < StartDate.Value.Date)
                {
                    _messageBoxService.Show("Start Date must be less than End Date", "End Date Less Than Start Date");
                    return;
                }
            }
            try
            {
                IsBusy = true;
                // The whole collection is replaced, which raises SearchResults; the finally block
                // clears IsBusy even if the service throws.
                SearchResults = new ObservableCollection<CheckRequest>(ServiceAgent.ServiceLocator.CaseManagementService.GetCheckRequestHistory(StartDate, EndDate, IncludeCaseNumbers));
            }
            finally
            {
                IsBusy = false;
            }
        }

        public System.Windows.Input.ICommand CheckToSearchCommand
        {
            get
            {
                return new DelegateCommand(CheckToSearch);
            }
        }

        /// <summary>
        /// Does nothing until a search has returned rows, so toggling IncludeCaseNumbers before
        /// then neither saves the setting nor searches. After that the choice is saved to user
        /// settings, which the constructor reads next time, and the search runs again with it.
        /// </summary>
        private void CheckToSearch()
        {
            if (_searchResults == null || _searchResults.Count == 0)
                return;

            Settings.Default.CheckRequestSearchCaseNumbers = IncludeCaseNumbers;
            Settings.Default.Save();
            Search();
        }

        public System.DateTime? StartDate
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

        public System.DateTime? EndDate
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

        public ObservableCollection<CheckRequest> SearchResults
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

        public CheckRequest SelectedSearchResult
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
            }
        }


        /// <summary>
        /// Comes from the global setting rather than a fixed text.
        /// </summary>
        public string CaseNumberLabel
        {
            get
            {
                return Singleton.Setting.CaseNumberLabel;
            }
        }
    }

    public class SearchCheckRequestParms
    {
        public long CheckRequestID { get; set; }
    }
}
