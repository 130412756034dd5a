/*
 * Backs the admin screen for editing rights. Rights load lazily from RightService in RightName
 * order, SelectedRight falls back to the first one, and Save writes the selected right through
 * ModifyAndUpdateDBCopy. Add, duplicate, navigation and the Closing event save first, and a
 * _deleting flag stops Save during a delete. ShowSecurity opens the security maintenance view for
 * the selected right, first asking for an override when the user lacks the Maintenance permission.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class RightsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Subscribes to Closing only outside design mode, so a published Closing event runs Save;
        /// UnSubscribeToEvents removes that handler.
        /// </summary>
        public RightsViewModel()
        {
            if (!NavigationController.IsInDesignMode)
                SubScribeToEvents();

        }
        private void SubScribeToEvents()
        {
            GetEvent<TaxDeed.WPF.Events.Closing>().Subscribe(Closing);
        }
        public override void UnSubscribeToEvents()
        {
            GetEvent<TaxDeed.WPF.Events.Closing>().Unsubscribe(Closing);
        }
        #endregion

        #region Commands

        // Audit
        // Used by the audit button on the side bars
        public ICommand ShowAuditsCommand
        {
            get
            {
                return new DelegateCommand(ShowAudits);
            }
        }
        // Used by the audit button on the side bars
        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // Only a right with a positive Id is audited, passed as a single-entry map such as
                // Right → [5].
                if (SelectedRight != null && SelectedRight.Id > 0)
                {
                    Dictionary<string, List<long>> dictionary = new Dictionary<string, List<long>>() { { "Right", new List<long>() { SelectedRight.Id } }};


                    NavigationController.ShowAuditWindow(dictionary, "Audits");
                }
            }
            finally
            {
                // Cleared in finally so the busy flag drops even if opening the audit window
                // throws.
                IsBusy = false;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Handler for Closing; its bool argument is unused and it only saves.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }

        #endregion

        #region Public Properties
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value;
            PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }
        public ICommand ShowSecurityCommand
        {
            get
            {
                return new DelegateCommand(ShowSecurity);
            }
        }
        /// <summary>
        /// Without the Maintenance permission, an override prompt is shown, and the view opens only
        /// if parms.OverrideSucceeded is true once ShowOverrideWindow returns. With the permission,
        /// no prompt appears.
        /// </summary>
        private void ShowSecurity()
        {
            if(!ServiceLocator.PermissionService.DoesHavePermission(RightConstants.Maintenance))
            {
                OverrideParams parms = new OverrideParams();
                parms.Permissions = RightConstants.Maintenance.ToString();
                parms.Prompt = "Administration Roles";
                NavigationController.ShowOverrideWindow(parms);
                if (!parms.OverrideSucceeded)
                    return;
            }

            SecurityMaintenanceView securityMaintenanceView = new SecurityMaintenanceView();

            // RightID is set only when a right is selected; otherwise it keeps its default. The
            // cast requires the view's DataContext to be a ViewModelSecurityMaintenance, and Parms
            // is assigned before ShowDialog is called.
            SecurityMaintenanceParmas _parms = new SecurityMaintenanceParmas();
            if (SelectedRight != null)
                _parms.RightID = SelectedRight.Id;
            ((ViewModelSecurityMaintenance)securityMaintenanceView.DataContext).Parms = _parms;

            securityMaintenanceView.ShowDialog();


        }
        public event PropertyChangedEventHandler PropertyChanged;
        private Right _selectedRight;

        /// <summary>
        /// The getter picks the first right when none is set and the list is non-empty, caching it
        /// without raising PropertyChanged. The setter scrolls the RightsView instance's grid to
        /// any non-null value.
        /// </summary>
        public Right SelectedRight
        {
            get
            {
                if (_selectedRight == null && Rights != null && Rights.Count > 0)
                    _selectedRight = Rights[0];
                return _selectedRight;
            }
            set
            {
                _selectedRight = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRight"));

                if (value != null)
                    RightsView.GetInstance().RightsGrid.ScrollIntoView(value);
            }
        }

        private ObservableCollection<Right> _Rights;

        public ObservableCollection<Right> Rights
        {
            get {
                // Loaded once on first read and sorted by RightName; assigning null makes the next
                // read load again.
                if (_Rights == null)
                    _Rights = new ObservableCollection<Right>(ServiceLocator.RightService.GetAllAndUpdateDBCopy().OrderBy(t => t.RightName));
                return _Rights;
            }
            set {
                _Rights = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Rights"));
            }
        }
        private ObservableCollection<User> _users;

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
                return _users;
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }

        #endregion

        #region Right Commands

        public ICommand SaveCommand
        {
            get
            {
                return new SimpleDelegateCommand(Save);
            }
        }
        /// <summary>
        /// Writes the selected right through the service and publishes no refresh event. It returns
        /// without writing when no user is logged in, while Delete runs, or with no selection.
        /// Because the getter falls back to the first right, that right is saved when nothing was
        /// picked.
        /// </summary>
        private void Save()
        {
            if (!Singleton.LoggedIn)
                return;
            if (_deleting)
                return;

            if (SelectedRight == null)
                return;

            TraceLogging.LogInfo("Save Right - Start " + SelectedRight);

            ServiceLocator.RightService.ModifyAndUpdateDBCopy(SelectedRight);

            TraceLogging.LogInfo("Save Right - End");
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
            Save();
            if (SelectedRight == null)
                return;

            // The copy gets "Copy" appended to its name, e.g. Admin becomes AdminCopy. It is added
            // through the service, appended to the end of the list (out of name order until Rights
            // reloads), and then selected.
            Right copy = SelectedRight.CopyWithoutIDs();
            copy.RightName += "Copy";

            ServiceLocator.RightService.Add(copy);

            Rights.Add(copy);
            SelectedRight = copy;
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
            // Saves the current right before a new one named "new" is added through the service,
            // appended and selected.
            Save();
            Right copy = new Right();
            copy.RightName = "new";

            ServiceLocator.RightService.Add(copy);

            Rights.Add(copy);
            SelectedRight = copy;
        }
        private bool _deleting;
        public ICommand DeleteCommand
        {
            get
            {
                return new SimpleDelegateCommand(Delete);
            }
        }
        private void Delete()
        {
            // Does nothing when no right is selected. Answering No cancels; any other result
            // deletes.
            if (SelectedRight == null)
                return;
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedRight.RightName + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // _deleting makes any Save reached during the service delete or list removal
                // return at once; finally clears it even when the delete throws.
                _deleting = true;
                ServiceLocator.RightService.Delete(SelectedRight);
                Rights.Remove(SelectedRight);
            }
            finally
            {
                _deleting = false;
            }
        }



        #endregion

        #region Navigation Commands
        // Used by the open button
        public ICommand ViewAdminCommand
        {
            get
            {
                return new SimpleDelegateCommand(ViewAdmin);
            }
        }
        // Used by the open button
        private void ViewAdmin()
        {
            // Each navigation command saves the selected right before leaving.
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        public ICommand ShowHomeCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowHome);
            }
        }
        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        public ICommand ShowMenuCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowMenu);
            }
        }
        public void ShowMenu()
        {
            Save();
            NavigationController.ShowNavigationMenu();
        }

        public ICommand OpenCurrentCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(OpenCurrentCase);
            }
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
                // Recomputed from NavigationController on every read; no change notice is raised
                // for it here.
                return NavigationController.CurrentCaseLoaded ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion
    }
}
