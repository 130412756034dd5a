/*
 * Backs an admin screen for editing GL number records. The list is loaded lazily from the GL
 * number service, sorted by Code, and the first row becomes the selection when none is set. Edits
 * to the selected row are written back by Save, which runs before add, duplicate, each navigation
 * and on a Closing event. The _deleting flag stops Save from running while a delete is in
 * progress. Each save also sets Singleton.NeedToReloadCase, which OpenCurrentCase reads to decide
 * whether to show a busy state before it navigates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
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
    public class GLNumbersViewModel : ViewModelBase, INotifyPropertyChanged
    {

        #region CONSTRUCTOR and Event Handlers

        public GLNumbersViewModel()
        {
            // In the designer no subscription is made, so this instance never receives Closing.
            if (NavigationController.IsInDesignMode) return;

            SubScribeToEvents();
        }

        private void SubScribeToEvents()
        {
            // A Closing event saves the selected row; UnSubscribeToEvents removes this same
            // handler.
            GetEvent<Closing>().Subscribe(Closing);
        }

        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
        }

        #endregion

        /// <summary>
        /// Each read of the property builds a new DelegateCommand.
        /// </summary>
        public ICommand ShowAuditsCommand => new DelegateCommand(ShowAudits);

        private void ShowAudits()
        {
            try
            {
                IsBusy = true;

                // Rows whose Id is 0 or less are skipped, so the audit window opens only for
                // records with a positive Id.
                if (SelectedGLNumber != null && SelectedGLNumber.Id > 0)
                {
                    // The key names the entity type, and the list carries the single selected Id.
                    var idDictionary = new Dictionary<string, List<Int64>>
                    {
                        {"GLNumber", new List<Int64> { SelectedGLNumber.Id }}
                    };
                    NavigationController.ShowAuditWindow(idDictionary, "Audits");
                }
            }
            finally
            {
                // Runs even if ShowAuditWindow throws, so the busy state is always cleared.
                IsBusy = false;
            }
        }

        private void Closing(Boolean value)
        {
            Save();
        }

        private Boolean _isBusy;
        public Boolean IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        private GLNumber _selectedGLNumber;
        public GLNumber SelectedGLNumber
        {
            get
            {
                // When nothing is selected, reading this picks the first row and keeps it. For
                // example, with rows [A, B] it returns A. This read can trigger the first
                // GLNumbers load.
                if (_selectedGLNumber == null
                    && GLNumbers != null
                    && GLNumbers.Count > 0)
                {
                    _selectedGLNumber = GLNumbers[0];
                }
                return _selectedGLNumber;
            }
            set
            {
                _selectedGLNumber = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedGLNumber"));
                // Keeps the view's grid scrolled to the row just selected, through the view's
                // shared instance.
                if (value != null) { GLNumbersView.GetInstance().GLNumbersGrid.ScrollIntoView(value); }
            }
        }

        private ObservableCollection<GLNumber> _GLNumbers;
        public ObservableCollection<GLNumber> GLNumbers
        {
            get
            {
                // The service is called only on the first read. After that the cached collection
                // is returned until the setter replaces it.
                if (_GLNumbers == null)
                {
                    _GLNumbers = new ObservableCollection<GLNumber>(
                            ServiceLocator.GLNumberService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                }
                return _GLNumbers;
            }
            set
            {
                _GLNumbers = value;
                PropertyChanged(this, new PropertyChangedEventArgs("GLNumbers"));
            }
        }

        private ObservableCollection<User> _users;
        public ObservableCollection<User> Users
        {
            get
            {
                if (_users == null)
                {
                    // Users are loaded once on first read, in the order the service returns them.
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

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand SaveCommand { get { return new SimpleDelegateCommand(Save); } }
        private void Save()
        {
            // Save does nothing when no user is logged in, during a delete, or when there is no
            // selection.
            if (!Singleton.LoggedIn) { return; }

            if (_deleting) { return; }

            if (SelectedGLNumber == null) { return; }

            TraceLogging.LogInfo("Save GLNumber - Start " + SelectedGLNumber);
            // Sends the whole selected entity, then flags that the current case needs reloading.
            ServiceLocator.GLNumberService.ModifyAndUpdateDBCopy(SelectedGLNumber);
            Singleton.NeedToReloadCase = true;
            TraceLogging.LogInfo("Save GLNumber - End");
        }


        public ICommand DuplicateCommand { get { return new DelegateCommand(Duplicate); } }
        private void Duplicate()
        {
            // Saves pending edits to the source row before it is copied.
            Save();
            if (SelectedGLNumber == null) { return; }
            var glNumber = SelectedGLNumber.CopyWithoutIDs();
            // For example, a Code of "4100" becomes "4100Copy" on the duplicate.
            glNumber.Code += "Copy";
            glNumber.Description += "Copy";

            // The record is added through the service first, then shown in the list and selected,
            // which scrolls the grid to it.
            ServiceLocator.GLNumberService.Add(glNumber);
            GLNumbers.Add(glNumber);
            SelectedGLNumber = glNumber;
        }


        public ICommand AddCommand { get { return new SimpleDelegateCommand(Add); } }
        private void Add()
        {
            Save();
            var glNumber = new GLNumber();
            // A placeholder code marks the new active row until the user edits it.
            glNumber.Code = "new";
            glNumber.Active = true;
            ServiceLocator.GLNumberService.Add(glNumber);
            GLNumbers.Add(glNumber);
            SelectedGLNumber = glNumber;
        }

        public ICommand DeleteCommand => new SimpleDelegateCommand(Delete);

        private Boolean _deleting;
        private void Delete()
        {
            if (SelectedGLNumber == null) { return; }

            // Only a No answer cancels; any other result goes ahead with the delete.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedGLNumber.Code + "?", 
                "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) ==
                MessageboxService.GenericMessageBoxResult.No) { return; }

            try
            {
                // Set for the duration of the delete so that Save skips the row being removed.
                _deleting = true;

                ServiceLocator.GLNumberService.Delete(SelectedGLNumber);
                GLNumbers.Remove(SelectedGLNumber);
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
            try
            {
                Save();
                // The busy state is shown only when a reload is pending, and Save has just set
                // that flag if it saved.
                if (Singleton.NeedToReloadCase)
                {
                    IsBusy = true;
                    // Lets the busy indicator render before the navigation, which may take a
                    // while.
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
        /// Synchronously invokes an empty delegate at Background priority, so the dispatcher first
        /// handles queued work of higher priority, such as rendering.
        /// </summary>
        public static void DoEvents()
        {

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                                  new System.Threading.ThreadStart(() => { }));
        }


        /// <summary>
        /// Maps the navigation controller's loaded flag to Visible or Collapsed. No change
        /// notification is raised for this property here.
        /// </summary>
        public Visibility CurrentCaseLoaded
        {
            get
            {
                if (NavigationController.CurrentCaseLoaded == false)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
    }
}
