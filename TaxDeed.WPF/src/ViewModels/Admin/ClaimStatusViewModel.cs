/*
 * Backs an admin screen for editing claim status records. The list is loaded from the claim status
 * service the first time it is read, sorted by Code, and the current selection is what the
 * commands act on. Save writes the selection back through the service. Add, Duplicate and the
 * navigation commands call Save before they change the selection or leave the screen, and the
 * Closing event also triggers it. Add and Duplicate go through the service before adding to the
 * bound collection and selecting the new item. Delete sets a flag that makes Save return early
 * while the removal runs.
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
    public class ClaimStatusViewModel : TaxDeed.WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        #region Private Fields

        private bool _isBusy;
        private ClaimStatus _selectedClaimStatus;
        private ObservableCollection<ClaimStatus> _Statuss;
        private ObservableCollection<User> _users;

        /// <summary>
        /// True only while Delete is running. Save checks it and returns early, so no save that
        /// happens during a delete writes the record back.
        /// </summary>
        private bool _deleting;


        /// <summary>
        /// Starts as an empty delegate, so the setters can raise it without a null check even when
        /// nothing is bound.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region Constructor

        public ClaimStatusViewModel()
        {
            // Design-time instances never hook the Closing event.
            if (NavigationController.IsInDesignMode)
                return;

            SubScribeToEvents();
        }

        private void SubScribeToEvents()
        {
            this.GetEvent<Closing>().Subscribe(Closing);

        }

        /// <summary>
        /// Once this runs, closing the window no longer saves the selected record.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            this.GetEvent<Closing>().Unsubscribe(Closing);
        }

        #endregion

        #region Public Commands

        public ICommand ShowAuditsCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new DelegateCommand(ShowAudits);
            }
        }
        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // Only a selection with a positive Id opens the audit window. Otherwise the method
                // just sets IsBusy and then clears it.
                if (SelectedClaimStatus != null && SelectedClaimStatus.Id > 0)
                {
                    //create dictionary of keys value pairs
                    var searchKeyValuePairs = new Dictionary<string, List<long>>
                    {
                {  "ClaimStatus", new List<long> { SelectedClaimStatus.Id } }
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
        /// The bool argument is ignored; the current selection is always saved.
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




        public ClaimStatus SelectedClaimStatus
        {
            get
            {
                // With nothing selected, reading picks the first item, and that read forces the
                // list to load. An empty list leaves the selection null.
                if (_selectedClaimStatus == null && ClaimStatuss != null && ClaimStatuss.Count > 0)
                    _selectedClaimStatus = ClaimStatuss[0];
                return _selectedClaimStatus;
            }
            set
            {
                _selectedClaimStatus = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedClaimStatus"));
                // Scrolls the single view instance's grid so that a newly added or duplicated item
                // is visible. A null value skips this.
                if (value != null)
                    TaxDeed.WPF.Views.Admin.ClaimStatusView.GetInstance().ClaimStatussGrid.ScrollIntoView(value);
            }
        }


        public ObservableCollection<ClaimStatus> ClaimStatuss
        {
            get
            {
                // Loaded once, on first read, and ordered by Code. Later changes reach it only
                // through Add and Remove here or by assigning a new collection.
                if (_Statuss == null)
                    _Statuss = new System.Collections.ObjectModel.ObservableCollection<ClaimStatus>(ServiceLocator.ClaimStatusService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                return _Statuss;
            }
            set
            {
                _Statuss = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ClaimStatuss"));
            }
        }


        public ObservableCollection<User> Users
        {
            get
            {
                // Loaded once on first read, in the order the service returns.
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
            // Save does nothing when no user is logged in, while a delete is running, or with no
            // selection. Because of the getter, no selection only happens when the list is empty.
            if (!Singleton.LoggedIn)
                return;

            if (_deleting)
                return;

            if (SelectedClaimStatus == null)
                return;

            // The record's ToString output is appended to the log text.
            TraceLogging.LogInfo("Save ClaimStatus - Start " + SelectedClaimStatus);
            ServiceLocator.ClaimStatusService.ModifyAndUpdateDBCopy(SelectedClaimStatus);

            TraceLogging.LogInfo("Save ClaimStatus - End");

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

            // Edits on the original are persisted before the copy is taken.
            Save();
            if (SelectedClaimStatus == null)
                return;

            ClaimStatus newClaimStatus = SelectedClaimStatus.CopyWithoutIDs();
            // Example: Code "ABC" becomes "ABCCopy"; duplicating that again gives "ABCCopyCopy".
            newClaimStatus.Code = newClaimStatus.Code + "Copy";
            // If the service add throws, the collection and the selection stay unchanged.
            ServiceLocator.ClaimStatusService.Add(newClaimStatus);
            ClaimStatuss.Add(newClaimStatus);
            SelectedClaimStatus = newClaimStatus;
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

            Save();

            ClaimStatus newEntity = new ClaimStatus();
            // Every new record starts with Code "new"; it is saved through the service before it
            // appears in the grid.
            newEntity.Code = "new";
            ServiceLocator.ClaimStatusService.Add(newEntity);
            ClaimStatuss.Add(newEntity);
            SelectedClaimStatus = newEntity;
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
            if (SelectedClaimStatus == null) return;
            // Any answer other than No goes on with the delete.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedClaimStatus.Code + "?", "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No) return;

            try
            {
                _deleting = true;
                ServiceLocator.ClaimStatusService.Delete(SelectedClaimStatus);
                // The record is removed from the store first, then from the bound collection.
                ClaimStatuss.Remove(SelectedClaimStatus);
            }
            finally
            {
                // Reset in finally, so a failing delete does not leave Save disabled afterwards.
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
            // Each navigation command saves the selection before leaving, as Closing does.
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
            Save();
            NavigationController.NavigateToWorkspace(TaxDeed.WPF.Views.Workspace.CurrentCase);
        }
        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Computed on each read, with no change notification, so a binding sees the state
                // as of its last read.
                if (!NavigationController.CurrentCaseLoaded) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #endregion

        #endregion

    }
}
