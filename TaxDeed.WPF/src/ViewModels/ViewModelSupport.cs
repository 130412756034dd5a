/*
 * Dialog view models for moving fees and reports between the application and folders of XML files,
 * plus a picker for one active action header. The export dialogs load their items from services,
 * let the user tick Selected flags, and write one XML file per ticked item into a folder that is
 * saved in application settings. The import dialogs scan a folder for XML files, build DTOs from
 * them, and hand each ticked DTO to a service. Lists load lazily on first read and are rebuilt
 * when set to null. Every dialog closes itself through NavigationController once its work succeeds
 * or is cancelled.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    /// <summary>
    /// Groups a list of SearchResult items with an AuctionDateId so both can be passed as a single
    /// parameter object.
    /// </summary>
    public class SelectCasesParms
    {
        public List<SearchResult> Results { get; set; }
        public long AuctionDateId { get; set; }
    }

    /// <summary>
    /// Export dialog for fees. Fees and Users load from services on first read, ExportPath starts
    /// from the saved setting, and the commands select, pick a folder, export or close.
    /// </summary>
    public class FeeExportViewModel : ViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<Fee> _Fees;
        ObservableCollection<User> _users;
        /// <summary>
        /// Starts as an empty string so ExportPath holds a value before the constructor assigns the
        /// saved setting.
        /// </summary>
        private string _exportPath = "";
        private bool _isBusy;
        
        public event PropertyChangedEventHandler PropertyChanged;

        #region Ctor

        public FeeExportViewModel()
        {
            // Restores the folder used last time; Export writes the folder back to settings after
            // it runs.
            ExportPath = Properties.Settings.Default.FeeExportPath;
        }

        #endregion
        
        public ObservableCollection<Fee> Fees
        {
            get
            {
                // Loaded once, sorted by Code. Later reads return the same collection, so Selected
                // flags ticked in the UI last until Fees is replaced.
                if (_Fees == null)
                {
                    _Fees = new ObservableCollection<Fee>(ServiceLocator.FeeService.GetAll().OrderBy(t => t.Code));
                }
                return _Fees;
            }
            set
            {
                _Fees = value;
                // Bound lists rebind to the new collection when this notification is raised.
                PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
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

        public ICommand SelectAllCommand
        {
            // Each read wraps SelectAll in a new command object; the command holds no state of its
            // own.
            get { return new SimpleDelegateCommand(SelectAll); }
        }

        void SelectAll()
        {
            // An empty list has no first item whose state could be inverted, so nothing changes.
            if (Fees == null || Fees.Count == 0)
            {
                return;
            }

            // This toggles rather than forcing true: every fee takes the inverse of the first
            // fee's flag. With flags [true, false, true], all become false; with [false, true],
            // all become true.
            var newState = !Fees[0].Selected;
            
            foreach (var f in Fees)
            {
                f.Selected = newState;
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                // Guarded because no listener may be attached yet; Export sets IsBusy whether or
                // not a view is bound.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        public ICommand ExportCommand
        {
            get { return new SimpleDelegateCommand(Export); }
        }

        void Export()
        {
            var exportedSomething = false;

            // Checked before any work, so when no folder is chosen no file is written and IsBusy
            // never changes.
            if (ExportPath.IsEmpty())
            {
                _messageBoxService.Show("Export Path Not Set", "Missing Path");
                return;
            }

            try
            {
                // Set before the loop and cleared in finally, so a failure while writing one fee
                // still resets the flag. The exception itself is not caught here and reaches the
                // caller.
                IsBusy = true;
                foreach (var f in Fees)
                {
                    if (f.Selected)
                    {
                        ExportFee(f);
                        exportedSomething = true;
                    }
                }
                // The folder is saved as the next default even when no fee was ticked, because
                // this runs before the nothing-selected check.
                Properties.Settings.Default.FeeExportPath = ExportPath;
                Properties.Settings.Default.Save();
            }
            finally
            {
                IsBusy = false;
            }
            
            // When nothing was ticked, the window stays open with a prompt. Otherwise it closes
            // after every selected file has been written.
            if (!exportedSomething)
            {
                _messageBoxService.Show("Please Select Fees to Export", "Nothing Selected");
                return;
            }


            NavigationController.CloseFeeExportWindow();
        }

        public ICommand SelectPathCommand
        {
            get { return new SimpleDelegateCommand(SelectPath); }
        }

        void SelectPath()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Only an OK result changes ExportPath; cancelling keeps the previous folder.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportPath = dialog.SelectedPath;
            }
            // The Windows Forms dialog is created on each call and disposed here once the choice
            // has been read.
            dialog.Dispose();
            dialog = null;
        }

        public string ExportPath 
        {
            get { return _exportPath; }
            set
            {
                _exportPath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExportPath"));
                }
            }
        }

        void ExportFee(Fee fee)
        {
            // Builds the DTO that gets serialized. GL details are attached to this DTO below, not
            // to the fee entity.
            var dto = FeeDTO.GetDTOFromDomainEntity(fee);

            foreach (var fd in dto.FeeDisbursements)
            {
                // Disbursements whose GL id is null, 0 or negative get no GL data. For a positive
                // id, the GL number is looked up and, if one is found, its DTO is embedded, so the
                // file carries the whole GL record and not just the id.
                if (fd.GLNumberId.GetValueOrDefault(0) > 0)
                {
                    var glNumber = ServiceLocator.GLNumberService.ById(fd.GLNumberId.GetValueOrDefault(0));
                    if (glNumber != null)
                    {
                        fd.GL = GLNumberDTO.GetDTOFromDomainEntity(glNumber);
                    }
                }
            }

            var filePath = ExportPath;
            // Adds a trailing separator so the file name appends cleanly: D:\Fees becomes D:\Fees\
            // and then D:\Fees\Tax.xml for a fee whose FileSafeDescription is Tax.
            if (!filePath.EndsWith("\\"))
            {
                filePath += "\\";
            }

            // Creates the folder, including any missing parents, so a path that does not exist yet
            // still works.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            // Files are named by FileSafeDescription alone. If two ticked fees share a
            // description, they write to the same file, and the one later in list order replaces
            // the earlier.
            filePath = filePath + fee.FileSafeDescription + ".xml";

            // Any existing file with that name is removed first, so SaveToXML starts with no file
            // in place.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            dto.SaveToXML(filePath);
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }

        /// <summary>
        /// Closes without exporting and without saving the folder to settings.
        /// </summary>
        void Fail()
        {
            NavigationController.CloseFeeExportWindow();
        }

    }

    /// <summary>
    /// Import dialog for fees. It reads fee DTOs from every XML file in ImportPath and passes the
    /// ticked ones to the fee calculation service. The list is rebuilt from disk whenever Fees is
    /// cleared.
    /// </summary>
    public class FeeImportViewModel : ViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<FeeDTO> _Fees;
        ObservableCollection<User> _users;
        FeeDTO _selectedFee;
        ObservableCollection<string> _FeeTypes;
        private string _importPath = "";
        private bool _isBusy;
        private bool _importGL;
        


        public event PropertyChangedEventHandler PropertyChanged;

        #region Ctor

        public FeeImportViewModel()
        {
            // Only the folder is stored here; files are read later, the first time Fees is read.
            ImportPath = Properties.Settings.Default.FeeImportPath;
        }

        #endregion

        public FeeDTO SelectedFee
        {
            get
            {
                // Defaults to the first loaded fee when none is selected. Reading this property
                // can therefore trigger the folder scan in Fees.
                if (_selectedFee == null && Fees != null && Fees.Count > 0)
                {
                    _selectedFee = Fees[0];
                }
                return _selectedFee;
            }
            set
            {
                _selectedFee = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedFee"));
            }
        }

        List<FeeDTO> GetFees()
        {
            // An empty path returns an empty list without touching the file system.
            if (ImportPath.IsEmpty())
            {
                return new List<FeeDTO>();
            }

            var l = new List<FeeDTO>();
            FeeDTO dto = null;
            var filePath = ImportPath;
            // A missing folder is created, so it produces an empty list and exists from then on.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            // Only the top level of the folder is scanned, and each .xml file yields one DTO.
            // Directory.GetFiles does not guarantee an order, and with a three-letter extension
            // the pattern also matches longer extensions that begin with xml.
            foreach (var file in System.IO.Directory.GetFiles(filePath, @"*.xml"))
            {
                dto = FeeDTO.LoadXMLFromFile(file);
                l.Add(dto);
            }

            return l;
        }

        public ObservableCollection<FeeDTO> Fees
        {
            get
            {
                // Built on first read from GetFees, using whatever ImportPath holds at that
                // moment. Setting Fees to null makes the next read scan the folder again.
                if (_Fees == null)
                {
                    _Fees = new ObservableCollection<FeeDTO>(GetFees());
                }
                return _Fees;
            }
            set
            {
                _Fees = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Fees"));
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

        public ObservableCollection<string> FeeTypes
        {
            get
            {
                if (_FeeTypes == null)
                {
                    // A fixed list of two type names, created once on first read.
                    _FeeTypes = new ObservableCollection<string>();
                    _FeeTypes.Add("Crystal");
                    _FeeTypes.Add("Search");
                }
                return _FeeTypes;
            }
            set
            {
                _FeeTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("FeeTypes"));
            }
        }

        public ICommand SelectAllCommand
        {
            get { return new SimpleDelegateCommand(SelectAll); }
        }

        void SelectAll()
        {
            if (Fees == null || Fees.Count == 0)
            {
                return;
            }

            // Same toggle as the export dialog: every fee takes the opposite of the first fee's
            // current Selected value.
            var newState = !Fees[0].Selected;

            foreach (var f in Fees)
            {
                f.Selected = newState;
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        public ICommand SelectPathCommand
        {
            get { return new SimpleDelegateCommand(SelectPath); }
        }

        void SelectPath()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportPath = dialog.SelectedPath;
                // Clearing Fees after a new folder is chosen raises a change notification.
                // Bindings that then read Fees trigger a fresh scan of the new folder.
                Fees = null;
            }
            dialog.Dispose();
            dialog = null;
        }

        public string ImportPath
        {
            get { return _importPath; }
            set
            {
                _importPath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImportPath"));
                }
            }
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }

        void Fail()
        {
            NavigationController.CloseFeeImportWindow();
        }

        public ICommand ImportCommand
        {
            get { return new SimpleDelegateCommand(Import); }
        }

        /// <summary>
        /// Passed unchanged to ImportFee for every selected fee in Import.
        /// </summary>
        public bool ImportGL
        {
            get { return _importGL; }
            set
            {
                _importGL = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImportGL"));
                }
            }
        }

        void Import()
        {
            try
            {
                var importedSomething = false;
                IsBusy = true;
                // Null entries are skipped, and each ticked fee goes to the service one at a time.
                // If one call fails, the fees before it have already been passed, and the
                // exception reaches the caller after IsBusy is reset.
                foreach (var f in Fees)
                {
                    if (f != null && f.Selected)
                    {
                        ServiceLocator.FeeCalculationService.ImportFee(f, this.ImportGL);
                        importedSomething = true;
                    }
                }

                // Saved before the nothing-selected check, so even an attempt with nothing ticked
                // remembers the folder.
                Properties.Settings.Default.FeeImportPath = ImportPath;
                Properties.Settings.Default.Save();

                if (!importedSomething)
                {
                    _messageBoxService.Show("Select Fees To Import", "Nothing Selected");
                    // Returning inside try still runs the finally block, so IsBusy is cleared
                    // while the window stays open.
                    return;
                }
            }
            finally
            {
                IsBusy = false;
            }
            // Cleared after a successful import so that a later read scans the folder again
            // instead of keeping the old Selected flags.
            Fees = null;
            NavigationController.CloseFeeImportWindow();
        }
    }

    /// <summary>
    /// Export dialog for reports, built the same way as the fee export. Reports load from the
    /// report service sorted by CodeAndDescription, and each ticked report is written to its own
    /// XML file.
    /// </summary>
    public class ReportExportViewModel : ViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<Report> _Reports;
        ObservableCollection<User> _users;
        Report _selectedReport;
        ObservableCollection<string> _reportTypes;
        private string _exportPath = "";
        private bool _isBusy;
        
        public event PropertyChangedEventHandler PropertyChanged;

        #region Ctor

        public ReportExportViewModel()
        {
            ExportPath = Properties.Settings.Default.ReportExportPath;
        }

        #endregion

        public Report SelectedReport
        {
            get {
                // Defaults to the first report. Reading this loads Reports from the service if
                // they are not loaded yet.
                if (_selectedReport == null && Reports != null && Reports.Count > 0)
                {
                    _selectedReport = Reports[0];
                }
                return _selectedReport; }
            set 
            { 
                _selectedReport = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedReport"));
            }
        }
        
        public ObservableCollection<Report> Reports
        {
            get
            {
                if (_Reports == null)
                {
                    // Loaded once per dialog instance and sorted by CodeAndDescription; Selected
                    // flags live on these report objects.
                    _Reports = new ObservableCollection<Report>(ServiceLocator.ReportService.GetAll().OrderBy(t => t.CodeAndDescription));
                }
                return _Reports;
            }
            set
            {
                _Reports = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Reports"));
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

        public ObservableCollection<string> ReportTypes
        {
            get
            {
                if (_reportTypes == null)
                {
                    _reportTypes = new ObservableCollection<string>();
                    _reportTypes.Add("Crystal");
                    _reportTypes.Add("Search");
                }
                return _reportTypes;
            }
            set
            {
                _reportTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReportTypes"));
            }
        }

        public ICommand SelectAllCommand
        {
            get { return new SimpleDelegateCommand(SelectAll); }
        }

        void SelectAll()
        {
            if (Reports == null || Reports.Count == 0)
            {
                return;
            }

            // With one report, each run simply flips it. With several, all end up equal to the
            // inverse of the first report's flag.
            var newState = !Reports[0].Selected;

            foreach (var r in Reports)
            {
                r.Selected = newState;
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        public ICommand ExportCommand
        {
            get { return new SimpleDelegateCommand(Export); }
        }

        void Export()
        {
            var exportedSomething = false;

            // No folder means no file is written and the window stays open.
            if (ExportPath.IsEmpty())
            {
                _messageBoxService.Show("Export Path Not Set", "Missing Path");
                return;
            }

            try
            {
                IsBusy = true;
                // If Reports was never read, it loads here; freshly loaded reports reach the
                // nothing-selected prompt unless their Selected is already set.
                foreach (var r in Reports)
                {
                    if (r.Selected)
                    {
                        ExportReport(r);
                        exportedSomething = true;
                    }
                }
                // As with fees, the folder is saved even when nothing was exported.
                Properties.Settings.Default.ReportExportPath = ExportPath;
                Properties.Settings.Default.Save();
            }
            finally
            {
                IsBusy = false;
            }

            if (!exportedSomething)
            {
                _messageBoxService.Show("Please Select Reports to Export", "Nothing Selected");
                return;
            }


            NavigationController.CloseReportExportWindow();
        }

        public ICommand SelectPathCommand
        {
            get { return new SimpleDelegateCommand(SelectPath); }
        }

        void SelectPath()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportPath = dialog.SelectedPath;
            }
            dialog.Dispose();
            dialog = null;
        }

        public string ExportPath 
        {
            get { return _exportPath; }
            set
            {
                _exportPath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExportPath"));
                }
            }
        }

        void ExportReport(Report report)
        {
            var dto = ReportDTO.GetDTOFromDomainEntity(report);
            // Only reports with a non-empty GetReportExtension carry a report file. For those, the
            // file from ReportRunnerService is stored on the DTO so it travels inside the XML;
            // other reports export the DTO fields alone.
            if (!report.GetReportExtension().IsEmpty())
            {
                dto.CrystalReport = ServiceLocator.ReportRunnerService.GetReportFile(report);
            }
            
            var filePath = ExportPath;
            if (!filePath.EndsWith("\\"))
            {
                filePath += "\\";
            }

            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            // Named the same way as fee files: FileSafeDescription plus .xml, so a shared
            // description means the later report overwrites the earlier one.
            filePath = filePath + report.FileSafeDescription + ".xml";

            // An existing file is deleted so SaveToXML writes into an empty slot.
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            dto.SaveToXML(filePath);

        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }

        void Fail()
        {
            // Closes with no export and no change to the saved folder.
            NavigationController.CloseReportExportWindow();
        }

    }

    /// <summary>
    /// Import dialog for reports. It reads report DTOs from XML files in a folder, passes the
    /// ticked ones to the report runner service, and then publishes a refresh event.
    /// </summary>
    public class ReportImportViewModel : ViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<ReportDTO> _Reports;
        ObservableCollection<User> _users;
        ObservableCollection<string> _reportTypes;
        ReportDTO _selectedReport;
        private string _importPath = "";
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Ctor

        public ReportImportViewModel()
        {
            // Only the saved folder is restored here; the scan waits until Reports is first read.
            ImportPath = Properties.Settings.Default.ReportImportPath;
        }

        #endregion

        public ReportDTO SelectedReport
        {
            get
            {
                // Defaults to the first loaded report, which may trigger the folder scan.
                if (_selectedReport == null && Reports != null && Reports.Count > 0)
                {
                    _selectedReport = Reports[0];
                }
                return _selectedReport;
            }
            set
            {
                _selectedReport = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedReport"));
            }
        }

        List<ReportDTO> GetReports()
        {
            // An empty path yields an empty list without touching the disk.
            if (ImportPath.IsEmpty())
            {
                return new List<ReportDTO>();
            }

            var l = new List<ReportDTO>();
            ReportDTO dto = null;
            var filePath = ImportPath;
            // A missing folder is created, so the scan returns nothing and the folder exists
            // afterwards.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }

            // One DTO per top-level .xml file; the order depends on Directory.GetFiles and is not
            // sorted.
            foreach (var file in System.IO.Directory.GetFiles(filePath, @"*.xml"))
            {
                dto = ReportDTO.LoadXMLFromFile(file);
                l.Add(dto);
            }
            
            return l;
        }

        public ObservableCollection<ReportDTO> Reports
        {
            get
            {
                if (_Reports == null)
                {
                    // Filled from GetReports on first read; setting this to null makes the next
                    // read scan the folder again.
                    _Reports = new ObservableCollection<ReportDTO>(GetReports());
                }
                return _Reports;
            }
            set
            {
                _Reports = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Reports"));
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

        public ObservableCollection<string> ReportTypes
        {
            get
            {
                if (_reportTypes == null)
                {
                    _reportTypes = new ObservableCollection<string>();
                    _reportTypes.Add("Crystal");
                    _reportTypes.Add("Search");
                }
                return _reportTypes;
            }
            set
            {
                _reportTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReportTypes"));
            }
        }

        public ICommand SelectAllCommand
        {
            get { return new SimpleDelegateCommand(SelectAll); }
        }

        void SelectAll()
        {
            if (Reports == null || Reports.Count == 0)
            {
                return;
            }

            // Every report takes the opposite of the first report's Selected value.
            var newState = !Reports[0].Selected;

            foreach (var r in Reports)
            {
                r.Selected = newState;
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }

        public ICommand SelectPathCommand
        {
            get { return new SimpleDelegateCommand(SelectPath); }
        }

        void SelectPath()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportPath = dialog.SelectedPath;
                // Clearing Reports makes bound views read it again, which scans the newly chosen
                // folder.
                Reports = null;
            }
            dialog.Dispose();
            dialog = null;
        }

        public string ImportPath
        {
            get { return _importPath; }
            set
            {
                _importPath = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImportPath"));
                }
            }
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }

        void Fail()
        {
            NavigationController.CloseReportImportWindow();
        }

        public ICommand ImportCommand
        {
            get { return new SimpleDelegateCommand(Import); }
        }

        void Import()
        {
            try
            {
                var importedSomething = false;
                IsBusy = true;
                foreach (var r in Reports)
                {
                    // Null entries are skipped, and each ticked report goes to ImportReport on its
                    // own; a failure stops the loop and propagates after IsBusy is reset.
                    if (r != null && r.Selected)
                    {
                        ServiceLocator.ReportRunnerService.ImportReport(r);
                        importedSomething = true;
                    }
                }

                // Saved before the nothing-selected check, so the folder is remembered even when
                // nothing is imported.
                Properties.Settings.Default.ReportImportPath = ImportPath;
                Properties.Settings.Default.Save();

                if (!importedSomething)
                {
                    _messageBoxService.Show("Select Reports To Import", "Nothing Selected");
                    // The finally block still runs on this return, so IsBusy is cleared and the
                    // window stays open.
                    return;
                }
            }
            finally
            {
                IsBusy = false;
            }
            // Clearing the list means a later read starts from a fresh scan.
            Reports = null;
            // Published with true only after at least one report was imported, because the
            // nothing-selected path returns earlier; subscribers can use it to reload their report
            // lists.
            GetEvent<TaxDeed.WPF.Events.RefreshReports>().Publish(true);
            NavigationController.CloseReportImportWindow();
        }
    }

    /// <summary>
    /// Picker for a single active action header. The choice goes back to the caller through the
    /// Parms object rather than a return value, and is written just before the window closes.
    /// </summary>
    public class SelectActionHeaderViewModel : ViewModelBase, INotifyPropertyChanged
    {
        ObservableCollection<ActionHeader> _ActionHeaders;
        ActionHeader _selectedActionHeader;
        SelectActionHeaderParams _parms;
        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ActionHeader> ActionHeaders
        {
            get
            {
                if (_ActionHeaders == null)
                {
                    // Only headers whose Active is true appear; a null Active counts as inactive.
                    // The list is sorted by ActionName and loaded once.
                    _ActionHeaders = new ObservableCollection<ActionHeader>(ServiceLocator.ActionHeaderService.GetAll().Where(t => t.Active.GetValueOrDefault(false)).OrderBy(t => t.ActionName));
                }
                return _ActionHeaders;
            }
            set
            {
                _ActionHeaders = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ActionHeaders"));
            }
        }

        public ActionHeader SelectedActionHeader
        {
            get
            {
                // Starts as null; nothing is preselected here, unlike the selected items in the
                // import and export dialogs.
                return _selectedActionHeader;
            }
            set
            {
                _selectedActionHeader = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedActionHeader"));
            }
        }

        /// <summary>
        /// Must be assigned before either command runs, since Succeed and Fail both write into this
        /// object.
        /// </summary>
        public SelectActionHeaderParams Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
            }
        }

        public ICommand SucceedCommand
        {
            get { return new SimpleDelegateCommand(Succeed); }
        }

        void Succeed()
        {
            // Without a selection, the window stays open and Parms is left untouched.
            if (this.SelectedActionHeader == null)
            {
                _messageBoxService.Show("Action Not Selected", "Select Action");
                return;
            }
            // The flag and the action are written before closing, so the result is already in
            // Parms by the time the window is gone.
            this.Parms.ActionSet = true;
            this.Parms.Action = this.SelectedActionHeader;
            NavigationController.CloseSelectActionHeaderWindow();
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }

        void Fail()
        {
            // Only the flag is cleared; Action keeps whatever value it held before, so ActionSet
            // should be checked before Action is used.
            this.Parms.ActionSet = false;
            NavigationController.CloseSelectActionHeaderWindow();
        }

    }
}
