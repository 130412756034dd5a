/*
 * Backs an admin screen for editing party lookup records. It loads them through the service
 * locator, keeps one selected record and writes that record back through the party lookup service.
 * Lists load lazily on first read, and the selection falls back to the first loaded row, so
 * reading SelectedPartyLookup can itself trigger the service load. Save is the single write path:
 * Add, Duplicate, the navigation commands and the Closing event all run it first, so pending edits
 * to the current record are stored before anything else happens. A _deleting flag shared by Delete
 * and Save keeps Save from writing while a delete is running.
 */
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
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{

    public class PartyLookupsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Outside design mode the instance subscribes to Closing so edits get saved when it fires;
        /// in the designer nothing is subscribed.
        /// </summary>
        public PartyLookupsViewModel()
        {
            if (!NavigationController.IsInDesignMode)
            {
                SubScribeToEvents();
            }
        }

        private void SubScribeToEvents()
        {
            GetEvent<Closing>().Subscribe(Closing);
        }

        /// <summary>
        /// Removes the subscription made in the constructor, so Closing no longer reaches Save on
        /// this instance.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        /// <summary>
        /// A new command object is built on every read of this property; the same holds for every
        /// command property below.
        /// </summary>
        public ICommand ShowAuditsCommand
        {
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        { 
            try
            {
                // IsBusy is reset in the finally block, so it returns to false even if
                // ShowAuditWindow throws.
                IsBusy = true;
                // Records whose Id is zero or negative are skipped, so nothing opens for them.
                if (SelectedPartyLookup != null && SelectedPartyLookup.Id > 0)
                {
                    // Maps the entity name to the ids to audit, here only the selected one, e.g. {
                    // "PartyLookup": [42] } for Id 42.
                    Dictionary<string, List<long>> entitysToShow = new Dictionary<string, List<long>> { { "PartyLookup", new List<long> { SelectedPartyLookup.Id } } };

                    NavigationController.ShowAuditWindow(entitysToShow, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// The bool carried by the Closing event is ignored; every Closing notification saves the
        /// selected record.
        /// </summary>
        private void Closing(bool value)
        {
            Save();
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        //*******************Begin GLNumbers code generator

        private ObservableCollection<GLNumber> _GLNumbers;

        public ObservableCollection<GLNumber> GLNumbers
        {
            get
            {
                // Loaded from the service on the first read and cached. Assigning null through the
                // setter makes the next read load it again; the other list properties follow the
                // same pattern.
                return _GLNumbers = _GLNumbers ?? new ObservableCollection<GLNumber>(ServiceAgent.ServiceLocator.GLNumberService.GetAll());
            }
            set
            {
                _GLNumbers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
            }
        }

        //*******************End GLNumbers code generator

        //*******************Begin PartyLookup code generator
        private PartyLookup _selectedPartyLookup;
        public PartyLookup SelectedPartyLookup
        {
            get
            {
                // When nothing is selected yet, the first row of PartyLookups (sorted by
                // PartyName) becomes the selection, so once the list has rows this getter does not
                // return null unless null was assigned and the list is empty.
                if (_selectedPartyLookup == null && PartyLookups != null && PartyLookups.Count > 0)
                {
                    _selectedPartyLookup = PartyLookups[0];
                }
                return _selectedPartyLookup;
            }
            set
            {
                _selectedPartyLookup = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedPartyLookup"));
                if (value != null)
                {
                    // The view is fetched through PartyLookupsView.GetInstance on every non-null
                    // assignment so its grid scrolls to the new selection; null assignments skip
                    // the scroll.
                    PartyLookupsView.GetInstance().PartyLookupsGrid.ScrollIntoView(value);
                }
            }
        }

        private ObservableCollection<PartyLookup> _PartyLookups;

        public ObservableCollection<PartyLookup> PartyLookups
        {
            get
            {
                // Rows come from GetAllAndUpdateDBCopy and are ordered by PartyName before
                // wrapping, so index 0 is the alphabetically first party.
                return _PartyLookups = _PartyLookups ?? new ObservableCollection<PartyLookup>(ServiceAgent.ServiceLocator.PartyLookupService.GetAllAndUpdateDBCopy().OrderBy(t => t.PartyName));
            }
            set
            {
                _PartyLookups = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartyLookups"));
            }
        }
        //*******************End PartyLookup code generator


        // Users

        private ObservableCollection<User> _users;

        public ObservableCollection<User> Users
        {
            get
            {
                return _users = _users ?? new ObservableCollection<User>(ServiceLocator.UserService.GetAll());
            }
            set
            {
                _users = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Users"));
            }
        }

        //Party Types


        private ObservableCollection<PartyType> _partyTypes;

        public ObservableCollection<PartyType> PartyTypes
        {
            get
            {
                // Party types are ordered by Description before they are cached.
                return _partyTypes = _partyTypes ?? new ObservableCollection<PartyType>(ServiceLocator.PartyTypeService.GetAll().OrderBy(t => t.Description));
            }
            set
            {
                _partyTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("PartyTypes"));
            }
        }

        //States    

        private ObservableCollection<string> _states;

        public ObservableCollection<string> States
        {
            get
            {
                // States come from Singleton.GetStates already as an ObservableCollection and are
                // cached like the other lists.
                return _states = _states ?? Singleton.GetStates();
            }
            set
            {
                _states = value;
                PropertyChanged(this, new PropertyChangedEventArgs("States"));
            }
        }

        //Countries    

        private ObservableCollection<Country> _countries;

        public ObservableCollection<Country> Countries
        {
            get
            {
                return _countries = _countries ?? new ObservableCollection<Country>(Country.GetCountries());
            }
            set
            {
                _countries = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Countries"));
            }
        }

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        private void Save()

        {
            // Save returns without writing when no user is logged in, while a delete is running,
            // or when there is no selected record (through the getter, the last case means the
            // list is empty).
            if (!Singleton.LoggedIn)
            {
                return;
            }
            if (_deleting)
            {
                return;
            }
            if (SelectedPartyLookup == null)
            {
                return;
            }

            TraceLogging.LogInfo("Save PartyLookup - Start " + SelectedPartyLookup);
            //save
            ServiceAgent.ServiceLocator.PartyLookupService.ModifyAndUpdateDBCopy(SelectedPartyLookup);

            TraceLogging.LogInfo("Save PartyLookup - End");
            // Singleton's party lookups are cleared after each write that gets this far.
            Singleton.ClearPartyLookups();

        }

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        private void Duplicate()
        {
            // Saves first so that edits to the current record are written before it is copied.
            Save();
            if (SelectedPartyLookup == null)
            {
                return;
            }
            PartyLookup partyLookup = SelectedPartyLookup.CopyWithoutIDs();
            // Marks the copy by appending to its code, e.g. "ABC" becomes "ABCCopy"; duplicating
            // the copy gives "ABCCopyCopy".
            partyLookup.Code += "Copy";
            ServiceAgent.ServiceLocator.PartyLookupService.Add(partyLookup);
            // The copy is stored through the service before it is added to the list; selecting it
            // last scrolls the grid to a row that already exists.
            PartyLookups.Add(partyLookup);
            SelectedPartyLookup = partyLookup;
        }
        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        private void Add()
        {
            // The current record is saved before the new one, whose code starts as "new", is
            // stored and selected.
            Save();
            PartyLookup partyLookup = PartyLookup.CreateNew();
            partyLookup.Code = "new";
            ServiceAgent.ServiceLocator.PartyLookupService.Add(partyLookup);
            PartyLookups.Add(partyLookup);
            SelectedPartyLookup = partyLookup;
        }

        private bool _deleting;

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        private void Delete()
        {
            if (SelectedPartyLookup == null)
            {
                return;
            }
            // Only an explicit No cancels; any other result from the message box goes on with the
            // delete.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedPartyLookup.PartyName + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // The flag covers both the service delete and the list removal and is reset in
                // finally even if either throws, so any Save arriving in between returns without
                // writing.
                _deleting = true;
                ServiceAgent.ServiceLocator.PartyLookupService.Delete(SelectedPartyLookup);
                PartyLookups.Remove(SelectedPartyLookup);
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
            // Each navigation command saves the selected record before leaving the screen.
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Admin);
        }

        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }
        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Home);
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
            NavigationController.NavigateToWorkspace(Views.Workspace.CurrentCase);
        }

        public ICommand ViewAuctionScreenCommand
        {
            get { return new SimpleDelegateCommand(ViewAuctionScreen); }
        }
        public void ViewAuctionScreen()
        {
            Save();
            NavigationController.NavigateToWorkspace(Views.Workspace.Auction);
        }

        /// <summary>
        /// Computed from NavigationController on each read; no change notification is raised for it
        /// here.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get { return NavigationController.CurrentCaseLoaded ? Visibility.Visible : Visibility.Collapsed; }
        }

        #region Property Changed Stuff
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }

}
