/*
 * Backs a check-request detail window: it keeps the Parms object it is given, closes the window
 * through NavigationController on Succeed, and exposes the shared field-length setting and its
 * inverse for binding.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

namespace TaxDeed.WPF.ViewModels
{
    public class CheckRequestQueueDetailViewModel : ViewModelBase, INotifyPropertyChanged
    {
        public CheckRequestQueueDetailViewModel()
        {
        }

        private CheckRequestQueueDetailViewModelParams _parms;
        public CheckRequestQueueDetailViewModelParams Parms
        {
            get { return _parms; }
            set
            {
                _parms = value;
                // PropertyChanged starts with no handler here, so the null-conditional call raises
                // nothing until a listener attaches.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Parms"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SucceedCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Succeed);
            }
        }

        private void Succeed()
        {
            // Only closes the window; nothing is written to Parms.
            NavigationController.CloseCheckRequestQueueDetailWindow();
        }

        public bool EnforcePeopleSoftFieldLengths
        {
            // Read from the shared setting on each get, with no change notification raised.
            get { return Singleton.Setting.EnforcePeopleSoftFieldLengths; }
        }

        /// <summary>
        /// Inverse flag so XAML can bind the opposite state without a converter.
        /// </summary>
        public bool DoNotEnforceFieldLengths
        {
            get { return !this.EnforcePeopleSoftFieldLengths; }
        }
    }
}
