/*
 * A dialog view model for choosing an auction date; the result is written into a shared
 * SelectAuctionDateParams object. Auction dates are loaded from the service on first read, with
 * the latest sale date first. Assigning Parms preselects a date, either by AuctionInId when it is
 * positive or by asking the management service for the case's current date. Three commands close
 * the window with different outcomes, recorded in DateSet, Date and ClearDate.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectionAuctionDateViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private ObservableCollection<AuctionDate> _auctionDates;
        private AuctionDate _selectedDate;
        private SelectAuctionDateParams _parms;
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ObservableCollection<AuctionDate> AuctionDates
        {
            get
            {
                if (_auctionDates == null)
                {
                    // Missing sale dates are treated as DateTime.MinValue and so sort last. For
                    // example, a later date, an earlier date and one with no date come out in that
                    // order.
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

        public SelectAuctionDateParams Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                // Reading AuctionDates here triggers the lazy load, so setting Parms can call the
                // auction date service. If the id is not in the list, SelectedDate keeps its
                // previous value.
                if (_parms.AuctionInId > 0)
                {
                    var date = AuctionDates.Where(t => t.Id == _parms.AuctionInId).FirstOrDefault();
                    if (date != null)
                    {
                        SelectedDate = date;
                    }
                }
                else
                {
                    // For an id of zero or less, the case's current date is fetched. It is then
                    // swapped for the item in AuctionDates with the same Id, so the selection
                    // refers to an object in the bound list. If no item matches, SelectedDate
                    // becomes null.
                    var date = ServiceLocator.AuctionDateManagementService.GetAuctionDate(_parms.CaseItem);
                    if (date != null)
                    {
                        date = AuctionDates.Where(t => t.Id == date.Id).FirstOrDefault();
                        SelectedDate = date;
                    }
                }
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
            }
        }

        public ICommand SucceedCommand { get { return new SimpleDelegateCommand(Succeed); } }
        private void Succeed()
        {
            if (SelectedDate == null)
            {
                _messageBoxService.Show("Date Not Selected", "Select Date");
                return;
            }
            Parms.DateSet = true;
            Parms.Date = SelectedDate;
            NavigationController.CloseSelectAuctionDateWindow();
        }

        public ICommand FailCommand { get { return new SimpleDelegateCommand(Fail); } }
        private void Fail()
        {
            // Cancelling leaves Date and ClearDate unchanged; only DateSet reports that no new
            // date was chosen.
            Parms.DateSet = false;
            NavigationController.CloseSelectAuctionDateWindow();
        }


        public ICommand ClearDateCommand { get { return new SimpleDelegateCommand(ClearDate); } }
        private void ClearDate()
        {
            // DateSet false together with ClearDate true tells the caller to clear the date rather
            // than treat this as a cancel. No selection is required for this path.
            Parms.DateSet = false;
            Parms.ClearDate = true;
            NavigationController.CloseSelectAuctionDateWindow();
        }
    }

    /// <summary>
    /// This view model reads AuctionInId and CaseItem when Parms is assigned, and writes DateSet,
    /// ClearDate and Date when the window closes.
    /// </summary>
    public class SelectAuctionDateParams
    {
        public bool DateSet { get; set; }
        public bool ClearDate { get; set; }
        public AuctionDate Date { get; set; }
        public long AuctionInId { get; set; }
        public Case CaseItem { get; set; }
        public bool ClearVisible { get; set; }
        public string Message { get; set; }
        public bool BatchMode { get; set; }
        public bool? AskToAddReAddFees { get; set; }
        public bool? AskToAddReAddDepositFees { get; set; }

        public decimal ReAdvertisingRate { get; set; }
    }
}
