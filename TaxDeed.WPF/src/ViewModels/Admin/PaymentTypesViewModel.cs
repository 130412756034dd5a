/*
 * Edits payment types in an admin screen that shows them in a grid. The payment types are fetched
 * once from PaymentTypeService and sorted by Code. The users, GL numbers and endorsements lookup
 * lists are each fetched once on first read. Save writes the selected record back, refreshes
 * FeeCalculationService and flags the current case for reloading. It runs on SaveCommand, the
 * Closing event, before Add and Duplicate, and before each navigation command. Changing the
 * selection never saves by itself, and the _deleting flag keeps Save idle while a record is
 * removed.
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
	public class PaymentTypesViewModel : ViewModelBase, INotifyPropertyChanged
	{
		private bool _isBusy;
		private PaymentType _selectedPaymentType;
		private ObservableCollection<PaymentType> _PaymentTypes;
		private ObservableCollection<User> _users;
		private ObservableCollection<GLNumber> _GLNumbers;
		private ObservableCollection<Endorsement> _Endorsements;
		/// <summary>
		/// True only while Delete runs; Save returns at once while it is set.
		/// </summary>
		private bool _deleting;

		public event PropertyChangedEventHandler PropertyChanged;

		public PaymentTypesViewModel()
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
                // keyed "PaymentType" holding that single Id.
                if (SelectedPaymentType != null && SelectedPaymentType.Id > 0)
                {
                    var data = new Dictionary<string, List<Int64>> { { "PaymentType", new List<Int64> { SelectedPaymentType.Id } } };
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

        public PaymentType SelectedPaymentType
		{
			get
			{
				// When nothing is selected, the first sorted item is chosen, so reading this
				// property can trigger the service load of PaymentTypes.
				if (_selectedPaymentType == null && PaymentTypes != null && PaymentTypes.Count > 0)
					_selectedPaymentType = PaymentTypes[0];
				return _selectedPaymentType;
			}
			set
			{
				// No Save happens here. Edits to a record are stored only if a Save caller runs
				// while that record is still selected; switching to another row first leaves them
				// unsaved by this class.
				_selectedPaymentType = value;
				PropertyChanged(this, new PropertyChangedEventArgs("SelectedPaymentType"));
				// Scrolls the grid of the shared view instance so items appended by Add or
				// Duplicate come into view.
				if (value != null)
					PaymentTypesView.GetInstance().PaymentTypesGrid.ScrollIntoView(value);
			}
		}

        public ObservableCollection<PaymentType> PaymentTypes
		{
			get {
				// Fetched once; afterwards the list changes only through Add, Duplicate, Delete or
				// assigning this property.
				if (_PaymentTypes == null)
					_PaymentTypes = new ObservableCollection<PaymentType>(ServiceLocator.PaymentTypeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
				return _PaymentTypes;
			}
			set
			{
				_PaymentTypes = value;
				PropertyChanged(this, new PropertyChangedEventArgs("PaymentTypes"));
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

		public ObservableCollection<GLNumber> GLNumbers
		{
			get {
				// Kept unsorted in service order and never refetched, unlike PaymentTypes, which
				// is sorted by Code.
				if (_GLNumbers == null)
					_GLNumbers = new ObservableCollection<GLNumber>(ServiceLocator.GLNumberService.GetAll());
				return _GLNumbers;
			}
			set
			{
				_GLNumbers = value;
				PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
			}
		}

		public ObservableCollection<Endorsement> Endorsements
		{
			get {
				if (_Endorsements == null)
					_Endorsements = new ObservableCollection<Endorsement>(ServiceLocator.EndorsementService.GetAll());
				return _Endorsements;
			}
			set
			{
				_Endorsements = value;
				PropertyChanged(this, new PropertyChangedEventArgs("Endorsements"));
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
			if (SelectedPaymentType == null)
				return;
			TraceLogging.LogInfo("Save PaymentType - Start " + SelectedPaymentType);
            ServiceLocator.PaymentTypeService.ModifyAndUpdateDBCopy(SelectedPaymentType);
            // Runs after every modify call that Save makes, before the case is flagged for
            // reloading.
            ServiceLocator.FeeCalculationService.Refresh();
			Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save PaymentType - End");
		}

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

		private void Duplicate()
		{
			Save();

			if (SelectedPaymentType == null)
				return;

			// IDs are cleared so the service stores a new record. Code "ABC" becomes "ABCCopy",
			// and a null Description becomes "Copy" under C# string concatenation.
			PaymentType newItem = SelectedPaymentType.CopyWithoutIDs();
			newItem.Code = newItem.Code + "Copy";
			newItem.Description = newItem.Description + "Copy";
			ServiceLocator.PaymentTypeService.Add(newItem);
			PaymentTypes.Add(newItem);
			SelectedPaymentType = newItem;
		}

		public ICommand AddCommand
		{
			get { return new SimpleDelegateCommand(Add); }
		}

		private void Add()
		{
			Save();

            PaymentType newItem = new PaymentType();
			newItem.Code = "new";
			newItem.Active = true;
			newItem.OnlineAuctionSkip = false;
			// The new record is stored through the service before it joins the list; selecting it
			// then scrolls it into view without saving anything.
			ServiceLocator.PaymentTypeService.Add(newItem);
            PaymentTypes.Add(newItem);
			SelectedPaymentType = newItem;
		}

		public ICommand DeleteCommand
		{
			get { return new SimpleDelegateCommand(Delete); }
		}

		private void Delete()
		{
			if (SelectedPaymentType == null)
				return;

			// Any answer other than No continues with the delete.
			if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedPaymentType.Code + "?", 
				"Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
				return;

			try
			{
				// Save is blocked for the whole delete; finally clears the flag even if the
				// service throws.
				_deleting = true;
				ServiceLocator.PaymentTypeService.Delete(SelectedPaymentType);
				PaymentTypes.Remove(SelectedPaymentType);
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
