/*
 * Edits the application's settings records. Settings are loaded lazily from the setting service,
 * sorted by key, and one of them is tracked as the selected setting. Save writes only that
 * selected setting back, then refreshes fee calculation and clears several caches so the rest of
 * the application reads the new values. Add, Duplicate, the navigation commands and the Closing
 * event each call Save first, so edits are persisted before the selection or the workspace
 * changes. The constructor subscribes to Closing, and UnSubscribeToEvents must be called to detach
 * it again.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Data;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.ServiceAgent;
using System.Windows.Controls;
using System.Reflection;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class VariableType
    {
        public int Id { get; set; }
        public string Description { get; set; }

    }

    public class SettingsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Private members
        private bool _isBusy;
        private Setting _selectedSetting;
        private ObservableCollection<Setting> _settings;
        private ObservableCollection<User> _users;
        /// <summary>
        /// True only while Delete runs its service call and collection removal. Any Save reached
        /// during that window returns without writing.
        /// </summary>
        private bool _deleting;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructors
        public SettingsViewModel()
        {
            // In design mode there is no running application, so the event subscription is
            // skipped.
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
            }

        }



        #endregion

        #region Subscribe to Events
        private void SubScribeToEvents()
        {
            this.GetEvent<TaxDeed.WPF.Events.Closing>().Subscribe(this.Closing);
        }

        public override void UnSubscribeToEvents()
        {
            this.GetEvent<TaxDeed.WPF.Events.Closing>().Unsubscribe(this.Closing);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read of this property builds a new command instance; the same holds for every
        /// command property below.
        /// </summary>
        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(this.ShowAudits); }
        }

        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // Only settings that already have a positive id are looked up. The window receives
                // the entity name mapped to a list of ids, for example {"Setting": [42]}.
                if (SelectedSetting != null && SelectedSetting.Id > 0)
                {
                    var keyValues = new Dictionary<string, List<long>>()
                    {
                        {"Setting",new List<long>(){SelectedSetting.Id}}
                    };
                    NavigationController.ShowAuditWindow(keyValues, "Audits");
                }
            }
            finally
            {
                // The finally block clears the busy flag even if opening the audit window throws.
                IsBusy = false;
            }
        }

        private void Closing(bool value)
        {
            Save();
        }




        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            set
            {
                this._isBusy = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }




        /// <summary>
        /// Reading this getter with nothing selected picks the first setting, which can itself
        /// trigger the lazy load of Settings. As a result, Save and Duplicate act on the first
        /// setting when the user has chosen none.
        /// </summary>
        public Setting SelectedSetting
        {
            get
            {
                if (_selectedSetting == null && this.Settings != null && this.Settings.Count > 0)
                {
                    _selectedSetting = this.Settings[0];
                }
                return _selectedSetting;
            }
            set
            {
                _selectedSetting = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedSetting"));

                if (value != null)
                {
                    // Keeps the newly selected setting visible by scrolling the settings grid of
                    // the view instance to it. A null value skips the scroll.
                    SettingsView.GetInstance().SettingsGrid.ScrollIntoView(value);
                }
            }
        }

        /// <summary>
        /// Loaded on first read and ordered by SettingKey, so keys "b", "a" appear as "a", "b".
        /// Assigning null, as Refresh does, raises the change and makes the next read query the
        /// service again.
        /// </summary>
        public ObservableCollection<Setting> Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new ObservableCollection<Setting>(
                    ServiceLocator.SettingService.GetAllAndUpdateDBCopy().OrderBy(t => t.SettingKey));
                }
                return _settings;
            }
            set
            {
                _settings = value;

                this.PropertyChanged(this, new PropertyChangedEventArgs("Settings"));
            }
        }


        /// <summary>
        /// Loaded from the user service on first read and then kept until it is replaced.
        /// </summary>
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

                this.PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(this.Save); }
        }

        /// <summary>
        /// The guards run in order: a user must be logged in, no delete may be in progress, and a
        /// setting must be selected. If any check fails, Save returns without writing or logging.
        /// </summary>
        private void Save()
        {

            if (!Singleton.LoggedIn)
            {
                return;
            }

            if (_deleting)
            {
                return;
            }

            if (SelectedSetting == null)
            {
                return;
            }

            TraceLogging.LogInfo("Save Setting - Start " + SelectedSetting);

            ServiceLocator.SettingService.ModifyAndUpdateDBCopy(SelectedSetting);
            // After the write, the fee calculations are refreshed and the open case is flagged for
            // reload. The settings cache and the image cache are cleared so later reads see the
            // saved values.
            ServiceLocator.FeeCalculationService.Refresh();
            Singleton.NeedToReloadCase = true;
            Singleton.ClearSettings();
            ImageManagementService.ClearCache();
            TraceLogging.LogInfo("Save Setting - End");
        }

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(this.Duplicate); }
        }


        /// <summary>
        /// The current setting is saved before it is copied. The copy is registered with the
        /// service, appended to the list and then selected. The key gets "Copy" appended, so "Rate"
        /// becomes "RateCopy".
        /// </summary>
        private void Duplicate()
        {
            Save();

            if (SelectedSetting == null)
            {
                return;
            }
            var newSetting = this.SelectedSetting.CopyWithoutIDs();
            newSetting.SettingKey += "Copy";
            ServiceLocator.SettingService.Add(newSetting);
            Settings.Add(newSetting);
            this.SelectedSetting = newSetting;
        }


        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(this.Add); }
        }


        /// <summary>
        /// Saves the current setting, then creates an empty setting keyed "new" and makes it the
        /// selection.
        /// </summary>
        private void Add()
        {
            Save();
            var newSetting = new Setting();

            newSetting.SettingKey = "new";
            ServiceLocator.SettingService.Add(newSetting);
            Settings.Add(newSetting);
            this.SelectedSetting = newSetting;
        }

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(this.Delete); }
        }


        private void Delete()
        {
            if (SelectedSetting == null)
            {
                return;
            }

            // Only a No answer cancels the delete; any other result goes ahead with it.
            MessageboxService.GenericMessageBoxResult result =
                _messageBoxService.Show("Are you sure you want to delete: " +
                SelectedSetting.SettingKey + "?", "Confirm Delete", TaxDeed.WPF.ClientServices.MessageboxService.GenericMessageBoxButton.YesNo, null);

            if (result == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // The service delete runs before the removal from the local list. If the service
                // throws, the list keeps the setting and the finally block still clears the flag.
                _deleting = true;
                ServiceLocator.SettingService.Delete(SelectedSetting);
                Settings.Remove(SelectedSetting);
            }
            finally
            {
                _deleting = false;
            }

        }

        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(this.ViewAdmin); }
        }

        private void ViewAdmin()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        public ICommand RefreshCommand
        {
            get { return new SimpleDelegateCommand(this.Refresh); }
        }

        private void Refresh()
        {
            // Dropping the cached collection makes bound views re-read Settings, which reloads it
            // from the service.
            Settings = null;
        }


        public ICommand Test1Command
        {
            get { return new SimpleDelegateCommand(this.Test1); }
        }

        /// <summary>
        /// Calls the test service directly, without saving the current setting first; Test2 does
        /// the same.
        /// </summary>
        private void Test1()
        {

            ServiceLocator.TestService.Test1();

        }

        public ICommand Test2Command
        {
            get { return new SimpleDelegateCommand(this.Test2); }
        }

        private void Test2()
        {
            ServiceLocator.TestService.Test2();

        }


        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(this.ShowHome); }
        }
        /// <summary>
        /// Show the Home view page.
        /// </summary>
        public void ShowHome()
        {
            // Saves before navigating so that edits are not left behind when the view changes.
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }


        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(this.ShowMenu); }
        }
        /// <summary>
        /// Show the navigation menu.
        /// </summary>
        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }


        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(this.OpenCurrentCase); }
        }
        public void OpenCurrentCase()
        {
            try
            {
                // Save sets NeedToReloadCase whenever it actually writes. In that case the busy
                // indicator is raised, and the dispatcher is pumped so the indicator renders
                // before navigation loads the case.
                Save();
                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    DoEvents();
                }
                NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
            }
            finally
            {
                // The busy flag is cleared whether navigation succeeds or throws.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Synchronously runs an empty delegate at Background priority. The call returns only after
        /// the dispatcher has processed the pending higher-priority work, such as layout and
        /// rendering.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.ThreadStart(delegate { }));

        }
        #endregion

        #region Helpers

        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Maps the navigation controller's loaded flag to Visible or Collapsed. This class
                // raises no change notification for it, so the value is re-read only when a
                // binding asks again.
                return NavigationController.CurrentCaseLoaded ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}
