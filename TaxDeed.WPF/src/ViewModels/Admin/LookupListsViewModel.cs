/*
 * Backs the admin screen for lookup list entries, each identified by a ListName and a ListValue.
 * Entries are loaded from the lookup list service the first time they are read, ordered by name
 * and then value, and the selected entry is what the commands work on. Save writes the selection
 * back through the service. Add, Duplicate, the navigation commands and the Closing event each
 * call Save first. Delete sets a flag that suppresses Save while it runs. OpenCurrentCase can mark
 * the view busy and pump the dispatcher once so that state is drawn before navigation begins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.WPF.Events;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class LookupListsViewModel : TaxDeed.WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        #region Private Fields

        private bool _isBusy;
        private LookupList _selectedLookupList;
        private ObservableCollection<LookupList> _LookupLists;
        private ObservableCollection<User> _users;

        /// <summary>
        /// True only while Delete runs, and Save returns early while it is set.
        /// </summary>
        private bool _deleting;


        /// <summary>
        /// Starting with an empty delegate lets the setters raise the event with no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region Constructor

        public LookupListsViewModel()
        {
            // Design-time instances skip the Closing subscription.
            if (NavigationController.IsInDesignMode)
                return;

            SubScribeToEvents();
        }

        private void SubScribeToEvents()
        {
            this.GetEvent<Closing>().Subscribe(Closing);

        }

        public override void UnSubscribeToEvents()
        {
            // After this runs, closing the window no longer saves.
            this.GetEvent<Closing>().Unsubscribe(Closing);
        }

        #endregion

        #region Public Commands

        public ICommand ShowAuditsCommand
        {
            get
            {
                // A new command is built on every read.
                return new DelegateCommand(ShowAudits);
            }
        }
        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // The audit window opens only for an entry with a positive Id, filtered under the
                // "LookupList" key.
                if (SelectedLookupList != null && SelectedLookupList.Id > 0)
                {
                    //create dictionary of keys value pairs
                    var searchKeyValuePairs = new Dictionary<string, List<long>>
                    {
                {  "LookupList", new List<long> { SelectedLookupList.Id } }
                    };

                    //Navigate to Audit Window
                    TaxDeed.WPF.NavigationController.ShowAuditWindow(searchKeyValuePairs, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }



        /// <summary>
        /// Saves the current selection whatever the bool argument is.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }

        #endregion

        #region Public Properties

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }




        public LookupList SelectedLookupList
        {
            get
            {
                // Reading with nothing selected picks the first entry and loads the list in doing
                // so; it stays null only for an empty list.
                if (_selectedLookupList == null && LookupLists != null && LookupLists.Count > 0)
                    _selectedLookupList = LookupLists[0];
                return _selectedLookupList;
            }
            set
            {
                _selectedLookupList = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedLookupList"));
                // Scrolls the item into view in the single view instance's grid; null skips this.
                if (value != null)
                    TaxDeed.WPF.Views.Admin.LookupListView.GetInstance().LookupListsGrid.ScrollIntoView(value);
            }
        }


        public ObservableCollection<LookupList> LookupLists
        {
            get
            {
                // Loaded once and sorted by ListName, then ListValue. For example, ("B","x"),
                // ("A","z"), ("A","y") come out as A-y, A-z, B-x.
                if (_LookupLists == null)
                    _LookupLists = new System.Collections.ObjectModel.ObservableCollection<LookupList>(ServiceLocator.LookupListService.GetAllAndUpdateDBCopy().OrderBy(t => t.ListName).ThenBy(t => t.ListValue));
                return _LookupLists;
            }
            set
            {
                _LookupLists = value;
                PropertyChanged(this, new PropertyChangedEventArgs("LookupLists"));
            }
        }


        public ObservableCollection<User> Users
        {
            get
            {
                // Loaded once on first read, in service order.
                if (_users == null)
                    _users = new System.Collections.ObjectModel.ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }


        public ICommand SaveCommand
        {
            get
            {
                return new SimpleDelegateCommand(Save);
            }
        }

        private void Save()
        {
            // Skips saving when logged out, mid-delete, or with an empty list.
            if (!Singleton.LoggedIn)
                return;

            if (_deleting)
                return;

            if (SelectedLookupList == null)
                return;

            TraceLogging.LogInfo("Save LookupList - Start " + SelectedLookupList);
            // The entry's ToString output is logged around this call.
            ServiceLocator.LookupListService.ModifyAndUpdateDBCopy(SelectedLookupList);

            TraceLogging.LogInfo("Save LookupList - End");

        }

        public ICommand DuplicateCommand
        {
            get
            {
                return new DelegateCommand(Duplicate);
            }
        }
        private void Duplicate()
        {

            // Persists edits on the original entry before copying it.
            Save();
            if (SelectedLookupList == null)
                return;

            LookupList newLookupList = SelectedLookupList.CopyWithoutIDs();
            // Here the suffix goes on ListValue rather than the name; for example, value "X"
            // becomes "XCopy" under the same ListName.
            newLookupList.ListValue = newLookupList.ListValue + "Copy";
            // If the service add throws, the grid and the selection are left unchanged.
            ServiceLocator.LookupListService.Add(newLookupList);
            LookupLists.Add(newLookupList);
            SelectedLookupList = newLookupList;
        }

        public ICommand AddCommand
        {
            get
            {
                return new SimpleDelegateCommand(Add);
            }
        }
        private void Add()
        {

            // Saves the outgoing selection before the new entry replaces it.
            Save();

            LookupList newEntity = new LookupList();
            newEntity.ListName = "new";
            // New entries start with ListName "new" and Active set to true.
            newEntity.Active = true;
            ServiceLocator.LookupListService.Add(newEntity);
            LookupLists.Add(newEntity);
            SelectedLookupList = newEntity;
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new SimpleDelegateCommand(Delete);
            }
        }
        private void Delete()
        {
            if (SelectedLookupList == null)
                return;

            // The prompt shows the entry as name and value joined by a hyphen. Only a No answer
            // cancels.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedLookupList.ListName + "-" + SelectedLookupList.ListValue + "?", "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No) return;

            try
            {
                _deleting = true;
                // Removed from the store first, then from the bound collection.
                ServiceLocator.LookupListService.Delete(SelectedLookupList);
                LookupLists.Remove(SelectedLookupList);
            }
            finally
            {
                // Cleared in finally, so a failing delete does not leave Save disabled.
                _deleting = false;
            }
        }


        public ICommand ViewAdminCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewAdmin);
            }
        }
        private void ViewAdmin()
        {
            // Each navigation command saves before leaving the screen.
            Save();
            NavigationController.NavigateToWorkspace(TaxDeed.WPF.Views.Workspace.Admin);
        }

        #region Navigation Commands
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(TaxDeed.WPF.Views.Workspace.Home);
        }

        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }

        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        public void OpenCurrentCase()
        {
            try
            {
                Save();
                // When a case reload is pending, IsBusy is raised and the dispatcher is pumped, so
                // the busy state renders before the navigation call runs.
                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    DoEvents();
                }

                NavigationController.NavigateToWorkspace(TaxDeed.WPF.Views.Workspace.CurrentCase);
            }
            finally
            {
                // Clears the busy state whether or not navigation succeeded.
                IsBusy = false;
            }
        }

        public static void DoEvents() //This will allow the UI to update
        {
            // Invoking an empty delegate at Background priority returns only after the dispatcher
            // has processed the pending higher-priority work, such as rendering. This must run on
            // the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                                        new System.Threading.ThreadStart(delegate { }));
        }

        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Computed on each read, with no change notification raised.
                if (!NavigationController.CurrentCaseLoaded) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #endregion

        #endregion
    }
}
