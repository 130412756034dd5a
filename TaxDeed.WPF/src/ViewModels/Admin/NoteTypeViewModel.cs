/*
 * Backs an admin screen for editing note types: a note type list loaded on first use and sorted by
 * code, a current selection, and commands to add, duplicate, delete, save, view audits and
 * navigate away. The navigation commands, Add, Duplicate and the Closing event all call Save
 * first, so pending edits to the selected note type are written before the screen changes. Save
 * does nothing when no user is logged in, while a delete is running, or when nothing is selected.
 * The constructor subscribes to Closing unless in design mode, and UnSubscribeToEvents removes
 * that handler.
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
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using TaxDeed.WPF.Views.Admin;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class NoteTypeViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Busy Indicator

        /// <summary>
        /// Backs IsBusy; ShowAudits sets it to true and resets it in a finally block.
        /// </summary>
        private bool _isBusy;

        #endregion Busy Indicator

        private NoteType _selectedNoteType;
        /// <summary>
        /// Cache for NoteTypes; stays null until the getter first reads it.
        /// </summary>
        private ObservableCollection<NoteType> _Statuss;
        private ObservableCollection<User> _users;
        /// <summary>
        /// True only inside Delete's try block, so any Save call made during the delete returns
        /// without writing.
        /// </summary>
        private bool _deleting;

        public event PropertyChangedEventHandler PropertyChanged;

        public NoteTypeViewModel()
        {
            // In the designer no Closing handler is attached, so UnSubscribeToEvents has nothing
            // to remove.
            if (NavigationController.IsInDesignMode)
                return;
            SubScribeToEvents();
        }

        private void SubScribeToEvents()
        {
            // On Closing the selection is saved, so edits are kept when the screen closes.
            GetEvent<Closing>().Subscribe(Closing);
        }

        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        public ICommand ShowAuditsCommand
        {
            // Each read builds a new command object wrapping ShowAudits.
            get { return new DelegateCommand(ShowAudits); }
        }

        private void ShowAudits()
        {
            try
            {
                IsBusy = true;

                // Only a selection with a positive Id opens the audit window; the map sends a
                // single "NoteType" key holding that one Id.
                if (SelectedNoteType != null && SelectedNoteType.Id > 0)
                {
                    var map = new Dictionary<string, List<long>> { { "NoteType", new List<long> { SelectedNoteType.Id } } };
                    NavigationController.ShowAuditWindow(map, "Audits");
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

        public bool IsBusy
        {
            get { return _isBusy; }

            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        public NoteType SelectedNoteType
        {
            get
            {
                // Reading this when nothing is selected picks the first item, which may trigger
                // the first NoteTypes load; an empty list leaves it null.
                if (_selectedNoteType == null)
                {
                    if (NoteTypes != null && NoteTypes.Count > 0)
                    {
                        _selectedNoteType = NoteTypes[0];
                    }
                }
                return _selectedNoteType;
            }

            set
            {
                _selectedNoteType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedNoteType"));
                if (value != null)
                {
                    // Scrolls the grid of the shared view instance to the new item; assigning null
                    // skips the scroll.
                    NoteTypeView.GetInstance().NoteTypesGrid.ScrollIntoView(value);
                }
            }
        }

        public ObservableCollection<NoteType> NoteTypes
        {
            get
            {
                if (_Statuss == null)
                {
                    // The first read loads all note types from the service, ordered by Code
                    // ascending; later reads reuse this collection until the setter replaces it.
                    _Statuss = new ObservableCollection<NoteType>(ServiceLocator.NoteTypeService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                }
                return _Statuss;
            }

            set
            {
                _Statuss = value;
                PropertyChanged(this, new PropertyChangedEventArgs("NoteTypes"));
            }
        }

        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Users are fetched once on first read and cached like NoteTypes.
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

        #region SaveCommand

        public ICommand SaveCommand
        {
            get { return new SimpleDelegateCommand(Save); }
        }

        private void Save()
        {
            // Each guard returns silently, so callers such as the navigation commands go on
            // regardless.
            if (!Singleton.LoggedIn)
                return;

            if (_deleting)
                return;

            if (SelectedNoteType == null)
                return;
            TraceLogging.LogInfo("Save NoteType - Start " + SelectedNoteType);
            // Writes the selected note type, with its current edits, through the service.
            ServiceLocator.NoteTypeService.ModifyAndUpdateDBCopy(SelectedNoteType);
            TraceLogging.LogInfo("Save NoteType - End");
        }

        #endregion SaveCommand

        #region DuplicateCommand

        public ICommand DuplicateCommand
        {
            get { return new DelegateCommand(Duplicate); }
        }

        /// <summary>
        /// Create a copy of selected item
        /// </summary>
        private void Duplicate()
        {
            // Saves the original first so its edits are stored before it is copied.
            Save();

            if (SelectedNoteType == null)
                return;

            var notetype = SelectedNoteType.CopyWithoutIDs();
            // The copy keeps the original's fields but gets a distinct code, e.g. "LIEN" becomes
            // "LIENCopy".
            notetype.Code += "Copy";

            // The service add comes before the list add; assigning the selection then raises
            // change notice and scrolls the grid to the new row.
            ServiceLocator.NoteTypeService.Add(notetype);
            NoteTypes.Add(notetype);

            SelectedNoteType = notetype;
        }

        #endregion DuplicateCommand

        #region AddCommand

        public ICommand AddCommand
        {
            get { return new SimpleDelegateCommand(Add); }
        }

        /// <summary>
        /// Create a new item
        /// </summary>
        private void Add()
        {
            Save();

            // A new note type starts with code "new" and both alert flags off.
            var notetype = new NoteType();

            notetype.Code = "new";
            notetype.AddWithNewCase = false;
            notetype.AlertOnOpenCase = false;

            ServiceLocator.NoteTypeService.Add(notetype);
            NoteTypes.Add(notetype);

            SelectedNoteType = notetype;
        }

        #endregion AddCommand

        #region DeleteCommand

        public ICommand DeleteCommand
        {
            get { return new SimpleDelegateCommand(Delete); }
        }

        /// <summary>
        /// Delete an item
        /// </summary>
        private void Delete()
        {
            if (SelectedNoteType == null)
                return;

            // Only a No answer cancels; any other result goes ahead with the delete.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedNoteType.Code + "?", "Confirm Delete",
                GenericMessageBoxButton.YesNo, null) == GenericMessageBoxResult.No)
            {
                return;
            }

            try
            {
                // The flag is set before the service delete and the list removal, and finally
                // clears it even if either throws.
                _deleting = true;
                ServiceLocator.NoteTypeService.Delete(SelectedNoteType);
                NoteTypes.Remove(SelectedNoteType);
            }
            finally
            {
                _deleting = false;
            }
        }

        #endregion DeleteCommand


        #region ViewAdminCommand

        public ICommand ViewAdminCommand
        {
            get { return new SimpleDelegateCommand(ViewAdmin); }
        }

        private void ViewAdmin()
        {
            // Saves before switching workspace; the ShowHome, ShowMenu and OpenCurrentCase methods
            // follow the same save-then-navigate order.
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Admin);
        }

        #endregion ViewAdminCommand

        #region ViewHomeCommand

        public ICommand ShowHomeCommand
        {
            get { return new SimpleDelegateCommand(ShowHome); }
        }

        public void ShowHome()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }

        #endregion ViewHomeCommand

        #region ShowMenuCommand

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

        public ICommand OpenCurrentCaseCommand
        {
            get { return new SimpleDelegateCommand(OpenCurrentCase); }
        }

        public void OpenCurrentCase()
        {
            Save();
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }

        #endregion OpenCurrentCaseCommand

        #region CurrentCaseLoaded

        public Visibility CurrentCaseLoaded
        {
            get
            {
                // Bindable visibility: Collapsed when no current case is loaded, Visible
                // otherwise.
                return !NavigationController.CurrentCaseLoaded ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion CurrentCaseLoaded

        public String NoteTypeAlertLabel
        {
            // Builds the label from the configured case label, e.g. "Case" gives "Alert When Open
            // Case".
            get { return String.Format("Alert When Open {0}", Singleton.Setting.CaseLabel); }
        }
    }
}
