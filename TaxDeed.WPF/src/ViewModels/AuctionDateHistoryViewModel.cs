/*
 * Backs the auction-date history window for one case. Assigning Parms swaps in the case, clears
 * the selection and notifies the bindings, and SelectedDate then defaults lazily to the case's
 * first auction date. Delete runs a chain of guards before removing the entry from the case's
 * CaseAuctionDates collection: nothing selected, a posted entry, or the case's current auction
 * date held by only one entry. It then asks for a Yes/No confirmation. SucceedCommand just closes
 * the window.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    #region ViewModel

    public class AuctionDateHistoryViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private AuctionDateHistoryParams _parms;
        /// <summary>
        /// Null means no explicit choice; the SelectedDate getter replaces it with the first date
        /// whenever the case has any.
        /// </summary>
        private CaseAuctionDate _selectedDate = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public AuctionDateHistoryParams Parms
        {
            get { return _parms; }
            set
            {
                _parms = value;
                // Cleared so the getter derives a default from the new case instead of keeping a
                // date from the previous one; CanEditDate is raised too because it is computed
                // from SelectedDate.
                _selectedDate = null;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Parms"));
                    handler(this, new PropertyChangedEventArgs("SelectedDate"));
                    handler(this, new PropertyChangedEventArgs("CanEditDate"));
                }
            }
        }

        public CaseAuctionDate SelectedDate
        {
            get
            {
                // With three dates and no choice, the first one is returned and stored; with zero
                // dates the result stays null and CanEditDate is false. Setting null from the view
                // makes the next read fall back to the first date again.
                if (_selectedDate == null && Parms != null && Parms.CaseItem != null && Parms.CaseItem.CaseAuctionDates.Count > 0)
                {
                    _selectedDate = Parms.CaseItem.CaseAuctionDates.ElementAt(0);
                }
                return _selectedDate;
            }

            set
            {
                _selectedDate = value;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("SelectedDate"));
                    handler(this, new PropertyChangedEventArgs("CanEditDate"));
                }
            }
        }

        public bool CanEditDate
        {
            get { return (null != SelectedDate); }
        }

        #region Commands
        public ICommand SucceedCommand
        {
            get { return new SimpleDelegateCommand(Succeed); }
        }

        private void Succeed()
        {
            NavigationController.CloseAuctionDateHistoryWindow();
        }

        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(Delete); }
        }

        private void Delete()
        {
            if (SelectedDate == null)
            {
                _messageBoxService.Show("Date Not Selected", "Can not delete");
                return;
            }

            if (SelectedDate.Status.CompareValue() == "posted")
            {
                _messageBoxService.Show("This item has been posted, cannot delete", "Can not delete", MessageboxService.GenericMessageBoxButton.Ok, Views.AuctionDateHistoryView.GetInstance());
                return;
            }

            // Null ids compare as 0 through GetValueOrDefault. Example: the case's AuctionDateId
            // is 7; if only one history entry has id 7 the delete is refused, but if two entries
            // have id 7 either may be deleted because one still remains.
            if (SelectedDate.AuctionDateId.GetValueOrDefault() == Parms.CaseItem.AuctionDateId.GetValueOrDefault()
                && Parms.CaseItem.CaseAuctionDates.Count(t => t.AuctionDateId.GetValueOrDefault() == SelectedDate.AuctionDateId.GetValueOrDefault()) == 1)
            {
                    _messageBoxService.Show("Use the Set Auction Date funtion to delete/change the current Auction Date", "Can not delete", MessageboxService.GenericMessageBoxButton.Ok, Views.AuctionDateHistoryView.GetInstance());
                    return;
            }

            // Only an explicit No cancels; any other result goes on to the removal.
            if (_messageBoxService.Show("Are you sure you want to delete this item?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, Views.AuctionDateHistoryView.GetInstance()) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            Parms.CaseItem.CaseAuctionDates.Remove(SelectedDate);
        }

        #endregion Commands
        #region Constructor
        public AuctionDateHistoryViewModel()
        {
        }
        #endregion Constructor
    }
    /// <summary>
    /// Carries the case whose CaseAuctionDates the view model lists and edits.
    /// </summary>
    public class AuctionDateHistoryParams
    {
        public Case CaseItem { get; set; }
    }

    #endregion ViewModel
}
