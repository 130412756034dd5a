/*
 * Backs an admin screen for editing users, where one user from a lazily loaded list sorted by
 * UserName is selected and edits are written back through Save. Save runs on the Closing event,
 * before Add and Duplicate, and before each of the four navigation commands, so changes to the
 * current user are stored before the selection or the screen changes. The _deleting flag makes
 * Save a no-op while Delete runs. Security and password dialogs are opened for the selected user,
 * and the security dialog first checks the Admin_Roles permission.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TaxDeed.WPF.ClientServices;
using TaxDeed.ServiceAgent;
using TaxDeed.Domain.Entities;
using System;
using System.Windows.Controls;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.WPF.Events;
using System.Collections.Generic;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using System.Windows;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class UsersViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private User _selectedUser;
        private ObservableCollection<User> _Users;
        /// <summary>
        /// True only inside Delete's try block, so a Save arriving during removal, such as from
        /// Closing, writes nothing.
        /// </summary>
        private bool _deleting;

        public event PropertyChangedEventHandler PropertyChanged;

        public UsersViewModel()
        {
            // Events are subscribed only at runtime, never in the designer.
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
            }
        }
      
        private void SubScribeToEvents()
        {
            this.GetEvent<Closing>().Subscribe(Closing);
        }

        public override void UnSubscribeToEvents()
        {
            // Must pass the same Closing method that the constructor subscribed.
            this.GetEvent<Closing>().Unsubscribe(Closing);
        }

        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // Audits open only for a selected user with an Id above zero; IsBusy is reset in
                // finally either way.
                if (SelectedUser != null && SelectedUser.Id > 0)
                {
                    // Maps the entity name to the selected id, for example { "User": [7] }.
                    var parms = new Dictionary<string, List<long>>
                    {
                        { "User", new List<long> { SelectedUser.Id } }
                    };
                    NavigationController.ShowAuditWindow(parms, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The bool argument is ignored; closing just saves the selected user.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        public ICommand ShowSecurityCommand
        {
            get { return new DelegateCommand(ShowSecurity); }
        }

        private void ShowSecurity()
        {

            // Without the Admin_Roles permission an override window is shown, and the dialog opens
            // only if OverrideSucceeded is true when the call returns.
            if (!TaxDeed.ServiceAgent.ServiceLocator.PermissionService.DoesHavePermission((RightConstants.Admin_Roles)))
            {
                var overrideParams = new OverrideParams();
                overrideParams.Permissions = RightConstants.Admin_Roles.ToString();
                overrideParams.Prompt = "Administration Roles";
                NavigationController.ShowOverrideWindow(overrideParams);

                if (!overrideParams.OverrideSucceeded)
                {
                    return;
                }
            }

            // The view's DataContext is cast to ViewModelSecurityMaintenance and given the
            // parameters before the modal ShowDialog; with no selected user, UserID keeps its
            // default value.
            var view = new SecurityMaintenanceView();
            var parms = new SecurityMaintenanceParmas();
            if (SelectedUser != null)
            {
                parms.UserID = SelectedUser.Id;
            }
            var viewmodel = ((ViewModelSecurityMaintenance)view.DataContext);
            viewmodel.Parms = parms;
            view.ShowDialog();
        }
        public User SelectedUser
        {
            get
            {
                // With nothing selected, the first user of the sorted list becomes the selection,
                // which loads Users on first use; an empty list leaves the result null.
                if (_selectedUser == null)
                {
                    if (Users != null)
                    {
                        if (Users.Count > 0)
                        {
                            _selectedUser = Users[0];
                        }
                    }
                }
                return _selectedUser;
            }
            set
            {
                _selectedUser = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedUser"));

                // Scrolls the grid of the UsersView instance so that a newly added or copied user
                // appears on screen.
                if (value != null)
                {
                    var control = UsersView.GetInstance().UsersGrid as GridViewDataControl;
                    control.ScrollIntoView(value);
                }
            }
        }

        public ObservableCollection<User> Users
        {
            get
            {
                if (_Users == null)
                {
                    // Loaded once on first read and ordered by UserName; users added later are
                    // appended at the end.
                    _Users = new ObservableCollection<User>(ServiceLocator.UserService.GetAllAndUpdateDBCopy().OrderBy(t => t.UserName));
                }
                return _Users;
            }
            set
            {
                _Users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }
        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }
        private void Save()
        {
            // Nothing is saved when no one is logged in, during a delete, or with no selection;
            // otherwise the whole selected user goes to ModifyAndUpdateDBCopy, logged before and
            // after.
            if (!Singleton.LoggedIn)
            {
                return;
            }
            if (_deleting)
            {
                return;
            }

            if (SelectedUser != null)
            {
                TraceLogging.LogInfo("Save User - Start " + SelectedUser);
                ServiceLocator.UserService.ModifyAndUpdateDBCopy(SelectedUser);
                TraceLogging.LogInfo("Save User- End");
            }
        }
        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Saves edits to the original before the selection moves to the copy.
            Save();
            if (SelectedUser != null)
            {
                var newSelectedUser = SelectedUser.CopyWithoutIDs();
                // UserName gets "Copy" appended with no separator, so "jsmith" becomes
                // "jsmithCopy".
                newSelectedUser.UserName += "Copy";
                // The copy is added through the service, then to the local list, then selected.
                ServiceLocator.UserService.Add(newSelectedUser);
                Users.Add(newSelectedUser);
                SelectedUser = newSelectedUser;
            }
        }
        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }
        private void Add()
        {
            Save();
            // The new user is active and not read-only, and a PasswordHash value is set before the
            // service Add; it is then appended to the list and selected.
            var newSelectedUser = User.CreateNew();
            newSelectedUser.Active = true;
            newSelectedUser.ReadOnly = false;
            newSelectedUser.PasswordHash = "z";
            ServiceLocator.UserService.Add(newSelectedUser);
            Users.Add(newSelectedUser);
            SelectedUser = newSelectedUser;
        }
        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }
        private void Delete()
        {
            var messageBoxResult = _messageBoxService.Show("Are you sure you want to delete: " +
                SelectedUser.UserName + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo);

            // Only an explicit No cancels the delete.
            if (messageBoxResult == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            try
            {
                // Cleared in finally, so Save works again even if the service Delete throws; the
                // local list is updated only after the service call succeeds.
                _deleting = true;
                ServiceLocator.UserService.Delete(SelectedUser);
                Users.Remove(SelectedUser);
            }
            finally
            {
                _deleting = false;
            }
        }
        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(ViewAdmin); }
        }

        private void ViewAdmin()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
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
            Save();
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }

        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Collapsed when no case is loaded, so bound controls disappear.
                if (!NavigationController.CurrentCaseLoaded) { return Visibility.Collapsed; }

                return Visibility.Visible;
            }
        }

        public ICommand ChangePasswordCommand
        {
            get { return new DelegateCommand(ChangePassword); }
        }

        private void ChangePassword()
        {
            // AdminMode is set and the selected user's Id is passed; this command does not call
            // Save first.
            var parms = new ChangePasswordParms();
            parms.AdminMode = true;
            parms.UserId = SelectedUser.Id;
            NavigationController.ShowChangePasswordWindow(parms);
        }
    }
}
