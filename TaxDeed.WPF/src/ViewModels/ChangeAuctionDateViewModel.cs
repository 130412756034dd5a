/*
 * View model for a dialog that edits an auction's sale date and up to four advertising dates.
 * Assigning Parms copies the five dates from its AuctionDate into bindable properties. The
 * commands either validate the dates, save them through the case management service and set
 * ChangeMade on that same Parms object so the caller can read it after the window closes, or
 * simply close. Two auto-set commands derive the advertising dates by counting back from the sale
 * date by a configured number of days.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public class ChangeAuctionDateViewModel : ViewModelBase, INotifyPropertyChanged
    {
        public ChangeAuctionDateViewModel()
        {
        }

        private ChangeAuctionDateViewModelParams _parms;
        public ChangeAuctionDateViewModelParams Parms
        {
            get { return _parms; }
            set
            {
                // A null Parms leaves the earlier date values in place; only the Parms
                // notification is raised.
                _parms = value;
                if (_parms != null)
                {
                    AuctionSaleDate = _parms.AuctionDate.AuctionSaleDate;
                    AdvertisingDate1 = _parms.AuctionDate.AdvertisingDate1;
                    AdvertisingDate2 = _parms.AuctionDate.AdvertisingDate2;
                    AdvertisingDate3 = _parms.AuctionDate.AdvertisingDate3;
                    AdvertisingDate4 = _parms.AuctionDate.AdvertisingDate4;
                }
                // PropertyChanged starts with an empty handler, so it can be raised before any
                // listener is attached.
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ICommand SucceedCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Succeed);
            }
        }

        private void Succeed()
        {
            // A null sale date becomes DateTime.MinValue here, so an empty sale date blocks the
            // save; the advertising dates may stay null.
            if (AuctionSaleDate.GetValueOrDefault() == DateTime.MinValue)
            {
                _messageBoxService.Show("Auction Date cannot be blank", "Auction Date Blank", MessageboxService.GenericMessageBoxButton.Ok, ChangeAuctionDateView.GetInstance());
                return;
            }
            // The save runs before ChangeMade is set and the window closes, so if the service call
            // throws, neither of those steps runs.
            ServiceAgent.ServiceLocator.CaseManagementService.UpdateAuctionDate(Parms.AuctionDate,
                                                               AuctionSaleDate.GetValueOrDefault(), AdvertisingDate1,
                                                               AdvertisingDate2, AdvertisingDate3, AdvertisingDate4);
            Parms.ChangeMade = true;
            NavigationController.CloseChangeAuctionDateWindow();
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
            NavigationController.CloseChangeAuctionDateWindow();
        }

        private DateTime? _auctionSaleDate;
        public DateTime? AuctionSaleDate
        {
            get
            {
                return _auctionSaleDate;
            }
            set
            {
                _auctionSaleDate = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AuctionSaleDate"));
            }
        }

        private DateTime? _advertisingDate1;
        public DateTime? AdvertisingDate1
        {
            get
            {
                return _advertisingDate1;
            }
            set
            {
                _advertisingDate1 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AdvertisingDate1"));
            }
        }

        private DateTime? _advertisingDate2;
        public DateTime? AdvertisingDate2
        {
            get
            {
                return _advertisingDate2;
            }
            set
            {
                _advertisingDate2 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AdvertisingDate2"));
            }
        }

        private DateTime? _advertisingDate3;
        public DateTime? AdvertisingDate3
        {
            get
            {
                return _advertisingDate3;
            }
            set
            {
                _advertisingDate3 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AdvertisingDate3"));
            }
        }

        private DateTime? _advertisingDate4;
        public DateTime? AdvertisingDate4
        {
            get
            {
                return _advertisingDate4;
            }
            set
            {
                _advertisingDate4 = value;
                PropertyChanged(this, new PropertyChangedEventArgs("AdvertisingDate4"));
            }
        }

        /// <summary>
        /// Cached day offset; null until Offset is first read.
        /// </summary>
        private int? _offset;
        private int Offset
        {
            get
            {
                if (_offset == null)
                {
                    // The setting is read once per view model and forced to zero or below, so
                    // derived dates never fall after the sale date: a setting of 5 or -5 both give
                    // -5.
                    _offset = Math.Abs(Singleton.Setting.GetAuctionAutoAddDatesOffset()) * -1;
                }
                return _offset.Value;
            }
        }
        public ICommand AutoSetOneDateCommand
        {
            get
            {
                return new DelegateCommand(AutoSetOneDate);
            }
        }

        private void AutoSetOneDate()
        {
            // With no sale date there is nothing to count back from, so nothing is set.
            if (AuctionSaleDate.GetValueOrDefault() == DateTime.MinValue)
                return;
            // With an offset of -5, a sale date D gives one advertising date of D minus 5 days,
            // and the other three are cleared.
            AdvertisingDate1 = AuctionSaleDate.GetValueOrDefault().AddDays(Offset);
            AdvertisingDate2 = null;
            AdvertisingDate3 = null;
            AdvertisingDate4 = null;
        }

        public ICommand AutoSetFourDatesCommand
        {
            get
            {
                return new DelegateCommand(this.AutoSetFourDates);
            }
        }

        private void AutoSetFourDates()
        {
            if (AuctionSaleDate.GetValueOrDefault() == DateTime.MinValue)
                return;
            // The dates are a week apart and end at the offset: with an offset of -5 they fall 26,
            // 19, 12 and 5 days before the sale date, from AdvertisingDate1 to AdvertisingDate4.
            AdvertisingDate1 = AuctionSaleDate.GetValueOrDefault().AddDays(Offset - 21);
            AdvertisingDate2 = AuctionSaleDate.GetValueOrDefault().AddDays(Offset - 14);
            AdvertisingDate3 = AuctionSaleDate.GetValueOrDefault().AddDays(Offset - 7);
            AdvertisingDate4 = AuctionSaleDate.GetValueOrDefault().AddDays(Offset);
        }
    }
}
