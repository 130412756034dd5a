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
    public class SequenceNumbersViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy;
        private SequenceNumber _selectedSequenceNumber;
        private ObservableCollection<SequenceNumber> _SequenceNumbers;
        private ObservableCollection<User> _users;
        private bool _deleting;

        // The Property Changed Event Handler
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> Constructor </summary>
        public SequenceNumbersViewModel()
        {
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
            GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// Unsubscribe from the events published by other classes.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        //  Shows audit information for the selected sequence number
        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                if (SelectedSequenceNumber != null)
                {
                    // Audits are shown only for an item that has an Id above zero.
                    if (SelectedSequenceNumber.Id > 0)
                    {
                        var parms = new Dictionary<string, List<long>>()
                        {
                            { "SequenceNumber", new List<long>() { SelectedSequenceNumber.Id } },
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

        public SequenceNumber SelectedSequenceNumber
        {
            get
            {
                // With nothing set, the first sequence number is selected on read, so a non-empty
                // list always gives a selection.
                if ((_selectedSequenceNumber == null) && (this.SequenceNumbers != null) && (this.SequenceNumbers.Count > 0))
                {
                    _selectedSequenceNumber = this.SequenceNumbers[0];
                }
                return _selectedSequenceNumber;
            }
            set
            {
                _selectedSequenceNumber = value;

                // This kind of property setter must be declared in setter of all properties
                // - so we broadcast to the outside world that the property has changed.
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedSequenceNumber"));
                if (value != null)
                {
                    SequenceNumbersView.GetInstance().SequenceNumbersGrid.ScrollIntoView(value);
                }
            }
        }

        /// <summary> Gets or sets a list of all defined SequenceNumbers </summary>
        public ObservableCollection<SequenceNumber> SequenceNumbers
        {
            get
            {
                if (_SequenceNumbers == null)
                {
                    // Loaded once and sorted by Code; items added later are appended at the end.
                    _SequenceNumbers = new ObservableCollection<SequenceNumber>(ServiceLocator.SequenceNumberService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                }
                return _SequenceNumbers;
            }
            set
            {
                _SequenceNumbers = value;
                // Update bindings, no broadcast
                PropertyChanged(this, new PropertyChangedEventArgs("SequenceNumbers"));
            }
        }

        /// <summary> Gets or sets a list of all defined Users </summary>
        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Unlike the users on the roles screen, these are left in service order, not
                    // sorted.
                    _users = new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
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

        #region Save

        //  Saved the current modified sequence number
        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        private void Save()
        {
            if (!Singleton.LoggedIn)
            {
                return;
            }

            // While a delete is in progress, saving is skipped so the sequence number being
            // removed is not written back.
            if(_deleting) { return;  }

            //  Ignore save if there is no selected sequence number
            if (SelectedSequenceNumber == null)
            {
                return;
            }

            TraceLogging.LogInfo("Save SequenceNumber - Start " + SelectedSequenceNumber);
            // Unlike a role save, this does not mark the case for reload.
            ServiceLocator.SequenceNumberService.ModifyAndUpdateDBCopy(SelectedSequenceNumber);
            TraceLogging.LogInfo("Save SequenceNumber - End");
        }

        #endregion Save

        #region Duplicate

        //  Duplicates the current modified sequence number
        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Save runs before the copy so the copy takes the latest edits of the current item.
            Save();

            //  Ignore save if there is no selected sequence number
            if (SelectedSequenceNumber == null)
            {
                return;
            }

            SequenceNumber newSequenceNumber = SelectedSequenceNumber.CopyWithoutIDs();
            
            //  Update the name
            newSequenceNumber.Code += "Copy";

            //  Add the sequence number
            ServiceLocator.SequenceNumberService.Add(newSequenceNumber);

            //  Add to list
            SequenceNumbers.Add(newSequenceNumber);

            SelectedSequenceNumber = newSequenceNumber;
        }

        #endregion Duplicate

        #region Add

        //  Adds a new sequence number
        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        private void Add()
        {
            Save();

            //  Create a new sequence number object
            SequenceNumber newSequenceNumber = new SequenceNumber();
            newSequenceNumber.Code = "new";

            //  Add the sequence number
            ServiceLocator.SequenceNumberService.Add(newSequenceNumber);

            //  Add to list
            SequenceNumbers.Add(newSequenceNumber);

            SelectedSequenceNumber = newSequenceNumber;
        }

        #endregion Add

        #region Delete

        //  Delete the current sequence number
        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        private void Delete()
        {
            // SelectedSequenceNumber is dereferenced for the prompt, so nothing is done
            // without a selection.
            if (SelectedSequenceNumber == null)
            {
                return;
            }
            if (_messageBoxService.Show(
                "Are you sure you want to delete: " + SelectedSequenceNumber.Code + "?",
                "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // Save checks this flag; the finally block clears it even if the delete throws.
                _deleting = true;
                ServiceLocator.SequenceNumberService.Delete(SelectedSequenceNumber);
                // The removed item stays in _selectedSequenceNumber after this, and no new
                // selection is made.
                SequenceNumbers.Remove(SelectedSequenceNumber);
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

        private void ViewAdmin()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }




        #endregion ViewAdmin

        #region ShowHomeCommand

        //  Displays home menu
        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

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

        public void OpenCurrentCase()
        {
            // Unlike the roles screen, this opens the case with no busy indicator because sequence
            // saves do not mark the case for reload.
            Save();
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);

        }
        #endregion OpenCurrentCaseCommand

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
