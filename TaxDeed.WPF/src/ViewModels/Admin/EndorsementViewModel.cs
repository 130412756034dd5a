/*
 * Backs the admin screen for endorsement records and follows the same pattern as the other admin
 * lists. Endorsements are loaded from their service the first time they are read, ordered by Code,
 * and the selected one is edited in place. Save writes it back through the service and then clears
 * the image management cache. Add, Duplicate, the navigation commands and the Closing event all
 * save the selection first. The view model also supplies the choice lists the editor binds to:
 * installed font names, a fixed set of colour names, and the names of the TextDirection and
 * PageSide enum values. Each of these lists is built once on first read.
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
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.WPF.ViewModels.Admin
{
    public class EndorsementViewModel : TaxDeed.WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        #region Private Fields

        private bool _isBusy;
        private Endorsement _selectedEndorsement;
        /// <summary>
        /// Despite its name, this field holds the endorsement collection exposed as Endorsements.
        /// </summary>
        private ObservableCollection<Endorsement> _Statuss;
        private ObservableCollection<User> _users;

        /// <summary>
        /// Set only for the duration of Delete. While it is true, Save returns without writing
        /// anything.
        /// </summary>
        private bool _deleting;
        /// <summary>
        /// These four lists back the editor's dropdowns; each is built lazily on first access and
        /// then reused.
        /// </summary>
        private List<string> _fontNames;
        private List<string> _textColors;
        private List<string> _textDirections;
        private List<string> _pageSides;


        /// <summary>
        /// The empty-delegate start lets every setter raise the event with no null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion

        #region Constructor

        public EndorsementViewModel()
        {
            // Design-time instances skip the Closing subscription.
            if (NavigationController.IsInDesignMode)
                return;

            SubScribeToEvents();
        }

        private void SubScribeToEvents()
        {
            this.GetEvent<Closing>().Subscribe(Closing);

        }

        public override void UnSubscribeToEvents()
        {
            // Detaches the Closing handler, after which closing no longer triggers a save.
            this.GetEvent<Closing>().Unsubscribe(Closing);
        }

        #endregion

        #region Public Commands

        public ICommand ShowAuditsCommand
        {
            get
            {
                // Each read of the property returns a fresh command.
                return new DelegateCommand(ShowAudits);
            }
        }
        private void ShowAudits()
        {
            try
            {
                IsBusy = true;
                // Only a selection with a positive Id opens the audit window, filtered by that
                // single Id under the "Endorsement" key.
                if (SelectedEndorsement != null && SelectedEndorsement.Id > 0)
                {
                    //create dictionary of keys value pairs
                    var searchKeyValuePairs = new Dictionary<string, List<long>>
                    {
                {  "Endorsement", new List<long> { SelectedEndorsement.Id } }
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
        /// Ignores its argument and saves the current selection.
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




        public Endorsement SelectedEndorsement
        {
            get
            {
                // Reading with nothing selected falls back to the first endorsement, which also
                // forces the list to load. The selection stays null only if the list is empty.
                if (_selectedEndorsement == null && Endorsements != null && Endorsements.Count > 0)
                    _selectedEndorsement = Endorsements[0];
                return _selectedEndorsement;
            }
            set
            {
                _selectedEndorsement = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedEndorsement"));
                // Brings the chosen item into view in the grid of the view's single instance;
                // skipped for null.
                if (value != null)
                    TaxDeed.WPF.Views.Admin.EndorsementView.GetInstance().EndorsementsGrid.ScrollIntoView(value);
            }
        }


        public ObservableCollection<Endorsement> Endorsements
        {
            get
            {
                // Fetched once from GetAllAndUpdateDBCopy and sorted by Code; later fetches reuse
                // this collection.
                if (_Statuss == null)
                    _Statuss = new System.Collections.ObjectModel.ObservableCollection<Endorsement>(ServiceLocator.EndorsementService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                return _Statuss;
            }
            set
            {
                _Statuss = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Endorsements"));
            }
        }


        public ObservableCollection<User> Users
        {
            get
            {
                // Fetched once on first read, unsorted.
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
            // Returns early when nobody is logged in, when a delete is in progress, or when the
            // list is empty, since otherwise the getter supplies a selection.
            if (!Singleton.LoggedIn)
                return;

            if (_deleting)
                return;

            if (SelectedEndorsement == null)
                return;

            TraceLogging.LogInfo("Save Endorsement - Start " + SelectedEndorsement);
            // The image cache is cleared after this call, so a failing modify skips the clear.
            ServiceLocator.EndorsementService.ModifyAndUpdateDBCopy(SelectedEndorsement);

            //ensure that whatever is saved, the cache has been cleared also
            Application.Custom.ImageManagementService.ClearCache();


            TraceLogging.LogInfo("Save Endorsement - End");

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

            // Persists edits on the original before the copy is made.
            Save();
            if (SelectedEndorsement == null)
                return;

            Endorsement newEndorsement = SelectedEndorsement.CopyWithoutIDs();
            // Example: Code "E1" becomes "E1Copy".
            newEndorsement.Code = newEndorsement.Code + "Copy";
            // A failing service add leaves the grid and the selection untouched.
            ServiceLocator.EndorsementService.Add(newEndorsement);
            Endorsements.Add(newEndorsement);
            SelectedEndorsement = newEndorsement;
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

            // Saves the outgoing selection before it is replaced.
            Save();

            Endorsement newEntity = new Endorsement();
            newEntity.Code = "new";
            // The four flags are set explicitly to false before the record goes to the service.
            newEntity.IsBarcode = false;
            newEntity.IsHtml = false;
            newEntity.AddWhiteSpace = false;
            newEntity.PreserveOriginalImageDimensions = false;
            
            ServiceLocator.EndorsementService.Add(newEntity);
            Endorsements.Add(newEntity);
            SelectedEndorsement = newEntity;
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

            if (SelectedEndorsement == null)
                return;

            // Only a No answer cancels; any other result proceeds to delete.
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedEndorsement.Code + "?", "Confirm Delete",
                MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No) return;

            try
            {
                _deleting = true;
                // Deleted through the service first, then dropped from the bound collection.
                ServiceLocator.EndorsementService.Delete(SelectedEndorsement);
                Endorsements.Remove(SelectedEndorsement);
            }
            finally
            {
                // The finally block ensures Save is re-enabled even when the delete throws.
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
            Save();
            // Each navigation command saves before it navigates.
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
                // Evaluated on every read, with no change notification raised.
                if (!NavigationController.CurrentCaseLoaded) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Endorsement Tab
        /// </summary>



        public List<string> FontNames
        {
            // Lazily built and cached for the lifetime of this view model.
            get
            {
                if (_fontNames == null)
                {
                    // Font family names installed on the machine running the app; fonts added
                    // later are not seen by this instance.
                    _fontNames = new System.Drawing.Text.InstalledFontCollection().Families.Select(x => x.Name).ToList();
                }

                return _fontNames;
            }
        }

        public List<string> TextColors
        {
            get
            {
                if (_textColors == null)
                {
                    // A fixed list of eight colour names, in the order shown.
                    _textColors = new List<string>();
                    _textColors.Add("Black");
                    _textColors.Add("Red");
                    _textColors.Add("Orange");
                    _textColors.Add("Yellow");
                    _textColors.Add("Green");
                    _textColors.Add("Blue");
                    _textColors.Add("Indigo");
                    _textColors.Add("Violet");


                }

                return _textColors;
            }
        }

        public List<string> TextDirections
        {
            get
            {
                if (_textDirections == null)
                {
                    // One string per TextDirection value, taken from ToString, so each string is
                    // the member name.
                    _textDirections = Enum.GetValues(typeof(TextDirection))
                                  .Cast<TextDirection>()
                                  .Select(x => x.ToString()).ToList();


                }

                return _textDirections;
            }
        }
        public List<string> PageSides
        {
            get
            {
                if (_pageSides == null)
                {
                    // One string per PageSide value, again using the member names.
                    _pageSides = Enum.GetValues(typeof(PageSide))
                                  .Cast<PageSide>()
                                  .Select(x => x.ToString()).ToList();


                }

                return _pageSides;
            }
        }






        #endregion

        #endregion



    }
}
