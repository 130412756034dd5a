/*
 * Edits party types in an admin screen that shows them in a grid. The list is fetched once from
 * PartyTypeService, sorted by Code, and its first entry is selected when nothing else is. Save
 * writes the selected record back and flags the current case for reloading. It runs when the
 * selection moves to another record, on the Closing event, before Add and Duplicate, and before
 * each navigation command. OpenCurrentCase reads that reload flag to decide whether to show the
 * busy state, and _deleting keeps Save idle while a record is removed.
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
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{
	public class PartyTypesViewModel : ViewModelBase, INotifyPropertyChanged
	{
		private bool _isBusy;
		private PartyType _selectedPartyType;
		private ObservableCollection<PartyType> _PartyTypes;
		private ObservableCollection<User> _users;
		/// <summary>
		/// True only while Delete runs; Save returns at once while it is set.
		/// </summary>
		private bool _deleting;

		public event PropertyChangedEventHandler PropertyChanged;

		public PartyTypesViewModel()
		{
			if (NavigationController.IsInDesignMode)
				return;
			SubScribeToEvents();
		}

        /// <summary>
        /// The constructor registers this and UnSubscribeToEvents removes it, so both must pass the
        /// same Closing method for the handler to be detached.
        /// </summary>
        private void SubScribeToEvents()
        {
            GetEvent<Closing>().Subscribe(Closing);
        }
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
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
                // Only records with a positive Id open the audit window, which gets one entry
                // keyed "PartyType" holding that single Id.
                if (SelectedPartyType != null && SelectedPartyType.Id > 0)
                {
                    var data = new Dictionary<string, List<Int64>> { { "PartyType", new List<Int64> { SelectedPartyType.Id } } };
                    NavigationController.ShowAuditWindow(data, "Audits");
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void Closing(Boolean value)
        {
            Save();
        }

		public Boolean IsBusy
		{
			get
			{
				return _isBusy;
			}
			set
			{
				_isBusy = value;
				PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
			}
		}

        public PartyType SelectedPartyType
		{
			get
			{
				// When nothing is selected, the first sorted item is chosen, so reading this
				// property can trigger the service load of PartyTypes.
				if (_selectedPartyType == null && PartyTypes != null && PartyTypes.Count > 0)
					_selectedPartyType = PartyTypes[0];
				return _selectedPartyType;
			}
			set
			{
				// The outgoing record is saved before the field changes, because Save reads
				// SelectedPartyType. Reselecting the same object, or selecting when nothing was
				// selected, saves nothing.
				if (_selectedPartyType != null && !ReferenceEquals(_selectedPartyType, value))
					Save();
				_selectedPartyType = value;
				PropertyChanged(this, new PropertyChangedEventArgs("SelectedPartyType"));
				if (value != null)
					PartyTypesView.GetInstance().PartyTypesGrid.ScrollIntoView(value);
			}
		}

        public ObservableCollection<PartyType> PartyTypes
		{
			get {
				// Fetched once; afterwards the list changes only through Add, Duplicate, Delete or
				// assigning this property.
				if (_PartyTypes == null)
					_PartyTypes = new ObservableCollection<PartyType>(ServiceLocator.PartyTypeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
				return _PartyTypes;
			}
			set
			{
				_PartyTypes = value;
				PropertyChanged(this, new PropertyChangedEventArgs("PartyTypes"));
			}
		}

		public ObservableCollection<User> Users
		{
			get {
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

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

		private void Save()
		{
			// Returns without writing when no user is logged in, while Delete runs, or when there
			// is no selection.
			if(!Singleton.LoggedIn)
				return;
			if (_deleting) // we are deleting record, so no need to save
				return;
			if (SelectedPartyType == null)
				return;
			TraceLogging.LogInfo("Save PartyType - Start " + SelectedPartyType);
            ServiceLocator.PartyTypeService.ModifyAndUpdateDBCopy(SelectedPartyType);
			Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save PartyType - End");
		}

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

		private void Duplicate()
		{
			Save();

			if (SelectedPartyType == null)
				return;

			// IDs are cleared so the service stores a new record. Code "ABC" becomes "ABCCopy",
			// and a null Description becomes "Copy" under C# string concatenation.
			PartyType newItem = SelectedPartyType.CopyWithoutIDs();
			newItem.Code = newItem.Code + "Copy";
			newItem.Description = newItem.Description + "Copy";
			ServiceLocator.PartyTypeService.Add(newItem);
			PartyTypes.Add(newItem);
			SelectedPartyType = newItem;
		}

		public ICommand AddCommand
		{
			get { return new SimpleDelegateCommand(Add); }
		}

		private void Add()
		{
			Save();

            PartyType newItem = new PartyType();
			newItem.Code = "new";
			newItem.Active = true;
			newItem.AddWithNewCase = false;
			newItem.DefaultCertifiedMail = false;
			newItem.DefaultRegularMail = false;
			ServiceLocator.PartyTypeService.Add(newItem);
            PartyTypes.Add(newItem);
			// Selecting the new item runs the setter, which saves the previously selected record
			// before switching.
			SelectedPartyType = newItem;
		}

		public ICommand DeleteCommand
		{
			get { return new SimpleDelegateCommand(Delete); }
		}

		private void Delete()
		{
			if (SelectedPartyType == null)
				return;

			if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedPartyType.Code + "?", 
				"Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
				return;

			try
			{
				// Removing the item from the bound list can change the selection, and the setter
				// would then save the record just deleted. The flag stops that and is cleared in
				// finally even if the service throws.
				_deleting = true;
				ServiceLocator.PartyTypeService.Delete(SelectedPartyType);
				PartyTypes.Remove(SelectedPartyType);
			}
			finally
			{
				_deleting = false;
			}
		}

		#region Navigation Commands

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
            try
            {
                Save();
			    // Save has just set this flag whenever it stored a record, so the busy state shows
			    // in that case; finally clears it after navigation.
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
		/// Queues an empty delegate at Background priority and waits for it, so pending
		/// higher-priority dispatcher work, such as drawing the busy state, runs first.
		/// </summary>
		public static void DoEvents()
		{
			System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
				new System.Threading.ThreadStart(() => { }));
		}

		#endregion

		#region Menu, Help, User Management & LogOut

		/// <summary>
		/// Read on demand from NavigationController; no change notification is raised for it.
		/// </summary>
		public Visibility CurrentCaseLoaded
		{
			get
			{
				if (NavigationController.CurrentCaseLoaded)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		#endregion
	}
}
