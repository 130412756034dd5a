/*
 * Backs the admin screen where reports and their parameters are edited. Reports load lazily from
 * ReportService in Code order. SelectedReport and SelectedReportParameter fall back to the first
 * item when unset, so a selection appears as soon as items exist. Edits change the in-memory
 * SelectedReport, and Save writes it through ModifyAndUpdateDBCopy and then publishes
 * RefreshReports. Add, duplicate, navigation, export, import and the Closing event all save before
 * moving on. A _deleting flag keeps Save from running during a delete, and ChildVisible switches
 * the parameter editor panel on and off.
 */
using System;
using System.Collections.Generic;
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
using TaxDeed.WPF.Events;
using System.Collections.ObjectModel;

namespace TaxDeed.WPF.ViewModels.Admin
{
    /// <summary>
    /// Setters raise PropertyChanged with the property name written as a string, so renaming a
    /// property means changing that string too.
    /// </summary>
    public class ManageReportsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Outside the designer it hooks the Closing event, so that a published Closing event runs
        /// Save; in design mode no subscription is made.
        /// </summary>
        public ManageReportsViewModel()
        {
            if (!NavigationController.IsInDesignMode)
                SubScribeToEvents();
           
        }
        private void SubScribeToEvents()
        {
            GetEvent<Closing>().Subscribe(Closing);
        }
        /// <summary>
        /// Removes the Closing handler that the constructor added, after which a Closing event no
        /// longer saves this view model's report.
        /// </summary>
        public override void UnSubscribeToEvents()
        {
            GetEvent<Closing>().Unsubscribe(Closing);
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
                // Only a report with a positive Id is audited. The dictionary maps each entity
                // name to its ids: report 7 with parameters 12 and 13 gives Report → [7] and
                // ReportParameter → [12, 13].
                if (SelectedReport != null && SelectedReport.Id > 0)
                {
                    Dictionary<string, List<long>> dictionary = new Dictionary<string, List<long>>() { { "Report", new List<long>() { SelectedReport.Id } }, { "ReportParameter", SelectedReport.ReportParameters.Select(x => x.Id).ToList() } };


                    NavigationController.ShowAuditWindow(dictionary, "Audits");
                }
            }
            finally
            {
                // Cleared in finally so the busy state ends even if building the dictionary or
                // opening the audit window throws.
                IsBusy = false;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Handler for the Closing event; the bool it carries is not used.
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
        public event PropertyChangedEventHandler PropertyChanged;
        private Report _selectedReport;

        /// <summary>
        /// The getter falls back to the first report when nothing is selected and the list is
        /// non-empty, and caches it in the field without raising PropertyChanged.
        /// </summary>
        public Report SelectedReport
        {
            get
            {
                if (_selectedReport == null && Reports != null && Reports.Count > 0)
                    _selectedReport = Reports[0];
                return _selectedReport;
            }
            set
            {
                _selectedReport = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedReport"));
                // Clearing the parameter field makes its getter pick the first parameter of the
                // newly selected report on the next read.
                SelectedReportParameter = null;

                // Scrolling goes through ManageReportsView.GetInstance(), so this setter relies on
                // that call returning the view that holds ReportsGrid.
                if (value!=null)
                    ManageReportsView.GetInstance().ReportsGrid.ScrollIntoView(value);
            }
        }

        private ObservableCollection<Report> _Reports;

        public ObservableCollection<Report> Reports
        {
            get {
                // Loaded once on first read. Setting the property to null, as Import does, makes
                // the next read load again from the service, sorted by Code.
                if (_Reports == null)
                    _Reports = new ObservableCollection<Report>(ServiceLocator.ReportService.GetAllAndUpdateDBCopy().OrderBy(t => t.Code));
                return _Reports;
            }
            set {
                _Reports = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Reports"));
            }
        }
        private ObservableCollection<User> _users;

        public ObservableCollection<User> Users
        {
            get
            {
                // Loaded from UserService on first read and kept until replaced through the
                // setter.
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

        private ObservableCollection<string> _reportTypes;
        public ObservableCollection<string> ReportTypes
        {
            get
            {
                // The three report type names are fixed here; Add gives a new report the first of
                // them.
                if (_reportTypes == null)
                {
                    _reportTypes = new ObservableCollection<string>();
                    _reportTypes.Add("Crystal");
                    _reportTypes.Add("Search");
                    _reportTypes.Add("SSRS");
                }
                return _reportTypes;
            }
            set
            {
                _reportTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReportTypes"));
            }
        }

        #endregion

        #region Report Commands

        public ICommand SaveCommand
        {
            get
            {
                return new SimpleDelegateCommand(Save);
            }
        }
        /// <summary>
        /// Writes the selected report and tells listeners through RefreshReports to reload. It
        /// returns early, writing and publishing nothing, when no user is logged in, while Delete
        /// runs, or when there is no selection. Reading SelectedReport may pick the first report,
        /// so with reports loaded and none chosen, that first one is saved.
        /// </summary>
        private void Save()
        {
            if (!Singleton.LoggedIn)
                return;
            if (_deleting)
                return;

            if (SelectedReport == null)
                return;

            TraceLogging.LogInfo("Save Report - Start " + SelectedReport);

            // The parameter commands change SelectedReport.ReportParameters only in memory; this
            // call is where the report carrying those changes is handed to the service.
            ServiceLocator.ReportService.ModifyAndUpdateDBCopy(SelectedReport);

            TraceLogging.LogInfo("Save Report - End");

            GetEvent<RefreshReports>().Publish(true);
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
            // Saves first so the original's pending edits are written before the selection moves
            // to the copy.
            Save();
            if (SelectedReport == null)
                return;

            // CopyWithoutIDs gives a new entity for the service to add; Code and Description get
            // "Copy" appended, e.g. code ABC becomes ABCCopy.
            Report copy = SelectedReport.CopyWithoutIDs();
            copy.Code += "Copy";
            copy.Description += "Copy";

            ServiceLocator.ReportService.Add(copy);

            // The copy is appended at the end of the list rather than placed in Code order;
            // sorting happens again only when Reports is reloaded.
            Reports.Add(copy);
            SelectedReport = copy;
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
            // Saves the outgoing selection before the new report replaces it.
            Save();

            // A new report starts with code "new", type Crystal, active, and every mail and stamp
            // flag off. It is added through the service before it enters the list and is selected.
            Report copy = new Report();
            copy.Code = "new";
            copy.ReportType = "Crystal";
            copy.Active = true;
            copy.RequireMailNumbers = false;
            copy.SurplusMailing = false;
            copy.StampImage = false;
            copy.MailIntegrationOncePerAuction = false;
            copy.MailIntegrationRegularMail = false;
            copy.MailIntegrationCertifiedMail = false;
            copy.MailIntegrationForeignMail = false;

            ServiceLocator.ReportService.Add(copy);

            Reports.Add(copy);
            SelectedReport = copy;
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
            // Does nothing without a selected report. Answering No cancels; any other result
            // deletes.
            if (SelectedReport == null)
                return;
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedReport.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            try
            {
                // While _deleting is set, Save returns at once, so a save reached during the
                // service delete or the list removal does not write the report being removed. The
                // finally block clears the flag even if the delete throws.
                _deleting = true;
                ServiceLocator.ReportService.Delete(SelectedReport);
                Reports.Remove(SelectedReport);
            }
            finally
            {
                _deleting = false;
            }
        }
        public ICommand UpdateReportTextCommand
        {
            get
            {
                return new SimpleDelegateCommand(UpdateReportText);
            }
        }
        private void UpdateReportText()
        {
            if (SelectedReport != null)
            {
                // Passes the text change on to the report entity; nothing is saved here.
                SelectedReport.OnReportTextChange();
            }
        }



        #endregion

        #region Report Parameter Commands

        /// <summary>
        /// Bindings learn of changes to this value only because SelectedReportParameter's setter
        /// also raises this name.
        /// </summary>
        public bool ParameterSelected
        {
            get
            {
                return SelectedReportParameter != null;
            }
        }
        private ReportParameter _selectedReportParameter;
        public ReportParameter SelectedReportParameter
        {
            get
            {
                // Like SelectedReport, the getter falls back to the first parameter of the
                // selected report and caches it without notification.
                if (_selectedReportParameter == null && SelectedReport != null
                    && SelectedReport.ReportParameters != null && SelectedReport.ReportParameters.Count > 0)
                    _selectedReportParameter = SelectedReport.ReportParameters.ElementAt(0);
                return _selectedReportParameter;
            }
            set
            {
                _selectedReportParameter = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedReportParameter"));
                PropertyChanged(this, new PropertyChangedEventArgs("ParameterSelected"));
                if (value != null)
                    ManageReportsView.GetInstance().ReportParametersGrid.ScrollIntoView(value);
            }
        }
        public ICommand EditChildrenCommand
        {
            get
            {
                return new SimpleDelegateCommand(EditChildren);
            }
        }
        private void EditChildren()
        {
            // Shows the parameter editor; the ChildVisible setter also raises NotEditingChild,
            // which becomes false.
            ChildVisible = Visibility.Visible;
        }

        public ICommand AddChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(AddChild);
            }
        }
        public ICommand AddCaseFieldChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(AddCaseFieldChild);
            }
        }
        private void AddCaseFieldChild()
        {
            // Without a report, AddChild adds nothing, and the preset below would be written onto
            // whatever parameter is already selected.
            if (SelectedReport == null)
                return;
            AddChild();
            // These values are set after AddChild's Save, so they are written by a later Save,
            // such as SaveChild, navigation or closing.
            SelectedReportParameter.Prompt = "Case Number";
            SelectedReportParameter.Parameter = "caseid";
            SelectedReportParameter.Required = true;
        }

        public ICommand AddPartyAddressFieldChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(AddPartyAddressFieldChild);
            }
        }
        /// <summary>
        /// Same pattern as AddCaseFieldChild, presetting an optional party address id parameter.
        /// </summary>
        private void AddPartyAddressFieldChild()
        {
            if (SelectedReport == null)
                return;
            AddChild();
            SelectedReportParameter.Prompt = "Party Address ID";
            SelectedReportParameter.Parameter = "partyaddressid";
            SelectedReportParameter.Required = false;
        }
        public ICommand DuplicateChildCommand
        {
            get
            {
                return new DelegateCommand(DuplicateChild);
            }
        }
        private void DuplicateChild()
        {
            if (SelectedReportParameter == null)
                return;

            ReportParameter selectedReportParameter = SelectedReportParameter.CopyWithoutIDs();


            SelectedReport.ReportParameters.Add(selectedReportParameter);

            // Saves while the report holding the new parameter is still selected, then selects the
            // copy.
            Save();
            SelectedReportParameter = selectedReportParameter;
        }
        /// <summary>
        /// Appends a blank, optional string parameter to the selected report, saves the report,
        /// then selects the new parameter. That selection makes it the target of the preset
        /// commands that call this method.
        /// </summary>
        private void AddChild()
        {
            if (SelectedReport == null)
                return;
            ReportParameter selectedReportParameter = new ReportParameter();
            selectedReportParameter.Required = false;
            selectedReportParameter.ParameterType = "string";
            selectedReportParameter.Parameter = "";

            SelectedReport.ReportParameters.Add(selectedReportParameter);

            Save();
            SelectedReportParameter = selectedReportParameter;
        }
        public ICommand DeleteChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(DeleteChild);
            }
        }
        private void DeleteChild()
        {
            if (SelectedReport == null)
                return;
            // Any answer other than No removes the selected parameter from the collection in
            // memory. No Save is called here, so the change is handed to the service on the next
            // Save.
            if (_messageBoxService.Show("Are you sure you want to delete this item?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }
            SelectedReport.ReportParameters.Remove(SelectedReportParameter);
        }

        public ICommand SaveChildCommand
        {
            get
            {
                return new SimpleDelegateCommand(SaveChild);
            }
        }
        /// <summary>
        /// Saves the report and hides the parameter editor; Export and Import also call it to leave
        /// editing before opening their windows.
        /// </summary>
        private void SaveChild()
        {
            Save();
            ChildVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Starts collapsed, so the editor is hidden and NotEditingChild is true until EditChildren
        /// runs.
        /// </summary>
        private Visibility _childVisible = Visibility.Collapsed;
        public bool NotEditingChild
        {
            get
            {
                return _childVisible == Visibility.Collapsed;
            }
        }
        public Visibility ChildVisible
        {
            get
            {
                return _childVisible;
            }
            set
            {
                _childVisible = value;
                // Both names are raised because NotEditingChild is derived from the same field.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ChildVisible"));
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("NotEditingChild"));
            }
        }

        private List<string> _parameterTypes;
        public List<string> ParameterTypes
        {
            get
            {
                if (_parameterTypes == null)
                {
                    // Fixed list of seven parameter types, with no setter; AddChild uses "string"
                    // as the default.
                    _parameterTypes = new List<string>(){"string","integer","long","double","datetime","date",
                    "signature"
                    };
                }
                return _parameterTypes;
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
            // Every navigation command saves the selected report before leaving the screen.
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
                // Computed on each read from NavigationController; this class raises no change
                // notice for it.
                return NavigationController.CurrentCaseLoaded ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public ICommand ExportCommand
        {
            get
            {
                return new SimpleDelegateCommand(Export);
            }
        }
        private void Export()
        {
            // SaveChild saves and closes the parameter editor before the export window opens.
            SaveChild();
            NavigationController.ShowReportExportWindow();
        }
        public ICommand ImportCommand
        {
            get
            {
                return new SimpleDelegateCommand(Import);
            }
        }
        private void Import()
        {
            SaveChild();
            NavigationController.ShowReportImportWindow();
            // Setting Reports to null raises PropertyChanged, so bound controls read the getter
            // again and it loads again from the service, picking up imported reports;
            // RefreshReports then notifies other listeners.
            Reports = null;
            GetEvent<RefreshReports>().Publish(true);
        }
        #endregion
    }
}
