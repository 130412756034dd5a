/*
 * Backs a small mail number dialog whose Parms carries a PartyAddress. ShowMailColumns is true
 * only when the global MailExportUNCPath setting is empty, and HideMailColumns is its opposite for
 * bindings that need the inverse. Succeed just closes the window without changing Parms.
 */
using System.ComponentModel;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class MailNumberViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private MailNumberViewModelParams _parms;

        public event PropertyChangedEventHandler PropertyChanged;

        public MailNumberViewModelParams Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                // The change is raised only when a listener is attached.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Parms"));
            }
        }

        public System.Windows.Input.ICommand SucceedCommand
        {
            get
            {
                return new SimpleDelegateCommand(Succeed);
            }
        }

        private void Succeed()
        {
            NavigationController.CloseMailNumberWindow();
        }

        public bool ShowMailColumns
        {
            get {
                return Singleton.Setting.MailExportUNCPath.IsEmpty();
            }
        }

        public bool HideMailColumns
        {
            get
            {
                return !ShowMailColumns;
            }
        }
    }

    public class MailNumberViewModelParams
    {
        public PartyAddress PartyAddress { get; set; }
    }
}
