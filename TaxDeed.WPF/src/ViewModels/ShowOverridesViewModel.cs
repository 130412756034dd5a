/*
 * Shows override log entries that match a filter, along with the user list. Assigning Filter
 * fetches matching entries from the recent case service straight away and replaces Tables with
 * them; the user list is loaded from the user service on first read and then reused.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    internal class ShowOverridesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private LoginfoFilter _filter;
        public event PropertyChangedEventHandler PropertyChanged;

        public LoginfoFilter Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Filter"));
                // Every assignment queries the service again, even when the filter is the same,
                // and replaces the whole collection instead of updating it in place.
                Tables = new ObservableCollection<LogInfo>(ServiceLocator.RecentCaseService.GetOverrides(_filter));
            }
        }

        private ObservableCollection<LogInfo> _tables;

        public ObservableCollection<LogInfo> Tables
        {
            get { return _tables; }
            set
            {
                _tables = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Tables"));
            }
        }

        private ObservableCollection<User> _users;

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                }
                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
    }
}
