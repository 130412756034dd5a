/*
 * Backs a dialog that picks the accounting date and, optionally, the cashier to record. The caller
 * fills a SelectGLDateParams with OriginalDate, OriginalCashierID and PickAccountingDateSetting.
 * The view model derives from these which options to show and how big the window is. On confirm it
 * writes DateSet, DateType, Date and CashierID back into the same object and closes the window; on
 * cancel it clears DateSet only. Every derived property reads Parms, so setting Parms raises a
 * change for each of them.
 */
using System;
using System.ComponentModel;
using TaxDeed.ServiceAgent;
using System.Windows.Input;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectGLDateViewModel : ViewModelBase, INotifyPropertyChanged
    {

        private SelectGLDateParams _parms;
        /// <summary>
        /// Starts as the default DateOption value until the view binds a choice.
        /// </summary>
        private DateOption _currentOption ;
        private bool _useOriginalCashier;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectGLDateParams Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                if (_parms != null)
                {
                    // Overwrites any Message the caller set, so this dialog always shows its own
                    // prompt.
                    _parms.Message = "Select Accounting Date";
                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("OriginalChoiceAllowed"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("OriginalLabel"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("OriginalVisible"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ShowCustomDate"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("WinSize"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("FrameSize"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("ShowOriginalCashierOption"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("OriginalCashierLabel"));
                }
            }
        }

        public bool ShowCustomDate
        {
            get
            {
                return this.Parms != null && Parms.ShowCustomDate;
            }
        }

        public DateOption CurrentOption
        {
            get
            {
                return _currentOption;
            }
            set
            {
                _currentOption = value;
                PropertyChanged(this, new PropertyChangedEventArgs("CurrentOption"));
                // CustomDateEnabled is computed from CurrentOption, so it has to be raised here as
                // well.
                PropertyChanged(this, new PropertyChangedEventArgs("CustomDateEnabled"));
            }
        }

        public string OriginalLabel
        {
            get
            {
                if (Parms == null)
                {
                    return "";
                }
                // The format gives month and day without leading zeros and a four-digit year.
                return " Prior Cashier Date: " + this.Parms.OriginalDate.ToString("M/d/yyyy");
            }
        }

        public string TodaysLabel
        {
            get
            {
                return " Today's Date: " + DateTime.Now.ToString("M/d/yyyy");
            }
        }

        public bool OriginalVisible
        {
            get
            {
                return this.Parms != null && Parms.OriginalDateExists;
            }
        }

        /// <summary>
        /// Starts from one of two heights and subtracts 70 when the custom date row is hidden. For
        /// example, with an original date shown and no custom date, 375 becomes 305.
        /// </summary>
        public int WinSize
        {
            get
            {
                int nWinSize = 0;
                if (OriginalVisible)
                {
                    nWinSize = 375;
                }
                else
                {
                    nWinSize = 305;
                }
                if (!ShowCustomDate)
                {
                    nWinSize -= 70;
                }
                return nWinSize;

            }
        }
        /// <summary>
        /// Follows the same rule as WinSize but always comes out 7 smaller. For example, with no
        /// original date and no custom date, 298 becomes 228.
        /// </summary>
        public int FrameSize
        {
            get
            {
                int nSize = 0;
                if (OriginalVisible)
                {
                    nSize = 368;
                }
                else
                {
                    nSize = 298;
                }
                if (!ShowCustomDate)
                {
                    nSize -= 70;
                }
                return nSize;

            }
        }

        public bool UseOriginalCashier
        {
            get
            {
                return _useOriginalCashier;
            }
            set
            {
                _useOriginalCashier = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UseOriginalCashier"));
                }
            }
        }

        public bool ShowOriginalCashierOption
        {
            get
            {
                if (Parms == null)
                {
                    return false;
                }
                // Hidden when there is no prior cashier or when the prior cashier is the logged-in
                // user, because then there is nothing to choose between.
                return Parms.OriginalCashierID != 0 && Parms.OriginalCashierID != ConnectionSingleton.Instance.ActiveConnection.UserID;
            }
        }

        public string OriginalCashierLabel
        {
            get
            {
                if (Parms == null || Parms.OriginalCashierID == 0)
                {
                    return "";
                }

                // Each read of this label queries the user service again. A missing user and a
                // user with Id 0 get the same "not found" text.
                Domain.Entities.User originalUser = ServiceLocator.UserService.ById(Parms.OriginalCashierID);
                if (originalUser == null || originalUser.Id == 0)
                {
                    return "Use Prior Cashier:  Cashier Not Found";
                }

                return "Use Prior Cashier:  " + originalUser.FullName;
            }
        }

        public bool CustomDateEnabled
        {
            get
            {
                return CurrentOption == DateOption.Custom;
            }
        }

        public ICommand SucceedCommand
        {
            get { return new SimpleDelegateCommand(Succeed); }
        }
        private void Succeed()
        {
            // Only the Custom option is checked, because the other options overwrite Date below.
            // Any date before the 1970 limit counts as unset and keeps the dialog open.
            if (CurrentOption == DateOption.Custom &&
                Parms.Date < new DateTime(1970, 1, 1)) 
            {
                _messageBoxService.Show("Invalid Date", "Select Date");
                return;
            }
            Parms.DateSet = true;
            Parms.DateType = CurrentOption;
            // Today and Original replace Date. Custom keeps whatever Parms.Date already holds, for
            // example the current time that CreateNew put there.
            switch (Parms.DateType)
            {
                case DateOption.Today:
                    Parms.Date = DateTime.Now;
                    break;
                case DateOption.Original:
                    Parms.Date = Parms.OriginalDate;
                    break;
            }
            // The cashier is always written, either the prior cashier or the logged-in user, so
            // the caller never has to decide a default itself.
            if (UseOriginalCashier)
            {
                Parms.CashierID = Parms.OriginalCashierID;
            }
            else
            {
                Parms.CashierID = ConnectionSingleton.Instance.ActiveConnection.UserID;
            }

            NavigationController.CloseSelectGLDateWindow();
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }
        private void Fail()
        {
            // Only DateSet is cleared. Date, DateType and CashierID keep the values they had
            // before the dialog opened.
            Parms.DateSet = false;
            NavigationController.CloseSelectGLDateWindow();
        }


    }

    /// <summary>
    /// Passed from the caller to the dialog and back. Its computed flags let the caller judge from
    /// the inputs alone which choices the dialog would offer.
    /// </summary>
    public class SelectGLDateParams
    {
        public bool DateSet { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public DateOption DateType { get; set; }
        public DateTime OriginalDate { get; set; }
        public long OriginalCashierID { get; set; }
        public long CashierID { get; set; }
        public int PickAccountingDateSetting { get; set; }

        /// <summary>
        /// True when there is no usable original date, no custom date and no cashier choice,
        /// meaning the dialog would have nothing to ask.
        /// </summary>
        public bool NoOptions
        {
            get
            {
                return !OriginalDateExists && !ShowCustomDate && !ShowOriginalCashierOption;
            }
        }

        public bool OriginalDateExists
        {
            get
            {
                // DateTime.MinValue stands for no prior date. A prior date that falls on today
                // also counts as absent, since it would match the Today option.
                if (OriginalDate != DateTime.MinValue)
                {
                    return OriginalDate.Date != DateTime.Now.Date;
                }
                return false;
            }
        }
        public bool ShowOriginalCashierOption
        {
            get
            {
                // Uses the same rule as the view model's ShowOriginalCashierOption, so both give
                // the same answer for the same IDs.
                return OriginalCashierID != 0 && OriginalCashierID != ConnectionSingleton.Instance.ActiveConnection.UserID;
            }
        }

        public bool ShowCustomDate
        {
            get
            {
                // Only the values 1 and 2 turn on the custom date row; any other value hides it.
                return PickAccountingDateSetting == 1 || PickAccountingDateSetting == 2;
            }
        }

        public static SelectGLDateParams CreateNew()
        {
            SelectGLDateParams Parms = new SelectGLDateParams();
            // Seeds Date with the current time, so a Custom choice that never changes it still
            // passes the 1970 check in Succeed.
            Parms.Date = DateTime.Now;
            return Parms;
        }


    }
}
