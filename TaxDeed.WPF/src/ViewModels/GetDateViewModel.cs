/*
 * View model for a date prompt that works on a GetDateParms object shared with the caller. Each
 * command records its outcome on that object and then closes the window: Clear sets ClearDate,
 * Success sets Selected once a non-default date is present, and Fail changes neither flag.
 * DateInputMode switches the picker between date-only and date-and-time according to IncludeTime.
 */
using System.ComponentModel;
using System.Windows.Input;
using TaxDeed.WPF.Utility;
using Telerik.Windows.Controls;
using InputMode = Telerik.Windows.Controls.InputMode;

namespace TaxDeed.WPF.ViewModels
{
    public class GetDateViewModel : ViewModelBase, INotifyPropertyChanged
    {
        public GetDateViewModel()
        {
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("IsBusy")); }
            }
        }

        private GetDateParms _parms;
        public GetDateParms Parms
        {
            get { return _parms; }
            set
            {
                _parms = value;
                // DateInputMode is computed from Parms, so its change is raised along with Parms
                // to refresh the picker mode.
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Parms")); }
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("DateInputMode")); }
            }
        }

        public InputMode DateInputMode
        {
            get { return (_parms!=null && _parms.IncludeTime)? InputMode.DateTimePicker:InputMode.DatePicker; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ICommand FailCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Fail);
            }
        }

        private void Fail()
        {
            NavigationController.CloseGetDateView();
        }

        public ICommand ClearCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Clear);
            }
        }

        private void Clear()
        {
            Parms.ClearDate = true;
            NavigationController.CloseGetDateView();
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
            // An unset DateTime, which is DateTime.MinValue, counts as no selection; the window
            // then stays open after the message.
            if (Parms.Date == default)
            {
                _messageBoxService.Show("Please select a Date", "Date Not Selected");
            }
            else
            {
                Parms.Selected = true;
                IsBusy = true;
                NavigationController.CloseGetDateView();
            }
        }
    }
}
