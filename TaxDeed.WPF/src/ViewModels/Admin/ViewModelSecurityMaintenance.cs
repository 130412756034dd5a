/*
 * Drives a three-tab security maintenance screen over users, roles and rights, plus the links from
 * roles to users and from roles to rights. The constructor loads every entity and link list once,
 * and all later views are built from those cached lists. Picking a user, role or right on its own
 * tab fills the other two collections with the items linked to it. The edit commands open a
 * selection dialog, compare its checked items with the cached links, and add or delete links
 * through the services. Each edit then re-sets the current selection so the dependent lists are
 * rebuilt.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views.Admin;


namespace TaxDeed.WPF.ViewModels.Admin
{
    /// <summary>
    /// Selection setters check SelectedTab, so the same Users, Roles and Rights collections show
    /// either the full list or only the related items.
    /// </summary>
    internal class ViewModelSecurityMaintenance : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached users, sorted by name; the tab lists and edit dialogs are built from this list.
        /// </summary>
        private List<User> _baseUsers;
        /// <summary>
        /// Cached roles, sorted by name. Both the user and right dialogs use these same objects, so
        /// their Selected flags are shared state.
        /// </summary>
        private List<Role> _baseRoles;
        /// <summary>
        /// Cached rights, sorted by name.
        /// </summary>
        private List<Right> _baseRights;

        /// <summary>
        /// Cached role-to-user links. Every add or delete is applied both to the service and to
        /// this list, which keeps lookups current without reloading.
        /// </summary>
        private List<RoleUser> _baseRoleUser;
        /// <summary>
        /// Cached role-to-right links, kept in step with the service in the same way as the
        /// role-to-user links.
        /// </summary>
        private List<RoleRight> _baseRoleRight;

        /// <summary>
        /// Index of the active tab: 0 is users, 1 is roles and 2 is rights. It starts at 0, so the
        /// users view is active until the tab changes.
        /// </summary>
        private int _selectedTab;
        private SecurityMaintenanceParmas _parms;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads everything up front. Users, roles and rights are sorted by name so the dependent
        /// lists built from them keep that order; the link lists are used only for lookups and are
        /// left unsorted.
        /// </summary>
        public ViewModelSecurityMaintenance()
        {
            _baseUsers = ServiceLocator.UserService.GetAll().OrderBy(t => t.UserName).ToList();
            _baseRoles = ServiceLocator.RoleService.GetAll().OrderBy(t => t.RoleName).ToList();
            _baseRights = ServiceLocator.RightService.GetAll().OrderBy(t => t.RightName).ToList();
            _baseRoleUser = ServiceLocator.RoleUserService.GetAll();
            _baseRoleRight = ServiceLocator.RoleRightService.GetAll();
        }
        /// <summary>
        /// Index of the active tab; the switch below changes which collection holds the full list.
        /// </summary>
        public int SelectedTab
        {
            get 
            {
                return _selectedTab;
            }
            set 
            {
                // The field is stored before the switch because the selection setters called in
                // each case check SelectedTab to decide which lists to rebuild.
                _selectedTab = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedTab"));
                }
                // Example: switching to tab 1 replaces Roles with all roles. It then restores
                // _lastRole, and because the tab is now 1, that setter fills Users and Rights with
                // the role's members. Any index other than 0 to 2 only raises the change notice.
                switch (_selectedTab)
                {
                    case 0:
                        Users = new ObservableCollection<User>(_baseUsers);
                        SelectedUser = _lastUser;
                        break;
                    case 1:
                        Roles = new ObservableCollection<Role>(_baseRoles);
                        SelectedRole = _lastRole;
                        break;
                    case 2:
                        Rights = new ObservableCollection<Right>(_baseRights);
                        SelectedRight = _lastRight;
                        break;
                }
            }
        }
        /// <summary>
        /// Each read returns a new DelegateCommand around the same handler.
        /// </summary>
        public ICommand NoEditUserCommand
        {
            get
            {
                return new DelegateCommand(NoEditUser);
            }
        }
        /// <summary>
        /// Only shows a message telling the user to switch tabs; no data changes.
        /// </summary>
        private void NoEditUser()
        {
            _messageBoxService.Show(
                "Select the Users Tab to Edit Users",
                "Cannot Edit",
                MessageboxService.GenericMessageBoxButton.Ok,
                SecurityMaintenanceView.GetInstance());
        }
        public ICommand NoEditRightCommand
        {
            get
            {
                return new DelegateCommand(NoEditRight);
            }
        }
        private void NoEditRight()
        {
            _messageBoxService.Show(
                "Select the Rights Tab to Edit Rights",
                "Cannot Edit",
                MessageboxService.GenericMessageBoxButton.Ok,
                SecurityMaintenanceView.GetInstance());
        }

        #region edit roles

        public ICommand EditRoleUsersCommand
        {
            get
            {
                return new DelegateCommand(EditRoleUsers);
            }
        }
        /// <summary>
        /// Opens the multi-select dialog over all users for the selected role, then saves the
        /// difference between what was checked and the current links.
        /// </summary>
        private void EditRoleUsers()
        {
            if (SelectedRole == null)
            {
                _messageBoxService.Show(
                    "Select a Role to edit their Users",
                    "Cannot Edit",
                    MessageboxService.GenericMessageBoxButton.Ok,
                    SecurityMaintenanceView.GetInstance());
                return;
            }

            // Without a selected role the method shows a message and returns before any dialog or
            // data change.
            var view = new SelectItemsView();
            var parms = new SelectItemParmas();
            // Each user's Selected flag is cleared first so marks left by an earlier dialog don't
            // carry over, then set for users already linked to the role.
            foreach (var user in _baseUsers)
            {
                user.Selected = false;
                if (_baseRoleUser.Any(t => t.RoleId == SelectedRole.Id && user.Id == t.UserId))
                {
                    user.Selected = true;
                }
            }
            parms.view = view;
            // The list handed to the dialog holds the same User objects, so the dialog's checks
            // land on their Selected flags and are read back below.
            parms.Items = _baseUsers.ToList<ICoreLib>();
            parms.DisplayMember = "UserName";
            ((ViewModelSelectItems)view.DataContext).Parms = parms;
            // Blocks until the dialog closes; nothing is saved unless parms.Selected is true
            // afterwards.
            view.ShowDialog();

            if (parms.Selected)
            {
                // Example: the role has users A and B, and the dialog returns A and C checked. C
                // gets a new link, B's link is deleted, and A is left as is.
                foreach (var item in parms.Items)
                {
                    var user = item as User;
                    if (user.Selected)
                    {
                        // The check prevents a duplicate link when a user was already linked and
                        // stays checked.
                        if (!_baseRoleUser.Any(t => t.UserId == user.Id && SelectedRole.Id == t.RoleId))
                        {
                            var roleUser = new RoleUser();
                            roleUser.RoleId = SelectedRole.Id;
                            roleUser.UserId = user.Id;
                            ServiceLocator.RoleUserService.Add(roleUser);
                            _baseRoleUser.Add(roleUser);
                        }
                    }
                    else
                    {
                        if (_baseRoleUser.Any(t => t.UserId == user.Id && SelectedRole.Id == t.RoleId))
                        {
                            // The Any check above ensures a match exists, so the link found here
                            // is not null.
                            var roleUser = _baseRoleUser.FirstOrDefault(t => t.UserId == user.Id && SelectedRole.Id == t.RoleId);
                            ServiceLocator.RoleUserService.Delete(roleUser);
                            _baseRoleUser.Remove(roleUser);
                        }
                    }
                }
                // Re-setting the role runs its setter again, which rebuilds the Users and Rights
                // lists from the updated links when the roles tab is active.
                SelectedRole = _lastRole;
            }
        }

        public ICommand EditUserRolesCommand
        {
            get
            {
                return new DelegateCommand(EditUserRoles);
            }
        }
        /// <summary>
        /// Works like EditRoleUsers from the other side: it lists all roles, checks those linked to
        /// the selected user, and saves the role-to-user differences.
        /// </summary>
        private void EditUserRoles()
        {
            if (SelectedUser == null)
            {
                _messageBoxService.Show(
                    "Select a User to edit their Roles",
                    "Cannot Edit",
                    MessageboxService.GenericMessageBoxButton.Ok,
                    SecurityMaintenanceView.GetInstance());
                return;
            }

            var view = new SelectItemsView();
            var parms = new SelectItemParmas();
            // Role Selected flags are reset and then marked from the user's links, because the
            // same Role objects are used by the right-role dialog.
            foreach (var role in _baseRoles)
            {
                role.Selected = false;
                if (_baseRoleUser.Any(t => t.RoleId == role.Id && SelectedUser.Id == t.UserId))
                {
                    role.Selected = true;
                }
            }
            parms.view = view;
            parms.Items = _baseRoles.ToList<ICoreLib>();
            parms.DisplayMember = "RoleName";
            ((ViewModelSelectItems)view.DataContext).Parms = parms;
            view.ShowDialog();

            if (parms.Selected)
            {
                foreach (var item in parms.Items)
                {
                    var role = item as Role;
                    if (role.Selected)
                    {
                        // A link is added only when the user and role are not already linked, so
                        // confirming an unchanged list writes nothing.
                        if (!_baseRoleUser.Any(t => t.RoleId == role.Id && SelectedUser.Id == t.UserId))
                        {
                            var roleUser = new RoleUser();
                            roleUser.UserId = SelectedUser.Id;
                            roleUser.RoleId = role.Id;
                            ServiceLocator.RoleUserService.Add(roleUser);
                            _baseRoleUser.Add(roleUser);
                        }
                    }
                    else
                    {
                        if (_baseRoleUser.Any(t => t.RoleId == role.Id && SelectedUser.Id == t.UserId))
                        {
                            var roleUser = _baseRoleUser.FirstOrDefault(t => t.RoleId == role.Id && SelectedUser.Id == t.UserId);
                            ServiceLocator.RoleUserService.Delete(roleUser);
                            _baseRoleUser.Remove(roleUser);
                        }
                    }
                }
                // Re-setting the user rebuilds its roles and rights when the users tab is active.
                SelectedUser = _lastUser;
            }
        }

        public ICommand EditRightRolesCommand
        {
            get
            {
                return new DelegateCommand(EditRightRoles);
            }
        }
        /// <summary>
        /// Edits which roles grant the selected right, using the role-to-right links instead of the
        /// role-to-user links.
        /// </summary>
        private void EditRightRoles()
        {
            if (SelectedRight == null)
            {
                _messageBoxService.Show(
                    "Select a Right to edit their Roles",
                    "Cannot Edit",
                    MessageboxService.GenericMessageBoxButton.Ok,
                    SecurityMaintenanceView.GetInstance());
                return;
            }

            var view = new SelectItemsView();
            var parms = new SelectItemParmas();
            // Roles already linked to the selected right start checked; all others are cleared.
            foreach (var role in _baseRoles)
            {
                role.Selected = false;
                if (_baseRoleRight.Any(t => t.RoleId == role.Id && SelectedRight.Id == t.RightId))
                {
                    role.Selected = true;
                }
            }
            parms.view = view;
            parms.Items = _baseRoles.ToList<ICoreLib>();
            parms.DisplayMember = "RoleName";
            ((ViewModelSelectItems)view.DataContext).Parms = parms;
            // Blocks until the dialog closes; only a confirmed dialog leads to changes below.
            view.ShowDialog();

            if (parms.Selected)
            {
                foreach (var item in parms.Items)
                {
                    var role = item as Role;
                    if (role.Selected)
                    {
                        // A new role-to-right link is saved only when the pair is missing from the
                        // cache.
                        if (!_baseRoleRight.Any(t => t.RoleId == role.Id && SelectedRight.Id == t.RightId))
                        {
                            var roleRight = new RoleRight();
                            roleRight.RightId = SelectedRight.Id;
                            roleRight.RoleId = role.Id;
                            ServiceLocator.RoleRightService.Add(roleRight);
                            _baseRoleRight.Add(roleRight);
                        }
                    }
                    else
                    {
                        if (_baseRoleRight.Any(t => t.RoleId == role.Id && SelectedRight.Id == t.RightId))
                        {
                            var roleRight = _baseRoleRight.FirstOrDefault(t => t.RoleId == role.Id && SelectedRight.Id == t.RightId);
                            // The link is deleted through the service and then removed from the
                            // cache, so later lookups match the stored data.
                            ServiceLocator.RoleRightService.Delete(roleRight);
                            _baseRoleRight.Remove(roleRight);
                        }                        
                    }
                }
                // Re-setting the right rebuilds the dependent Roles and Users lists on the rights
                // tab.
                SelectedRight = _lastRight;
            }
        }

        public ICommand EditRoleRightCommand
        {
            get
            {
                return new DelegateCommand(EditRoleRight);
            }
        }
        /// <summary>
        /// Edits the rights of the selected role. All rights are listed, those already granted to
        /// the role start checked, and the differences are saved.
        /// </summary>
        private void EditRoleRight()
        {
            if (SelectedRole == null)
            {
                _messageBoxService.Show(
                    "Select a Role to edit their Rights",
                    "Cannot Edit",
                    MessageboxService.GenericMessageBoxButton.Ok,
                    SecurityMaintenanceView.GetInstance());
                return;
            }

            var view = new SelectItemsView();
            var parms = new SelectItemParmas();
            foreach (var right in _baseRights)
            {
                right.Selected = false;
                if (_baseRoleRight.Any(t => t.RightId == right.Id && SelectedRole.Id == t.RoleId))
                {
                    right.Selected = true;
                }
            }
            parms.view = view;
            parms.Items = _baseRights.ToList<ICoreLib>();
            parms.DisplayMember = "RightName";
            ((ViewModelSelectItems)view.DataContext).Parms = parms;
            view.ShowDialog();

            if (parms.Selected)
            {
                foreach (var item in parms.Items)
                {
                    var right = item as Right;
                    if (right.Selected)
                    {
                        if (!_baseRoleRight.Any(t => t.RightId == right.Id && SelectedRole.Id == t.RoleId))
                        {
                            var roleRight = new RoleRight();
                            roleRight.RightId = right.Id;
                            roleRight.RoleId = SelectedRole.Id;
                            ServiceLocator.RoleRightService.Add(roleRight);
                            _baseRoleRight.Add(roleRight);
                        }
                    }
                    else
                    {
                        if (_baseRoleRight.Any(t => t.RightId == right.Id && SelectedRole.Id == t.RoleId))
                        {
                            var roleRight = _baseRoleRight.FirstOrDefault(t => t.RightId == right.Id && SelectedRole.Id == t.RoleId);
                            ServiceLocator.RoleRightService.Delete(roleRight);
                            _baseRoleRight.Remove(roleRight);
                        }                        
                    }
                }
                // Re-setting the role refreshes its users and rights from the updated links.
                SelectedRole = _lastRole;
            }
        }
        #endregion

        /// <summary>
        /// Opening parameters choose the initial tab and selection. UserID is checked first, then
        /// RoleID, then RightID; an ID that is zero or negative is ignored.
        /// </summary>
        public SecurityMaintenanceParmas Parms
        {
            get 
            {
                return _parms;
            }
            set 
            {
                _parms = value;
                // The UserID branch does not change the tab. With the initial tab 0, setting the
                // user fills Roles and Rights with that user's links.
                if (_parms != null && _parms.UserID > 0)
                {
                    SelectedUser = Users.FirstOrDefault(t => t.Id == _parms.UserID);
                }
                else if (_parms != null && _parms.RoleID > 0)
                {
                    // The tab is set before the lookup because it replaces Roles with the full
                    // list. If no role has the ID, SelectedRole becomes null and the dependent
                    // lists are cleared.
                    SelectedTab = 1;
                    SelectedRole = Roles.FirstOrDefault(t => t.Id == _parms.RoleID);
                }
                else if (_parms != null && _parms.RightID > 0)
                {
                    // Same order as the role branch: switching to tab 2 loads all rights before
                    // the right with the given ID is looked up.
                    SelectedTab = 2;
                    SelectedRight = Rights.FirstOrDefault(t => t.Id == _parms.RightID);
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                }
            }
        }
        /// <summary>
        /// Built lazily from all cached users on first read. The ObservableCollection constructor
        /// copies the items, so later Clear and Add calls change only this view and not _baseUsers.
        /// </summary>
        private ObservableCollection<User> _users;
        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = new ObservableCollection<User>(_baseUsers);
                }
                return _users;
            }
            set
            {
                _users = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Users"));
                }
            }
        }
        /// <summary>
        /// Keeps the last non-null user. A tab switch or edit can re-set the selection from it
        /// after the bound list is replaced.
        /// </summary>
        private User _lastUser;
        private User _selectedUser;
        public User SelectedUser
        {
            get
            {
                return _selectedUser;
            }
            set
            {
                // A null value clears the current selection but leaves _lastUser as it was.
                if (value != null)
                {
                    _lastUser = value;
                }
                _selectedUser = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedUser"));
                }
                // On the users tab, Roles and Rights are cleared and refilled with the roles
                // linked to this user and the rights those roles grant. On other tabs only the
                // selection changes.
                if (SelectedTab == 0)
                {
                    Roles.Clear();
                    Rights.Clear();
                    if (_selectedUser != null)
                    {
                        foreach (var role in _baseRoles)
                        {
                            if (_baseRoleUser.Any(t => t.RoleId == role.Id && _selectedUser.Id == t.UserId))
                            {
                                Roles.Add(role);
                                // For each linked role, the inner loop breaks after one match, so
                                // a right is added once per role that grants it.
                                foreach (var right in _baseRights)
                                {
                                    foreach (var roleRight in _baseRoleRight.Where(t => t.RoleId == role.Id && right.Id == t.RightId))
                                    {
                                        Rights.Add(right);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // SelectedRoles is set to the same collection as Roles, not a copy.
                    SelectedRoles = Roles;
                }
            }
        }

        /// <summary>
        /// Starts empty and holds either all roles (on tab 1) or the roles related to the current
        /// user or right.
        /// </summary>
        private ObservableCollection<Role> _roles = new ObservableCollection<Role>();
        public ObservableCollection<Role> Roles
        {
            get
            {
                return _roles;
            }
            set
            {
                _roles = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Roles"));
                }
            }
        }

        /// <summary>
        /// Created empty on first read if nothing has been set.
        /// </summary>
        private ObservableCollection<User> _selectedUsers;
        public ObservableCollection<User> SelectedUsers
        {
            get
            {
                if (_selectedUsers == null)
                {
                    _selectedUsers = new ObservableCollection<User>();
                }
                return _selectedUsers;
            }
            set
            {
                _selectedUsers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedUsers"));
            }
        }
        /// <summary>
        /// Created empty on first read. The selection setters replace it with the Roles collection
        /// itself.
        /// </summary>
        private ObservableCollection<Role> _selectedRoles;
        public ObservableCollection<Role> SelectedRoles
        {
            get
            {
                if (_selectedRoles == null)
                {
                    _selectedRoles = new ObservableCollection<Role>();
                }
                return _selectedRoles;
            }
            set
            {
                _selectedRoles = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRoles"));
            }
        }
        /// <summary>
        /// Created empty on first read if nothing has been set.
        /// </summary>
        private ObservableCollection<Right> _selectedRights;
        public ObservableCollection<Right> SelectedRights
        {
            get
            {
                if (_selectedRights == null)
                {
                    _selectedRights = new ObservableCollection<Right>();
                }
                return _selectedRights;
            }
            set
            {
                _selectedRights = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRights"));
            }
        }

        /// <summary>
        /// Keeps the last non-null role; SelectedTab and the role edits restore the selection from
        /// it.
        /// </summary>
        private Role _lastRole;
        private Role _selectedRole;
        public Role SelectedRole
        {
            get
            {
                return _selectedRole;
            }
            set
            {
                if (value != null)
                {
                    _lastRole = value;
                }
                _selectedRole = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedRole"));
                }
                // On the roles tab, Users and Rights are rebuilt from the role's links. Users is
                // cleared here, which also creates it from all users if it was never read before.
                if (SelectedTab == 1)
                {
                    Users.Clear();
                    Rights.Clear();
                    if (_selectedRole != null)
                    {
                        foreach (var user in _baseUsers)
                        {
                            if (_baseRoleUser.Any(t => t.UserId == user.Id && _selectedRole.Id == t.RoleId))
                            {
                                Users.Add(user);
                            }
                        }
                        // Rights follow the order of _baseRights, and the break adds each right
                        // once even if the link list holds the pair more than once.
                        foreach (var right in _baseRights)
                        {
                            foreach (var rr in _baseRoleRight.Where(t => t.RoleId == _selectedRole.Id && right.Id == t.RightId))
                            {
                                Rights.Add(right);
                                break;
                            }
                        }
                    }
                    SelectedRoles = Roles;
                }
            }
        }

        /// <summary>
        /// Starts empty and holds either all rights (on tab 2) or the rights related to the current
        /// user or role.
        /// </summary>
        private ObservableCollection<Right> _rights = new ObservableCollection<Right>();
        public ObservableCollection<Right> Rights
        {
            get
            {
                return _rights;
            }
            set
            {
                _rights = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Rights"));
                }
            }
        }

        /// <summary>
        /// Keeps the last non-null right for SelectedTab and EditRightRoles to restore.
        /// </summary>
        private Right _lastRight;
        private Right _selectedRight;
        public Right SelectedRight
        {
            get 
            {
                return _selectedRight;
            }
            set
            {
                if(value != null)
                {
                    _lastRight = value;
                }
                _selectedRight = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedRight"));
                }
                // On the rights tab, Roles gets the roles that grant this right, and Users gets
                // the users of each of those roles.
                if (SelectedTab == 2)
                {
                    Roles.Clear();
                    Users.Clear();
                    if (_selectedRight != null)
                    {
                        foreach (var role in _baseRoles)
                        {
                            foreach (var rr in _baseRoleRight.Where(t => t.RoleId == role.Id && _selectedRight.Id == t.RightId))
                            {
                                Roles.Add(role);
                                // Users are gathered per role, so a user in two roles that grant
                                // the right is added once for each role.
                                foreach (var user in _baseUsers)
                                {
                                    foreach (var ru in _baseRoleUser.Where(t => t.RoleId == role.Id && t.UserId == user.Id))
                                    {
                                        Users.Add(user);
                                        break;
                                    }
                                }
                                // This break stops after the first matching link, so each role is
                                // added once.
                                break;
                            }
                        }
                    }
                    // As on the other tabs, SelectedRoles is set to the Roles collection after the
                    // rebuild.
                    SelectedRoles = Roles;
                }
            }
        }
    }
}
