/*
 * View model for an admin screen that edits approval levels. It loads levels, users and check
 * request types from the service locator the first time each list is read, and offers commands to
 * add, duplicate, delete and save a level and to leave the screen. Save writes only the currently
 * selected level. The four navigation commands and the Closing event each call Save first, so
 * edits to the selected level are stored before the screen changes. Lists of font names, colors,
 * text directions and page sides are built once, on first read, for the view's pickers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.WPF.ClientServices;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;
using TaxDeed.Application.Custom;
using DP = Microsoft.Practices.Prism.Regions.RegionManager;
using Unity;


namespace TaxDeed.WPF.ViewModels.Admin
{
	public class ApprovalLevelViewModel : ViewModelBase, INotifyPropertyChanged
	{
		#region Private Fields

		private Boolean _isBusy;
		private ApprovalLevel _selectedApprovalLevel;
		/// <summary>
		/// Backing field for ApprovalLevels.
		/// </summary>
		private ObservableCollection<ApprovalLevel> _Statuss;
		private ObservableCollection<User> _users;
		private ObservableCollection<CheckRequestType> _checkRequestTypes;
		/// <summary>
		/// True only while Delete runs, so that any Save called in that time returns without
		/// writing.
		/// </summary>
		private bool _deleting;

		private List<String> _fontNames;
		private List<String> _textColors;
		private List<String> _textDirections;
		private List<String> _pageSides;

		#endregion

		#region Public Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Constructors
		public ApprovalLevelViewModel()
		{
			// In the designer, no Closing subscription is made, so Save is never triggered there.
			if (!NavigationController.IsInDesignMode)
			{
				SubScribeToEvents();
			}
		}

		private void SubScribeToEvents()
		{
			// When the Closing event is published, Save runs and the selected level's pending
			// edits are written.
			GetEvent<Closing>().Subscribe(Closing);
		}


		/// <summary>
		/// Removes the handler added in the constructor.
		/// </summary>
		public override void UnSubscribeToEvents()
		{
			GetEvent<Closing>().Unsubscribe(Closing);
		}

		#endregion

		#region Commands

		public ICommand ShowAuditsCommand
		{
			get { return new DelegateCommand(ShowAudits); }
		}

		private void ShowAudits()
		{
			try
			{
				IsBusy = true;
				// Runs only when a level with a positive Id is selected. The audit window gets a
				// one-entry map from the table name "ApprovalLevel" to that Id.
				if (SelectedApprovalLevel != null && SelectedApprovalLevel.Id > 0)
				{
					var tables = new Dictionary<string, List<Int64>> { { "ApprovalLevel", new List<long> { SelectedApprovalLevel.Id } } };
					NavigationController.ShowAuditWindow(tables, "Audits");
				}
			}
			finally
			{
				// The finally block resets the busy flag even if opening the window throws.
				IsBusy = false;
			}
		}

		void Closing(bool value)
		{
			Save();
		}

		public Boolean IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
			}
		}

		public ApprovalLevel SelectedApprovalLevel
		{
			get
			{
				// When nothing is selected, reading this selects the first level. That read can
				// also trigger the first load of ApprovalLevels, so Save can act on the first
				// level even if the user never picked one.
				if (_selectedApprovalLevel == null && ApprovalLevels != null && ApprovalLevels.Count > 0)
					_selectedApprovalLevel = ApprovalLevels[0];
				return _selectedApprovalLevel;
			}
			set
			{
				_selectedApprovalLevel = value;
				PropertyChanged(this, new PropertyChangedEventArgs("SelectedApprovalLevel"));
				if (value != null)
				{
					// Scrolls the view's grid so the newly selected level is visible.
					ApprovalLevelView.GetInstance().ApprovalLevelsGrid.ScrollIntoView(value);
				}
			}
		}

		public ObservableCollection<ApprovalLevel> ApprovalLevels
		{
			get
			{
				if (_Statuss == null)
				{
					// On the first read, all levels are fetched and sorted by rank, with a null
					// rank counted as 0, and then by description. For example, ranks null, 2 and 1
					// come out as null, 1, 2.
					_Statuss = new ObservableCollection<ApprovalLevel>(ServiceLocator.ApprovalLevelService.GetAllAndUpdateDBCopy().OrderBy(t => t.ApprovalRank.GetValueOrDefault()).ThenBy(t => t.Description));
				}
				return _Statuss;
			}
			set
			{
				_Statuss = value;
				PropertyChanged(this, new PropertyChangedEventArgs("ApprovalLevels"));
			}
		}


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
				PropertyChanged(this, new PropertyChangedEventArgs("Users"));
			}
		}



		public ObservableCollection<CheckRequestType> CheckRequestTypes
		{
			get
			{
				if (_checkRequestTypes == null)
				{
					_checkRequestTypes = new ObservableCollection<CheckRequestType>(ServiceLocator.CheckRequestTypeService.GetAll().OrderBy(t => t.Description));
				}
				return _checkRequestTypes;
			}
			set
			{
				_checkRequestTypes = value;
				PropertyChanged(this, new PropertyChangedEventArgs("CheckRequestTypes"));
			}
		}

		public ICommand SaveCommand { get { return new SimpleDelegateCommand(Save); } }

		private void Save()
		{
			// Save writes nothing if no user is logged in, if a delete is in progress, or if no
			// level is selected.
			if (!Singleton.LoggedIn)
				return;

			if (_deleting)
				return;

			if (SelectedApprovalLevel == null)
				return;

			TraceLogging.LogInfo("Save ApprovalLevel - Start " + SelectedApprovalLevel);
			ServiceLocator.ApprovalLevelService.ModifyAndUpdateDBCopy(SelectedApprovalLevel);
			// After every write, the image cache is cleared.
			ImageManagementService.ClearCache();
			TraceLogging.LogInfo("Save ApprovalLevel - End");
		}
		public ICommand DuplicateCommand { get { return new DelegateCommand(Duplicate); } }

		/// <summary>
		/// The current level is saved before it is copied, so the copy holds its latest values. The
		/// copy is added through the service, then to the list, then selected.
		/// </summary>
		private void Duplicate()
		{
			Save();

			if (SelectedApprovalLevel == null)
				return;

			var newApprovalLevel = SelectedApprovalLevel.CopyWithoutIDs();
			// For example, the code "L1" becomes "L1Copy".
			newApprovalLevel.Code += "Copy";
			ServiceLocator.ApprovalLevelService.Add(newApprovalLevel);
			ApprovalLevels.Add(newApprovalLevel);
			SelectedApprovalLevel = newApprovalLevel;
		}

		public ICommand AddCommand { get { return new SimpleDelegateCommand(Add); } }

		private void Add()
		{
			// Saves the current level before a blank level with code "new" is created, stored and
			// selected.
			Save();

			var newApprovalLevel = ApprovalLevel.CreateNew();
			newApprovalLevel.Code = "new";
			ServiceLocator.ApprovalLevelService.Add(newApprovalLevel);
			ApprovalLevels.Add(newApprovalLevel);
			SelectedApprovalLevel = newApprovalLevel;
		}
		public ICommand DeleteCommand { get { return new SimpleDelegateCommand(Delete); } }

		private void Delete()
		{
			if (SelectedApprovalLevel == null)
				return;

			// The delete is cancelled only when the user answers No.
			if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedApprovalLevel.Code + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
				return;

			try
			{
				// The flag is set before the service delete and cleared in the finally block, even
				// if the delete throws.
				_deleting = true;
				ServiceLocator.ApprovalLevelService.Delete(SelectedApprovalLevel);
				ApprovalLevels.Remove(SelectedApprovalLevel);
			}
			finally
			{
				_deleting = false;
			}
		}

		public ICommand ViewAdminCommand { get { return new SimpleDelegateCommand(ViewAdmin); } }

		private void ViewAdmin()
		{
			Save();
			NavigationController.NavigateToWorkspace(Workspace.Admin);
		}

		public ICommand ShowHomeCommand { get { return new SimpleDelegateCommand(ShowHome); } }
		public void ShowHome()
		{
			Save();
			NavigationController.NavigateToWorkspace(Workspace.Home);
		}

		public ICommand ShowMenuCommand { get { return new SimpleDelegateCommand(ShowMenu); } }
		public void ShowMenu()
		{
			Save();
			NavigationController.ShowNavigationMenu();
		}

		public ICommand OpenCurrentCaseCommand { get { return new SimpleDelegateCommand(OpenCurrentCase); } }
		public void OpenCurrentCase()
		{
			Save();
			NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
		}

		public Visibility CurrentCaseLoaded
		{
			get
			{
				// Visible when a case is loaded, and Collapsed otherwise.
				return (NavigationController.CurrentCaseLoaded) ? Visibility.Visible : Visibility.Collapsed;
			}
		}


		public List<String> FontNames
		{
			get
			{
				if (_fontNames == null)
				{
					// Reads the names of installed font families through System.Drawing once and
					// caches them.
					_fontNames = new InstalledFontCollection().Families.Select(x => x.Name).ToList();
				}
				return _fontNames;
			}
		}

		public List<String> TextColors
		{
			get
			{
				if (_textColors == null)
				{
					_textColors = new List<String> { "Black", "Red", "Orange", "Yellow", "Green", "Blue", "Indigo", "Violet" };
				}
				return _textColors;
			}
		}



		public List<String> TextDirections
		{
			get
			{
				if (_textDirections == null)
				{
					// One string per TextDirection value, built once.
					_textDirections = ((IEnumerable<TextDirection>)Enum.GetValues(typeof(TextDirection))).Select(x => x.ToString()).ToList();
				}
				return _textDirections;
			}
		}


		public List<String> PageSides
		{
			get
			{
				if (_pageSides == null)
				{
					_pageSides = ((IEnumerable<PageSide>)Enum.GetValues(typeof(PageSide))).Select(x => x.ToString()).ToList();
				}
				return _pageSides;
			}
		}
		#endregion

	}
}
