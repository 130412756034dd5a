/*
 * Runs a date-range search over receipt history and lets the user pick one receipt. The
 * constructor sets a three-month range ending now and restores IncludeCaseNumbers from user
 * settings. Search checks the date order and replaces SearchResults with the service's results,
 * and CheckToSearch saves the IncludeCaseNumbers choice and searches again. The result goes back
 * only through Parms.ReceiptID: the selected Id on Success, or 0 on Fail.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SearchReceiptViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private bool _includeCaseNumbers;
        ObservableCollection<Receipt> _searchResults;
        Receipt _selectedSearchResult;

        public event PropertyChangedEventHandler PropertyChanged;

        public SearchReceiptViewModel()
        {
            // In design mode nothing is set, so the dates stay null and IncludeCaseNumbers stays
            // false.
            if (NavigationController.IsInDesignMode == false)
            {
                EndDate = DateTime.Now;
                // AddMonths clamps to the shorter month, so an end on day 31 can give a start on
                // day 30, 29 or 28 at the same time of day.
                StartDate = EndDate.Value.AddMonths(-3);
                IncludeCaseNumbers = Settings.Default.ReceiptSearchCaseNumbers;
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
        /// Has to be assigned before either command runs, since Fail and Success both write
        /// ReceiptID.
        /// </summary>
        public SearchReceiptParms Parms { get; set; }

        public System.Windows.Input.ICommand FailCommand
        {
            get
            {
                return new SimpleDelegateCommand(Fail);
            }
        }

        private void Fail()
        {
            // 0 signals that no receipt was chosen.
            Parms.ReceiptID = 0;
            NavigationController.CloseSearchReceiptWindow();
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
            // Both no row and a row with Id 0 are rejected, so ReceiptID is only ever nonzero when
            // a real receipt was picked.
            if (SelectedSearchResult == null || SelectedSearchResult.Id == 0)
            {
                _messageBoxService.Show("Please select a receipt", "Nothing Selected");
                return;
            }

            // IsBusy stays true here, because the window closes immediately.
            IsBusy = true;
            Parms.ReceiptID = SelectedSearchResult.Id;
            NavigationController.CloseSearchReceiptWindow();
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
            // The comparison uses dates only, so equal days pass regardless of time. A null start
            // or end skips the check and is handed to the service as null.
            if (StartDate.HasValue && EndDate.HasValue)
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
                // Replacing the collection raises SearchResults for the bound grid; the finally
                // block clears IsBusy even when the service call throws.
                SearchResults = new ObservableCollection<Receipt>(ServiceAgent.ServiceLocator.CaseManagementService.GetReceiptHistory(StartDate, EndDate, IncludeCaseNumbers));
            }
            finally
            {
                IsBusy = false;
            }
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

        public System.Windows.Input.ICommand CheckToSearchCommand
        {
            get
            {
                return new DelegateCommand(CheckToSearch);
            }
        }

        /// <summary>
        /// Only acts once a search has returned rows: before that, changing IncludeCaseNumbers
        /// neither persists nor searches. Otherwise the choice is saved to user settings for the
        /// next dialog and the search reruns with it.
        /// </summary>
        private void CheckToSearch()
        {
            if (_searchResults == null || _searchResults.Count == 0)
                return;

            Settings.Default.ReceiptSearchCaseNumbers = IncludeCaseNumbers;
            Settings.Default.Save();
            Search();
        }

        public ObservableCollection<Receipt> SearchResults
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

        public Receipt SelectedSearchResult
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
        /// Read from the global setting, not fixed text.
        /// </summary>
        public string CaseNumberLabel
        {
            get
            {
                return Singleton.Setting.CaseNumberLabel;
            }
        }
    }

    public class SearchReceiptParms
    {
        public long ReceiptID { get; set; }
    }
}
