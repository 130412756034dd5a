/*
 * Lets an administrator maintain security roles, the rights attached to each role and the users
 * assigned to it. Roles, users and rights are loaded lazily from ServiceLocator services and
 * cached in observable collections for binding. One role is selected at a time, and inside it one
 * role-right and one role-user are selected. Child edits only change the selected role's
 * RoleRights and RoleUsers collections; they reach the role service when Save writes the whole
 * role. Add, duplicate, navigation and the Closing event all call Save first, and Save is skipped
 * while a delete is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.WPF.ViewModels.Admin
{
    /// <summary> Provides all the view methods and properties
    /// for the View to implement and bind to respectively.
    /// </summary>
    public class RolesViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsBusy; it is raised only around the audit window and before a case
        /// reload.
        /// </summary>
        private bool _isBusy;
        private Role _selectedRole;
        private ObservableCollection<Role> _Roles;
        private ObservableCollection<User> _users;
        private ObservableCollection<Right> _rights;
        /// <summary>
        /// True only while Delete runs its service call and list removal. Save returns early while
        /// it is set, so nothing started during the delete writes back the role being removed. It
        /// is cleared in a finally block so a failing delete does not leave saving turned off.
        /// </summary>
        private bool _deleting;
        /// <summary>
        /// Selections within SelectedRole. They are reset to null whenever SelectedRole changes,
        /// and their getters then fall back to the first child of the new role.
        /// </summary>
        private RoleRight _SelectedRoleRight;
        private RoleUser _SelectedRoleUser;

        // The Property Changed Event Handler
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts Collapsed, so the child editor is hidden and NotEditingChild is true until
        /// EditChildren runs.
        /// </summary>
        private System.Windows.Visibility _childVisible = System.Windows.Visibility.Collapsed;

        /// <summary> Constructor </summary>
        public RolesViewModel()
        {
            // Event subscription happens only at run time, not when the view model is built in
            // design mode.
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
            }


        }

        /// <summary>
        /// Subscribe to any events published by other classes.
        /// </summary>
        private void SubScribeToEvents()
        {
            // Any Closing publication saves the selected role; UnSubscribeToEvents must remove the
            // same handler.
            GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// Unsubscribe from the events published by other classes.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        //  Shows audit information for the selected role
        public ICommand ShowAuditsCommand
        {
            // Each read of the property builds a new command wrapping ShowAudits.
            get { return new DelegateCommand(ShowAudits); }
        }

        /// <summary>
        /// Builds a map from entity type name to ids: the role's own id plus the id of every
        /// RoleRight and RoleUser it holds. For example, role 7 with rights 11 and 12 and one user
        /// 30 gives {"Role":[7], "RoleRight":[11,12], "RoleUser":[30]}. Roles whose Id is 0 or less
        /// are skipped. IsBusy is reset in finally even if the window throws.
        /// </summary>
        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedRole != null)
                {
                    if (SelectedRole.Id > 0)
                    {
                        var parms = new Dictionary<string, List<long>>()
                        {
                            { "Role", new List<long>() { SelectedRole.Id } },
                            { "RoleRight", SelectedRole.RoleRights.Select(x => x.Id).ToList() },
                            { "RoleUser", SelectedRole.RoleUsers.Select(x => x.Id).ToList() },
                        };
                        NavigationController.ShowAuditWindow(parms, "Audits");
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The bool argument is ignored, so every Closing event leads to a save.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }

        /// <summary> Gets or sets a busy indicator </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;

                // Update bindings, no broadcast
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        /// <summary> Sets up command as relayed method call </summary>
        public ICommand ShowSecurityCommand
        {
            get { return new DelegateCommand(ShowSecurity); }
        }

        private void ShowSecurity()
        {
            // Users without the Admin_Roles right get an override prompt. OverrideSucceeded is
            // read from the same parms object right after the call, so the window must set it
            // before returning. Without a successful override, the maintenance dialog is not
            // opened.
            if (!ServiceLocator.PermissionService.DoesHavePermission(RightConstants.Admin_Roles))
            {
                OverrideParams parms = new OverrideParams();
                parms.Permissions = RightConstants.Admin_Roles.ToString();
                parms.Prompt = "Administration Roles";
                NavigationController.ShowOverrideWindow( parms );

                if (!parms.OverrideSucceeded)
                {
                    return;
                }
            }

            // The dialog's DataContext is cast to ViewModelSecurityMaintenance and given the
            // selected role's id. RoleID keeps its default value when no role is selected, and
            // ShowDialog blocks until the dialog closes.
            SecurityMaintenanceView view = new SecurityMaintenanceView();
            SecurityMaintenanceParmas viewModelParams = new SecurityMaintenanceParmas();

            if (SelectedRole != null)
                viewModelParams.RoleID = SelectedRole.Id;

            ((ViewModelSecurityMaintenance)view.DataContext).Parms = viewModelParams;
            view.ShowDialog();
        }

        /// <summary>
        /// Reading this property loads Roles if needed. When nothing is selected, it picks the
        /// first role in name order. For example, with roles "Admin" and "Clerk" it returns "Admin"
        /// until another role is set.
        /// </summary>
        public Role SelectedRole
        {
            get
            {
                if ((_selectedRole == null) && (this.Roles != null) && (this.Roles.Count > 0))
                {
                    _selectedRole = this.Roles[0];
                }
                return _selectedRole;
            }
            set
            {
                _selectedRole = value;

                // This kind of property setter must be declared in setter of all properties
                // - so we broadcast to the outside world that the property has changed.
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRole"));

                // Clearing the child selections makes their getters pick the first right and first
                // user of the new role. Each setter also raises its own change notifications.
                SelectedRoleRight = null;
                SelectedRoleUser = null;
                if (value != null)
                {
                    // Scrolling goes through the static RolesView instance, so that view must
                    // exist whenever a non-null role is assigned.
                    RolesView.GetInstance().RolesGrid.ScrollIntoView(value);
                }
            }
        }

        /// <summary> Gets or sets a list of all defined Roles </summary>
        public ObservableCollection<Role> Roles
        {
            get
            {
                if (_Roles == null)
                {
                    // The first read calls GetAllAndUpdateDBCopy and sorts the result by RoleName.
                    // Later reads reuse the cached collection until the setter replaces it.
                    _Roles = new ObservableCollection<Role>( ServiceLocator.RoleService.GetAllAndUpdateDBCopy().OrderBy(t => t.RoleName) );
                }
                return _Roles;
            }
            set
            {
                _Roles = value;
                // Update bindings, no broadcast
                PropertyChanged(this, new PropertyChangedEventArgs("Roles"));
            }
        }

        /// <summary> Gets or sets a list of all defined Users </summary>
        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Loaded once on first read and sorted by UserName.
                    _users = new ObservableCollection<User>( ServiceLocator.UserService.GetAll().OrderBy(t => t.UserName) );
                }
                return _users;
            }
            set
            {
                _users = value;
                // Update bindings, no broadcast
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }

        /// <summary> Gets or sets a list of all defined Rights </summary>
        public ObservableCollection<Right> Rights
        {
            get
            {
                if (_rights == null)
                {
                    // Loaded once on first read and sorted by RightName.
                    _rights = new ObservableCollection<Right>(ServiceLocator.RightService.GetAll().OrderBy(t => t.RightName));
                }
                return _rights;
            }
            set
            {
                _rights = value;
                // Update bindings, no broadcast
                PropertyChanged(this, new PropertyChangedEventArgs("Rights"));
            }
        }

        #region Save

        //  Saved the current modified role
        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        /// <summary>
        /// Guards run in order: logged in, not deleting, then a selected role. The last guard may
        /// auto-select the first role. The whole role, including its RoleRights and RoleUsers, is
        /// sent to ModifyAndUpdateDBCopy. NeedToReloadCase is set after every save that gets this
        /// far, whether or not anything changed.
        /// </summary>
        private void Save()
        {
            if (!Singleton.LoggedIn)
            {
                return;
            }

            if(_deleting) { return;  }

            //  Ignore save if there is no selected Role
            if (SelectedRole == null)
            {
                return;
            }

            TraceLogging.LogInfo("Save Role - Start " + SelectedRole);
            ServiceLocator.RoleService.ModifyAndUpdateDBCopy(SelectedRole);
            Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save Role - End");
        }

        #endregion Save

        #region Duplicate

        //  Duplicates the current modified role
        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        /// <summary>
        /// The current role is saved before copying, so the copy is made from the role's latest
        /// edits. The null check comes after Save because Save also returns quietly when there is
        /// no selection.
        /// </summary>
        private void Duplicate()
        {
            Save();

            //  Ignore save if there is no selected Role
            if (SelectedRole == null)
            {
                return;
            }

            // The copy drops ids and gets "Copy" appended with no separator, so "Clerk" becomes
            // "ClerkCopy". It is added through the service, appended to Roles and selected.
            Role newRole = SelectedRole.CopyWithoutIDs();
            
            //  Update the name
            newRole.RoleName += "Copy";

            //  Add the Role
            ServiceLocator.RoleService.Add(newRole);

            //  Add to list
            Roles.Add(newRole);

            SelectedRole = newRole;
        }

        #endregion Duplicate

        #region Add

        //  Adds a new role
        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        /// <summary>
        /// Every new role is named "new"; repeated adds create several roles with that same name.
        /// </summary>
        private void Add()
        {
            Save();

            //  Create a new role object
            Role newRole = new Role();
            newRole.RoleName = "new";

            //  Add the role
            ServiceLocator.RoleService.Add(newRole);

            //  Add to list
            Roles.Add(newRole);

            SelectedRole = newRole;
        }

        #endregion Add

        #region Delete

        //  Delete the current role
        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        private void Delete()
        {
            if (SelectedRole == null) return;
            // Only a No result cancels; any other result from the dialog goes on to delete.
            if (_messageBoxService.Show(
                "Are you sure you want to delete: " + SelectedRole.RoleName + "?",
                "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                _deleting = true;
                ServiceLocator.RoleService.Delete(SelectedRole);
                Roles.Remove(SelectedRole);
            }
            finally
            {
                _deleting = false;
            }
        }

        #endregion Delete

        #region ViewAdmin

        //  Displays security administration menu
        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(ViewAdmin); }
        }

        /// <summary>
        /// Saves before leaving, as all the navigation commands here do.
        /// </summary>
        private void ViewAdmin()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        #endregion ViewAdmin

        #region RoleRight CRUD

        /// <summary>
        /// Computed from SelectedRoleRight, whose getter may auto-pick the first right. Its change
        /// notification is raised from the SelectedRoleRight setter.
        /// </summary>
        public bool RoleRightSelected
        {
            get
            {
                return (SelectedRoleRight != null);
            }
        }

        public RoleRight SelectedRoleRight
        {
            get
            {
                // ElementAt(0) is used so the fallback works for any RoleRights collection,
                // indexable or not.
                if ((_SelectedRoleRight == null) && (this.SelectedRole != null) && (this.SelectedRole.RoleRights != null) && (this.SelectedRole.RoleRights.Count > 0))
                {
                    _SelectedRoleRight = SelectedRole.RoleRights.ElementAt(0);
                }
                return _SelectedRoleRight;
            }
            set
            {
                _SelectedRoleRight = value;

                // This kind of property setter must be declared in setter of all properties
                // - so we broadcast to the outside world that the property has changed.
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRoleRight"));
                // RoleRightSelected has no setter, so bindings on it only refresh through this
                // extra notification.
                PropertyChanged(this, new PropertyChangedEventArgs("RoleRightSelected"));
                if (value != null)
                {
                    RolesView.GetInstance().RoleRightsGrid.ScrollIntoView(value);
                }
            }
        }

        public bool RoleUserSelected
        {
            get
            {
                return (SelectedRoleUser != null);
            }
        }

        public RoleUser SelectedRoleUser
        {
            get
            {
                // Same first-child fallback as SelectedRoleRight, applied to the role's RoleUsers.
                if ((_SelectedRoleUser == null) && (this.SelectedRole != null) && (this.SelectedRole.RoleUsers != null) && (this.SelectedRole.RoleUsers.Count > 0))
                {
                    _SelectedRoleUser = SelectedRole.RoleUsers.ElementAt(0);
                }
                return _SelectedRoleUser;
            }
            set
            {
                _SelectedRoleUser = value;

                // This kind of property setter must be declared in setter of all properties
                // - so we broadcast to the outside world that the property has changed.
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRoleUser"));
                // RoleUserSelected is computed, so it is notified here alongside SelectedRoleUser.
                PropertyChanged(this, new PropertyChangedEventArgs("RoleUserSelected"));
                if (value != null)
                {
                    RolesView.GetInstance().RoleUsersGrid.ScrollIntoView(value);
                }
            }
        }



        public ICommand EditChildrenCommand
        {
            get { return new SimpleDelegateCommand(EditChildren); }
        }

        private void EditChildren()
        {
            // Only shows the child editor; SaveChild is what hides it again.
            ChildVisible = System.Windows.Visibility.Visible;
        }


        #region DuplicateChild

        //  Duplicates the selected role right
        public ICommand DuplicateChildCommand
        {
            get { return new DelegateCommand(DuplicateChild); }
        }

        /// <summary>
        /// The copied right is added to the selected role's RoleRights, saved as part of the whole
        /// role, and then selected.
        /// </summary>
        private void DuplicateChild()
        {
            if (SelectedRoleRight == null)
            {
                return;
            }

            RoleRight newRoleRight = SelectedRoleRight.CopyWithoutIDs();

            SelectedRole.RoleRights.Add(newRoleRight);

            Save();
            SelectedRoleRight = newRoleRight;
        }

        #endregion DuplicateChild

        #region AddChild

        //  Adds a new role right
        public ICommand AddChildCommand
        {
            get { return new SimpleDelegateCommand(AddChild); }
        }

        /// <summary>
        /// The null check runs after the object is built; with no selected role, the new RoleRight
        /// is simply dropped.
        /// </summary>
        private void AddChild()
        {
            //  Create a new role right object
            RoleRight newRoleRight = new RoleRight();

            if (SelectedRole == null) return;
            SelectedRole.RoleRights.Add(newRoleRight);

            Save();
            SelectedRoleRight = newRoleRight;
        }

        #endregion AddChild

        #region DeleteChild


        //  Delete the selected role right
        public ICommand DeleteChildCommand
        {
            get { return new SimpleDelegateCommand(DeleteChild); }
        }

        /// <summary>
        /// Only a No result cancels the removal.
        /// </summary>
        private void DeleteChild()
        {
            if (SelectedRole == null) return;
            if (_messageBoxService.Show(
                "Are you sure you want to delete this item?",
                "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            // Only the in-memory collection changes here; the removal reaches the service on the
            // next Save, such as SaveChild, navigation or Closing.
            SelectedRole.RoleRights.Remove(SelectedRoleRight);
        }

        #endregion DeleteChild

        
        #region DuplicateChild2

        //  Duplicates the selected role user
        public ICommand DuplicateChild2Command
        {
            get { return new DelegateCommand(DuplicateChild2); }
        }

        /// <summary>
        /// Same flow as DuplicateChild, but for the selected role-user.
        /// </summary>
        private void DuplicateChild2()
        {
            if (SelectedRoleUser == null)
            {
                return;
            }

            RoleUser newRoleUser = SelectedRoleUser.CopyWithoutIDs();

            SelectedRole.RoleUsers.Add(newRoleUser);
            Save();
            SelectedRoleUser = newRoleUser;
        }

        #endregion DuplicateChild2

        #region AddChild2

        //  Adds a new role user
        public ICommand AddRoleUserChildCommand
        {
            get { return new SimpleDelegateCommand(AddRoleUserChild); }
        }

        /// <summary>
        /// A blank RoleUser is added to the selected role, saved with the role and selected.
        /// </summary>
        private void AddRoleUserChild()
        {
            //  Create a new role user object
            RoleUser newRoleUser = new RoleUser();

            if (SelectedRole == null) return;
            SelectedRole.RoleUsers.Add(newRoleUser);

            Save();
            SelectedRoleUser = newRoleUser;
        }

        #endregion AddChild2

        #region DeleteChild2


        //  Delete the selected role user
        public ICommand DeleteRoleUserChildCommand
        {
            get { return new SimpleDelegateCommand(DeleteRoleUserChild); }
        }

        /// <summary>
        /// Only a No result cancels the removal.
        /// </summary>
        private void DeleteRoleUserChild()
        {
            if (SelectedRole == null) return;
            if (_messageBoxService.Show(
                "Are you sure you want to delete this item?",
                "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            // Like DeleteChild, this is saved only when a later Save runs.
            SelectedRole.RoleUsers.Remove(SelectedRoleUser);
        }

        #endregion DeleteChild2


        //  Saves the current role and closes the child editor
        public ICommand SaveChildCommand
        {
            get { return new SimpleDelegateCommand(SaveChild); }
        }

        /// <summary>
        /// Saves the role with its child changes, then collapses the child editor; that also flips
        /// NotEditingChild to true.
        /// </summary>
        private void SaveChild()
        {
            Save();
            ChildVisible = System.Windows.Visibility.Collapsed;
        }



        /// <summary>
        /// True only for Collapsed; a Hidden value would count as editing.
        /// </summary>
        public bool NotEditingChild
        {
            get
            {
                return (ChildVisible == System.Windows.Visibility.Collapsed);
            }
        }


        public System.Windows.Visibility ChildVisible
        {
            get
            {
                return _childVisible;
            }
            set
            {
                _childVisible = value;

                // This kind of property setter must be declared in setter of all properties
                // - so we broadcast to the outside world that the property has changed.
                PropertyChanged(this, new PropertyChangedEventArgs("ChildVisible"));
                // NotEditingChild is computed from ChildVisible, so it is notified from this
                // setter.
                PropertyChanged(this, new PropertyChangedEventArgs("NotEditingChild"));
            }
        }
        #endregion RoleRight CRUD



        #region ShowHomeCommand

        //  Displays home menu
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        /// <summary>
        /// Saves, then switches to the Home workspace.
        /// </summary>
        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        #endregion ShowHomeCommand

        #region ShowMenuCommand

        //  Displays navigation menu
        public ICommand ShowMenuCommand
        {
            get { return new SimpleDelegateCommand(ShowMenu); }
        }

        /// <summary>
        /// Saves, then opens the navigation menu.
        /// </summary>
        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }

        #endregion ShowMenuCommand

        #region OpenCurrentCaseCommand

        //  Displays Current Case menu
        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        /// <summary>
        /// Save sets NeedToReloadCase whenever it reaches the service. In that case IsBusy is
        /// raised and DoEvents lets the busy indicator render before navigation runs on the same
        /// thread. IsBusy is cleared in finally.
        /// </summary>
        public void OpenCurrentCase()
        {
            try
            {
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
                IsBusy = false;
            }
        }
        /// <summary>
        /// Invoking an empty delegate synchronously at Background priority makes the dispatcher
        /// first process pending work of higher priority, such as rendering and binding updates.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));
        }
        #endregion OpenCurrentCaseCommand

        /// <summary>
        /// Visible only while NavigationController reports a loaded case. This class raises no
        /// change notification for it, so bindings see the value only when they read it.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (!NavigationController.CurrentCaseLoaded) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

    }
}
