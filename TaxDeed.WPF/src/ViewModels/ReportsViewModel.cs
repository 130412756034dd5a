/*
 * Backs the reports screen: it keeps a cached list of report definitions, filtered into reports
 * and searches, tracks the selected report and its parameter values, and runs the selection as a
 * Crystal document, an SSRS local report or a data grid. Other screens drive it through aggregated
 * events that open, select, print or image a report, and the current case ID is written into every
 * parameter named "caseid". Run fills _doc, _file, ReportData or the SSRS viewer, and every
 * export, print, email or save-to-case step reads those afterwards, so Run must come first. Batch
 * work swaps case IDs into the parameters, calls Run(false) per item, then restores the full ID
 * list and reruns with the UI.
 */
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.EMail;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Properties;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif;
using Telerik.Windows.Data;
using System.Windows.Threading;
using System.Windows.Input;
using System.Security.AccessControl;
using System.Data.SqlClient;
using Report = TaxDeed.Domain.Entities.Report;
using ReportParameter = TaxDeed.Domain.Entities.ReportParameter;

namespace TaxDeed.WPF.ViewModels
{
    public class ReportsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region timer
        /// <summary>
        /// One-shot WinForms timer at 100 ms used to defer work until the UI message loop has run
        /// once; it is created lazily on first access and reused.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        public System.Windows.Forms.Timer Timer
        {
            get
            {
                if (_timer == null)
                {
                    _timer = new System.Windows.Forms.Timer();
                    _timer.Interval = 100;
                    _timer.Tick += new EventHandler(TimerEvent);
                }
                return _timer;
            }
        }
        /// <summary>
        /// Stops the timer before invoking the stored action, so each PerformDelayedAction call
        /// produces at most one callback.
        /// </summary>
        private void TimerEvent(object sender, EventArgs e)
        {
            Timer.Stop();
            _timerAction();
        }
        /// <summary>
        /// Holds a single pending action; a second PerformDelayedAction call before the tick
        /// replaces the first, and only the latest one runs.
        /// </summary>
        private Action _timerAction;
        private void PerformDelayedAction(Action action)
        {
            _timerAction = action;
            Timer.Start();
        }
        #endregion
        #region Public Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Subscribes before anything else, then pushes the active case ID into report parameters.
        /// When no case is active, SetCaseIdInReports returns before reading Reports, so the lazy
        /// list is only built later.
        /// </summary>
        public ReportsViewModel()
        {
            SubScribeToEvents();
            SetCaseIdInReports(null);
        }

        #region Events
        /// <summary>
        /// Every subscription here has a matching Unsubscribe in UnSubscribeToEvents; adding an
        /// event to one list without the other leaves a handler that outlives the view model.
        /// </summary>
        private void SubScribeToEvents()
        {
            this.GetEvent<RunCloseOutReports>().Subscribe(ShowCloseOutReports);
            this.GetEvent<RefreshReports>().Subscribe(RefreshReports);
            this.GetEvent<CaseOpened>().Subscribe(CaseOpened);
            this.GetEvent<OpenReport>().Subscribe(OpenReport);
            this.GetEvent<SelectReport>().Subscribe(SelectReport);
            this.GetEvent<PrintReport>().Subscribe(PrintReport);
            this.GetEvent<OpenReportWithParms>().Subscribe(OpenReport);
            this.GetEvent<OpenReportById>().Subscribe(OpenReportById);
            this.GetEvent<SetReportsToActiveCase>().Subscribe(SetCaseIdInReportsByIDs);
            this.GetEvent<ImageReportWithParms>().Subscribe(ImageReport);
        }

        public override void UnSubscribeToEvents()
        {
            this.GetEvent<RunCloseOutReports>().Unsubscribe(ShowCloseOutReports);
            this.GetEvent<RefreshReports>().Unsubscribe(RefreshReports);
            this.GetEvent<CaseOpened>().Unsubscribe(CaseOpened);
            this.GetEvent<OpenReport>().Unsubscribe(OpenReport);
            this.GetEvent<SelectReport>().Unsubscribe(SelectReport);
            this.GetEvent<PrintReport>().Unsubscribe(PrintReport);
            this.GetEvent<OpenReportWithParms>().Unsubscribe(OpenReport);
            this.GetEvent<OpenReportById>().Unsubscribe(OpenReportById);
            this.GetEvent<SetReportsToActiveCase>().Unsubscribe(SetCaseIdInReportsByIDs);
            this.GetEvent<ImageReportWithParms>().Unsubscribe(ImageReport);
        }

        #endregion

        #region opened and selected reports
        /// <summary>
        /// CheckReportType runs first because it may switch the filter and rebuild Reports so that
        /// a search (or non-search) report becomes visible. Only then does the loop search the
        /// filtered list and run the match; an unknown ID does nothing.
        /// </summary>
        private void OpenReportById(long id)
        {
            Report selected = Reports.FirstOrDefault<Report>((t) =>
            {
                return t.Id == id;
            });
            if (selected != null && selected.Id == id)
            {
                CheckReportType(selected.ProgramControl);
            }
            foreach (Report r in Reports)
            {
                if (r.Id == id)
                {
                    SelectedReport = r;
                    Run(true);
                    return;
                }
            }
        }
        #endregion
        #region navigation buttons
        public System.Windows.Input.ICommand GoBackCommand
        {
            get
            {
                return new DelegateCommand(GoBack);
            }
        }

        private void GoBack()
        {
            NavigationController.GoBack();
        }
        #endregion
        #region Report Events
        /// <summary>
        /// Opens and runs the report, then pumps the dispatcher for ImageReceiptBuffer seconds so
        /// the viewer can finish drawing before it is saved to the case. Example: a buffer of 3
        /// keeps calling DoEvents for about three seconds, then saves and navigates back.
        /// </summary>
        private void ImageReport(ReportParms parms)
        {
            OpenReport(parms);
            if (Singleton.Setting.ImageReceiptBuffer > 0)
            {
                DateTime end = DateTime.Now.AddSeconds(Singleton.Setting.ImageReceiptBuffer);
                while (DateTime.Now < end)
                {
                    DoEvents();
                }
            }
            SaveToActiveCase();
           GoBack();
        }
        /// <summary>
        /// Finds the report whose program control matches case-insensitively after trimming, stores
        /// the passed case IDs in MemoryCaseIds (which take priority over the "caseid" parameter),
        /// sets the named parameter's value and runs with the UI.
        /// </summary>
        private void OpenReport(ReportParms parms)
        {
            CheckReportType(parms.ProgramControl);
            foreach (Report r in Reports)
            {
                if (r.ProgramControl.NullSafeTrim().ToLower() == parms.ProgramControl.NullSafeTrim().ToLower())
                {
                    r.MemoryCaseIds = parms.CaseIds;
                    SelectedReport = r;
                    foreach (ReportParameter Param in r.ReportParameters)
                    {
                        if (Param.Parameter.NullSafeTrim().ToLower() == parms.ReportParm.ToLower())
                        {
                            Param.ParamValue = parms.ReportValue;
                        }
                    }
                    Run(true);
                    return;
                }
            }
            // When no report matched, the plural names are retried as "Receipt" or "CheckRequest"
            // by changing parms in place and recursing.
            if (parms.ProgramControl.CompareValue() == "receipts")
            {
                parms.ProgramControl = "Receipt";
                OpenReport(parms);
            }
            if (parms.ProgramControl.CompareValue() == "checkrequests")
            {
                parms.ProgramControl = "CheckRequest";
                OpenReport(parms);
            }
        }
        /// <summary>
        /// Opens and runs the report first, so PrintReport finds a loaded _doc or a rendered SSRS
        /// viewer.
        /// </summary>
        private void PrintReport(string programcontrol)
        {
            OpenReport(programcontrol);
            PrintReport();
        }
        /// <summary>
        /// Only changes the selection, without running; a missing match or a report with Id 0
        /// leaves the current selection alone.
        /// </summary>
        private void SelectReport(string programcontrol)
        {
            CheckReportType(programcontrol);

            Report selected = Reports.FirstOrDefault<Report>((t) =>
            {
                return t.ProgramControl.NullSafeTrimToLower() == programcontrol.NullSafeTrimToLower();
            });
            if (selected == null || selected.Id == 0)
            {
                return;
            }
            SelectedReport = selected;
        }
        /// <summary>
        /// Looks the report up in the full cache rather than the filtered list, so a report hidden
        /// by the current filter is still found. A "search" report forces the Searches filter; any
        /// other type leaves Reports or All alone but moves off Searches to All. Changing
        /// ReportsFilter nulls Reports, and SetCaseIdInReports then rebuilds it and restamps the
        /// active case ID.
        /// </summary>
        private void CheckReportType(string programcontrol)
        {
            // Reading Reports here runs its lazy getter, so the list exists and a selection has
            // been made before the filter is changed.
            var reports = this.Reports;
            Report selected = AllReportsCache.FirstOrDefault<Report>((t) =>
            {
                return t.ProgramControl.NullSafeTrimToLower() == programcontrol.NullSafeTrimToLower();
            });
            if (selected == null || selected.Id == 0)
            {
                return;
            }
            string reporttype = selected.ReportType.NullSafeTrimToLower();
            switch (reporttype)
            {
                case "search":
                    if (this.ReportsFilter != TaxDeed.WPF.ViewModels.ReportFilterEnum.Searches)
                    {
                        this.ReportsFilter = TaxDeed.WPF.ViewModels.ReportFilterEnum.Searches;
                        SetCaseIdInReports(null);
                    }
                    break;
                default:
                    if (this.ReportsFilter == TaxDeed.WPF.ViewModels.ReportFilterEnum.Searches)
                    {
                        this.ReportsFilter = TaxDeed.WPF.ViewModels.ReportFilterEnum.All;
                        SetCaseIdInReports(null);
                    }
                    break;
            }
        }
        private void OpenReport(string programcontrol)
        {
            CheckReportType(programcontrol);
            foreach (Report r in Reports)
            {
                if (r.ProgramControl.NullSafeTrim().ToLower() == programcontrol.NullSafeTrim().ToLower())
                {
                    SelectedReport = r;
                    Run(true);
                    return;
                }
            }
        }
        #endregion

        #region Keep Report CaseIDs Updated
        /// <summary>
        /// Resets _auctionDateID to 0 so mail-number assignment works out the sale date again from
        /// the newly opened case instead of a previous selection.
        /// </summary>
        private void CaseOpened(Case value)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("CurrentCaseLoaded"));
            _auctionDateID = 0;
            SetCaseIdInReports(value);
        }
        /// <summary>
        /// Drops every cached piece, the static report cache, the filter, the list and the settings
        /// retriever, so the next access reloads them from the services. SetCaseIdInReports then
        /// rebuilds the list through the Reports getter when a case is active.
        /// </summary>
        private void RefreshReports(bool value)
        {
            _allReportscache = null;
            _reportsFilter = ReportFilterEnum.All;
            Reports = null;
            SetCaseIdInReports(null);
            _retriever = null;
        }
        /// <summary>
        /// Resolves a single case ID: MemoryCaseIds first, then the first "caseid" parameter. Both
        /// are parsed as int, so a comma list such as "12,15" fails to parse and yields 0, as does
        /// a missing selection.
        /// </summary>
        private long GetCaseIDFromSelectedReport()
        {
            if (SelectedReport == null)
            {
                return 0;
            }
            if (SelectedReport.MemoryCaseIds.IsEmpty() == false)
            {
                int id = 0;
                int.TryParse(SelectedReport.MemoryCaseIds, out id);
                return id;
            }
            foreach (ReportParameter rp in SelectedReport.ReportParameters)
            {
                string ParmName = rp.Parameter.NullSafeTrim().ToLower();
                switch (ParmName)
                {
                    case "caseid":
                        {
                            int id = 0;
                            int.TryParse(rp.ParamValue, out id);
                            return id;
                        }
                    default:
                        break;
                }
            }
            return 0;
        }
        /// <summary>
        /// Same priority as GetCaseIDFromSelectedReport but returns the raw text, so a multi-case
        /// list like "12,15" comes back unchanged and an empty string means no case.
        /// </summary>
        private string GetCaseIDsFromSelectedReport()
        {
            if (SelectedReport == null)
            {
                return "";
            }
            if (SelectedReport.MemoryCaseIds.IsEmpty() == false)
            {
                return SelectedReport.MemoryCaseIds;
            }
            foreach (ReportParameter rp in SelectedReport.ReportParameters)
            {
                string ParmName = rp.Parameter.NullSafeTrim().ToLower();
                switch (ParmName)
                {
                    case "caseid":
                        return rp.ParamValue.NullSafeTrim();
                    default:
                        break;
                }
            }
            return "";
        }

        /// <summary>
        /// Serves as the CanExecute of SaveToActiveCaseCommand: true when case IDs were passed in
        /// memory or the report declares a "caseid" parameter, whatever its value.
        /// </summary>
        private bool IsCaseReport()
        {
            if (SelectedReport == null)
            {
                return false;
            }
            if (SelectedReport.MemoryCaseIds.IsEmpty() == false)
            {
                return true;
            }
            foreach (ReportParameter rp in SelectedReport.ReportParameters)
            {
                string ParmName = rp.Parameter.NullSafeTrim().ToLower();
                switch (ParmName)
                {
                    case "caseid":
                        return true;
                    default:
                        continue;
                }
            }
            return false;
        }

        /// <summary>
        /// The ID comes from the given case, otherwise from Singleton.ActiveCaseId; when both are 0
        /// nothing is written. Only reports in the current filtered list get the ID, unlike
        /// SetCaseIdInReportsByIDs, which covers the whole cache.
        /// </summary>
        private void SetCaseIdInReports(Case caseItem)
        {
            long id = 0;
            if (caseItem != null)
            {
                id = caseItem.Id;
            }
            if (id == 0)
            {
                id = Singleton.ActiveCaseId;
            }
            if (id == 0)
            {
                return;
            }
            foreach (Report r in Reports)
            {
                foreach (ReportParameter rp in r.ReportParameters)
                {
                    string ParmName = rp.Parameter.NullSafeTrim().ToLower();
                    switch (ParmName)
                    {
                        case "caseid":
                            rp.ParamValue = id.ToString();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Writes the ID text, which may be a comma list, into the "caseid" parameter of every
        /// cached report, including those filtered out. Empty text or "0" is ignored.
        /// </summary>
        private void SetCaseIdInReportsByIDs(string id)
        {
            if (id.IsEmpty() || id.NullSafeTrim() == "0")
            {
                return;
            }
            // Reading Reports forces the lazy list to be built from the cache before the
            // parameters are changed.
            var reports = this.Reports;
            foreach (Report r in AllReportsCache)
            {
                foreach (ReportParameter rp in r.ReportParameters)
                {
                    string ParmName = rp.Parameter.NullSafeTrim().ToLower();
                    switch (ParmName)
                    {
                        case "caseid":
                            rp.ParamValue = id;
                            break;
                        default:
                            break;
                    }
                }
            }
            // Reassigning the current selection reruns the SelectedReport setter, which reloads
            // combo data, raises parameter visibility and publishes RefreshReportParams so the
            // view shows the new case IDs.
            SelectedReport = _selectedReport;
        }
        /// <summary>
        /// The Searches filter would hide the close-out report, so it is switched to All first,
        /// which also nulls Reports for a rebuild. Both the begin and end dates get the close-out
        /// date as MM/dd/yyyy, and a missing date formats as the default DateTime.
        /// </summary>
        private void ShowCloseOutReports(CloseOut closeout)
        {
            if (ReportsFilter == ReportFilterEnum.Searches)
            {
                ReportsFilter = ReportFilterEnum.All;
            }
            foreach (Report r in Reports)
            {
                if (r.ProgramControl.NullSafeTrim().ToLower() == "closeout")
                {
                    foreach (ReportParameter rp in r.ReportParameters)
                    {
                        string ParmName = rp.Parameter.NullSafeTrim().ToLower();
                        switch (ParmName)
                        {
                            case "begindate":
                                rp.ParamValue = closeout.CloseoutDate.GetValueOrDefault().ToString("MM/dd/yyyy");
                                break;
                            case "enddate":
                                rp.ParamValue = closeout.CloseoutDate.GetValueOrDefault().ToString("MM/dd/yyyy");
                                break;
                            case "cashierby":
                                rp.ParamValue = closeout.CashierUserId.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // A second pass selects and runs the first close-out report once its parameters are
            // filled.
            foreach (Report r in Reports)
            {
                if (r.ProgramControl.NullSafeTrim().ToLower() == "closeout")
                {
                    SelectedReport = r;
                    Run(true);
                    return;
                }
            }
        }
        #endregion
        #region Report Collections
        /// <summary>
        /// Static, so every instance of this view model shares one list of report definitions
        /// loaded once from ReportRunnerService; RefreshReports clears it to force a reload.
        /// </summary>
        private static List<Report> _allReportscache;
        public static List<Report> AllReportsCache
        {
            get
            {
                if (_allReportscache == null)
                {
                    _allReportscache = ServiceAgent.ServiceLocator.ReportRunnerService.GetReports();
                }
                return _allReportscache;
            }
            set
            {
                _allReportscache = value;
            }
        }

        private ObservableCollection<Report> _reports;
        /// <summary>
        /// Built lazily: a list cached in Singleton.Reports by CacheReportData wins, otherwise the
        /// cache is filtered by ReportsFilter, where Reports drops type "search", Searches keeps
        /// only it and All keeps everything. Setting it to null makes the next read rebuild it.
        /// </summary>
        public ObservableCollection<Report> Reports
        {
            get
            {
                if (_reports == null)
                {
                    _reports = Singleton.Reports;
                    if (_reports == null)
                    {
                        _reports = new ObservableCollection<Report>();
                        foreach (Report r in AllReportsCache)
                        {
                            switch (ReportsFilter)
                            {
                                case ReportFilterEnum.Reports:
                                    if (r.ReportType.NullSafeTrimToLower() != "search")
                                    {
                                        _reports.Add(r);
                                    }
                                    break;
                                case ReportFilterEnum.Searches:
                                    if (r.ReportType.NullSafeTrimToLower() == "search")
                                    {
                                        _reports.Add(r);
                                    }
                                    break;
                                default:
                                    _reports.Add(r);
                                    break;
                            }
                        }
                    }
                    // Restores the selection saved in Singleton.SelectedReportId, or picks the
                    // first report when none is saved. A saved ID missing from this list selects
                    // nothing. The parameter refresh is deferred by the timer so the view has
                    // bound the new list before the event fires.
                    if (_reports != null && _reports.Count > 0)
                    {
                        if (Singleton.SelectedReportId > 0)
                        {
                            foreach (Report r in _reports)
                            {
                                if (r.Id == Singleton.SelectedReportId)
                                {
                                    SelectedReport = r;
                                    PerformDelayedAction(RefreshReportParmFiltering);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            SelectedReport = _reports[0];
                            PerformDelayedAction(RefreshReportParmFiltering);
                        }
                    }
                }
                return _reports;
            }
            set
            {
                _reports = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Reports"));
            }
        }

        private Report _selectedReport;
        /// <summary>
        /// Assigning a report prepares its parameters: any parameter with combo SQL in
        /// ComboListValue and no data yet gets that SQL run once through a throwaway Report, and
        /// the resulting DataTable is stored as bytes in ComboListData. The ID is saved to
        /// Singleton so the selection survives a rebuild of the list, and RefreshReportParams is
        /// published even when the value is null.
        /// </summary>
        public Report SelectedReport
        {
            get
            {
                return _selectedReport;
            }
            set
            {
                _selectedReport = value;
                if (_selectedReport != null)
                {
                    foreach (ReportParameter rp in _selectedReport.ReportParameters)
                    {
                        if (rp.ComboListValue.IsEmpty() == false && rp.ComboListData == null)
                        {
                            Report r = new Report();
                            r.ReportText = rp.ComboListValue;
                            // The combo query goes through the same GetReportDataTable path as a
                            // normal report, with only ReportText set on the temporary Report.
                            List<Byte> newdata = DataTableConverter.ConvertDataTableToByteArray(ServiceAgent.ServiceLocator.ReportRunnerService.GetReportDataTable(r)).ToList<Byte>();
                            rp.ComboListData = newdata;
                            newdata = null;
                            r = null;
                        }

                    }
                    _selectedReport.RaiseParamsVisible();
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedReport"));
                }
                if (_selectedReport != null)
                {
                    Singleton.SelectedReportId = _selectedReport.Id;
                    _selectedReport.RaiseParamsVisible();
                }
                RefreshReportParmFiltering();
            }
        }
        /// <summary>
        /// Publishes RefreshReportParams so the parameter editor re-applies its filtering for the
        /// current selection.
        /// </summary>
        private void RefreshReportParmFiltering()
        {
            this.GetEvent<RefreshReportParams>().Publish(true);
        }

        private ReportParameter _currentParameter;
        public ReportParameter CurrentParameter
        {
            get
            {
                return _currentParameter;
            }
            set
            {
                _currentParameter = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentParameter"));
                }
            }
        }

        private void ParameterRowEditCompleteCommand(object parameter)
        {
            ReportParameter test = parameter as ReportParameter;
        }
        #endregion

        #region Crystal Report Logic
        /// <summary>
        /// The Crystal document for the current run; Run closes and disposes it before each new
        /// Crystal run, and exports and printing read it.
        /// </summary>
        private ReportDocument _doc;
        /// <summary>
        /// Lazily loads the Crystal document from _file and fills in formulas and data. When there
        /// is no _doc and no _file, a document cached in Singleton is used and the Crystal viewer
        /// is shown.
        /// </summary>
        public ReportDocument ReportSource
        {
            get
            {
                if (_doc == null && _file != "")
                {
                    _doc = new ReportDocument();
                    _doc.Load(_file);
                    SetParamters(_doc);
                    DataTable dt = GetReportDT();
                    LoadParameterImages(dt, SelectedReport);
                    if (dt != null)
                    {
                        SetDataSource(_doc, dt);
                    }
                }
                else if (_doc == null && Singleton.ReportSource != null)
                {
                    _doc = Singleton.ReportSource;
                    CrystalReportVisible = System.Windows.Visibility.Visible;
                    SearchGridVisible = System.Windows.Visibility.Collapsed;
                }
                return _doc;
            }
        }
        /// <summary>
        /// Feeds the same DataTable to the main document and to each subreport; Union also removes
        /// any repeated document from the list.
        /// </summary>
        private void SetDataSource(ReportDocument doc, DataTable dataTable)
        {
            var doclist = new List<ReportDocument>() { doc }.Union(doc.Subreports.Cast<ReportDocument>());
            foreach (ReportDocument d in doclist)
            {
                d.SetDataSource(dataTable);
            }
        }
        /// <summary>
        /// Applies formula values to the main document and each subreport, so subreports see the
        /// same user and parameter values.
        /// </summary>
        private void SetParamters(ReportDocument doc)
        {
            var doclist = new List<ReportDocument>() { doc }.Union(doc.Subreports.Cast<ReportDocument>());
            foreach (ReportDocument d in doclist)
            {
                PopulateReportParameters(d);
            }
        }
        /// <summary>
        /// Copies image data into the result rows. When any image parameter lacks a matching
        /// column, it returns without changing anything, not even the county logo. Otherwise every
        /// row gets the logo bytes, if a "countylogo" column exists, and each image parameter's
        /// bytes in its own column. Example: three rows and two image parameters lead to six image
        /// cells set plus three logo cells.
        /// </summary>
        public void LoadParameterImages(DataTable dt, Report query)
        {
            if (dt == null)
            {
                return;
            }
            if (!query.ReportParameters.All(x => !x.IsImage || dt.Columns.Contains(x.Parameter)))
                return;

            var useCountyLogo = dt.Columns.Contains("countylogo");
            var logo = useCountyLogo ? Setting.GetCountyLogoBytes() : null;

            foreach (var row in dt.Rows.Cast<DataRow>())
            {
                if (useCountyLogo)
                {
                    row["countylogo"] = logo;
                }

                foreach (var param in query.ReportParameters.Where(x => x.IsImage))
                {
                    row[param.Parameter] = param.ImageBytes;
                }
            }
        }

        /// <summary>
        /// Formula fields named systemloggedinuserid, systemloggedinusername or
        /// systemloggedinuserfullname get the logged-in user's values, and any formula whose
        /// trimmed name matches a report parameter name case-insensitively gets that value. Each
        /// value is wrapped in double quotes as a string literal; for example a parameter caseid =
        /// 42 sets formula CaseId to "42".
        /// </summary>
        public void PopulateReportParameters(ReportDocument doc)
        {
            foreach (FormulaFieldDefinition ff in doc.DataDefinition.FormulaFields)
            {
                if (ff != null && ff.Name.NullSafeTrim().ToLower() == "systemloggedinuserid")
                {
                    ff.Text = "\"" + Singleton.LoggedInUser.Id + "\"";
                }
                if (ff != null && ff.Name.NullSafeTrim().ToLower() == "systemloggedinusername")
                {
                    ff.Text = "\"" + Singleton.LoggedInUser.UserName + "\"";
                }
                if (ff != null && ff.Name.NullSafeTrim().ToLower() == "systemloggedinuserfullname")
                {
                    ff.Text = "\"" + Singleton.LoggedInUser.FullName + "\"";
                }

                foreach (ReportParameter rp in SelectedReport.ReportParameters)
                {
                    if (String.Compare(ff.Name.ToLower().Trim(), rp.Parameter.ToLower().Trim()) == 0)
                    {
                        ff.Text = "\"" + rp.ParamValue + "\"";
                    }
                }
            }
        }
        #endregion

        #region Tasks
        public System.Windows.Input.ICommand SaveToActiveCaseCommand
        {
            get
            {
                return new DelegateCommand(SaveToActiveCase, IsCaseReport);
            }
        }
        /// <summary>
        /// True only when the selected report's single case ID equals the active case. A comma list
        /// parses to 0, so it matches only when no case is active, a case that SaveToActiveCase
        /// also sends to SaveToNonActiveCase.
        /// </summary>
        public bool ActiveCaseOpen()
        {
            return Singleton.ActiveCaseId == GetCaseIDFromSelectedReport();
        }

        /// <summary>
        /// A Crystal report must already have a loaded _doc. Reports for other or several cases go
        /// through the per-case batch save; otherwise the report is rerun, rendered to a PDF temp
        /// file and handed to the case as a document through AddDocToCase. In both paths the mail
        /// export check runs afterwards.
        /// </summary>
        private void SaveToActiveCase()
        {
            if (_selectedReport == null || (_selectedReport.IsCrystalReport() && _doc == null))
            {
                return;
            }
            if (ActiveCaseOpen() == false || Singleton.ActiveCaseId == 0)
            {
                SaveToNonActiveCase();
                CheckToExportReportForMailing();
                return;
            }
            if (Run(true) == false)
            {
                return;
            }
            try
            {
                RunningReportVisible = System.Windows.Visibility.Visible;
                // GetTempFileName creates an empty .tmp file, which is deleted, and the same name
                // with ".pdf" appended is used for the export.
                String TempFile = System.IO.Path.GetTempFileName();
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }
                TempFile = TempFile + ".pdf";
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }
                if (SelectedReport.IsSSRS())
                {
                    // The SSRS viewer may still be rendering from the rerun, so the dispatcher is
                    // pumped until it finishes before and after rendering the PDF bytes.
                    while (ReportsView.GetInstance().SSRSISRendering)
                    {
                        DoEvents();
                    }
                    File.WriteAllBytes(TempFile, SSRSView.LocalReport.Render("PDF"));
                    while (ReportsView.GetInstance().SSRSISRendering)
                    {
                        DoEvents();
                    }
                }
                else
                {
                    _doc.ExportToDisk(ExportFormatType.PortableDocFormat, TempFile);
                }
                // The payload is the temp path and report description joined by ";", plus the
                // report's stamp flag; the temp file is deleted right after publishing, so
                // handlers must read it during the Publish call.
                this.GetEvent<AddDocToCase>().Publish(new AddDocToCaseParams(TempFile + ";" + SelectedReport.Description, SelectedReport.StampImage.GetValueOrDefault()));
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }
            }
            finally
            {
                RunningReportVisible = System.Windows.Visibility.Collapsed;
            }
            CheckToExportReportForMailing();
        }

        private Retriever _retriever;
        /// <summary>
        /// Settings wrapper built lazily from every setting in SettingService and reused until
        /// RefreshReports clears it.
        /// </summary>
        public Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Retriever(ServiceAgent.ServiceLocator.SettingService.GetAll());
                }
                return _retriever;
            }
        }
        /// <summary>
        /// Synchronously queues an empty delegate at Background priority, so the dispatcher first
        /// runs all pending higher-priority work such as layout, rendering and input; the wait
        /// loops in this class rely on it to let the viewer update.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, (System.Threading.ThreadStart)(() => { }));
        }

        /// <summary>
        /// The SSRS viewer hosted by the ReportsView instance; CreateNewSSRSReport in Run replaces
        /// it, so it is read again on each access.
        /// </summary>
        public ReportViewer SSRSView
        {
            get
            {
                return ReportsView.GetInstance().SSRS;
            }
        }

        /// <summary>
        /// Only sets parameters the loaded SSRS report defines: the three logged-in user values,
        /// the CountyLogo preference text, and each report parameter whose name appears among the
        /// report's own parameter names.
        /// </summary>
        public void PopulateSSRSReportParameters()
        {
            if (SSRSView != null && SelectedReport != null)
            {
                var parameters = SSRSView.LocalReport.GetParameters().Select(x => x.Name);
                if (parameters.Contains("systemloggedinuserid"))
                {
                    SSRSView.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter("systemloggedinuserid", Singleton.LoggedInUser.Id.ToString()));
                }
                if (parameters.Contains("systemloggedinusername"))
                {
                    SSRSView.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter("systemloggedinusername", Singleton.LoggedInUser.UserName));
                }
                if (parameters.Contains("systemloggedinuserfullname"))
                {
                    SSRSView.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter("systemloggedinuserfullname", Singleton.LoggedInUser.FullName));
                }
                if (parameters.Contains("countylogo"))
                {
                    SSRSView.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter("countylogo", Singleton.Setting.GetPreference("CountyLogo").NullSafeTrim()));
                }
                foreach (ReportParameter rp in SelectedReport.ReportParameters.Where(x => parameters.Contains(x.Parameter)))
                {
                    SSRSView.LocalReport.SetParameters(GetReportParameter(rp));
                }
            }
        }

        /// <summary>
        /// Converts one parameter into an SSRS parameter: image parameters send their Base64 text,
        /// and multi-select parameters may expand into a list of values.
        /// </summary>
        private Microsoft.Reporting.WinForms.ReportParameter GetReportParameter(ReportParameter rp)
        {
            var paramName = rp.Parameter;
            var paramValue = new[] { rp.ParamValue };
            if (rp.IsImage)
            {
                paramValue[0] = rp.ImageBase64;
            }
            // kick out the .id from the list - but the user will still defaults, or All values. we have an implicit condition below that uses allselect and IN
            // making allselect null forces the condition value in the report
            else if (rp.AllSelect != null)
            {
                // Example: ParamValue "ALL" with AllSelect ["ALL","3","7",""] sends ["3","7"]; a
                // value such as "p.id" behaves the same, but ".id" only counts when it is not at
                // position 0.
                if (CultureInfo.CurrentCulture.CompareInfo.IndexOf(rp.ParamValue, ".id", CompareOptions.IgnoreCase) > 0 || rp.ParamValue == "ALL")
                    paramValue = rp.AllSelect.Where(x => x != paramValue[0] && !string.IsNullOrWhiteSpace(x)).ToArray();
            }
            return new Microsoft.Reporting.WinForms.ReportParameter(rp.Parameter, paramValue);
        }

        private string _processingMessage = "Running Report...";
        /// <summary>
        /// Progress text shown while busy; the batch and mail loops set per-item counts and reset
        /// it to "Running Report..." when done.
        /// </summary>
        public string ProcessingMessage
        {
            get
            {
                return _processingMessage;
            }
            set
            {
                _processingMessage = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ProcessingMessage")); }
            }
        }

        /// <summary>
        /// Temp path of the report file that Run last downloaded; ReportSource loads the Crystal
        /// document from it.
        /// </summary>
        private string _file = "";
        /// <summary>
        /// Holds the full case ID list while SaveToNonActiveCase runs. AssignMailNumbersIfNeeded*
        /// treat a non-empty value as a batch in progress and then do not derive a sale date from a
        /// single case.
        /// </summary>
        private string _caseIds = "";
        /// <summary>
        /// Renders the selected report once per listed case and saves the pages into that case's
        /// documents, then restores the full ID list and reruns the report on screen. The finally
        /// block restores state even when a Run fails and the loop returns early.
        /// </summary>
        private void SaveToNonActiveCase()
        {
            _caseIds = GetCaseIDsFromSelectedReport();
            String[] caseiddata = _caseIds.Split(new char[] { ',' });
            if (_caseIds.IsEmpty() == true || caseiddata.Length == 0)
            {
                _messageBoxService.Show("Please Select Some Cases", "Nothing Selected");
                return;
            }
            try
            {
                Case caseItem = null;
                int id = 0;
                TaxDeed.Domain.Entities.Document doc = null;
                RunningReportVisible = System.Windows.Visibility.Visible;
                CrystalReportVisible = System.Windows.Visibility.Collapsed;
                SSRSVisible = System.Windows.Visibility.Collapsed;
                TraceLogging.LogInfo("SaveToNonActiveCase: Case Loop Start");
                int itemnumber = 0;
                int totalBeingProcessed = caseiddata.Count();
                // Entries that do not parse to a positive ID, or whose case cannot be loaded, are
                // skipped without a message; the progress count still includes them.
                foreach (String s in caseiddata)
                {
                    itemnumber++;
                    ProcessingMessage = "Processing " + itemnumber + " of " + totalBeingProcessed;
                    DoEvents();
                    id = 0;
                    int.TryParse(s, out id);
                    if (id > 0)
                    {
                        caseItem = ServiceAgent.ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(id);
                        if (caseItem != null && caseItem.Id == id)
                        {
                            // Chooses which IDs the report runs with: the whole list, so every
                            // case gets the combined report; the IDs the service returns for this
                            // case and the report's CombinedPartyType; or just this case.
                            if (SelectedReport.ImageMultipleCasesAsSingleReport)
                            {
                                SetCaseIdInReportsByIDs(_caseIds);
                            }
                            else
                            {
                                if (SelectedReport.CombinePartyTypes)
                                {
                                    string combinedCaseIds = ServiceAgent.ServiceLocator.CaseManagementService.GetCaseIdsWithPartyType(s, caseiddata, SelectedReport.CombinedPartyType);
                                    SetCaseIdInReportsByIDs(combinedCaseIds);
                                }
                                // single case
                                else SetCaseIdInReportsByIDs(s);
                            }
                            // Run(false) builds _doc without touching the viewer, so the Crystal
                            // export below uses a document loaded for this case.
                            if (Run(false) == false)
                            {
                                return;
                            }
                            RunningReportVisible = System.Windows.Visibility.Visible;
                            CrystalReportVisible = System.Windows.Visibility.Collapsed;
                            SSRSVisible = System.Windows.Visibility.Collapsed;
            
                            String TempFile = System.IO.Path.GetTempFileName();
                            if (File.Exists(TempFile))
                            {
                                File.Delete(TempFile);
                            }
                            TempFile = TempFile + ".pdf";
                            if (File.Exists(TempFile))
                            {
                                File.Delete(TempFile);
                            }
                            if (SelectedReport.IsSSRS())
                            {
                                while (ReportsView.GetInstance().SSRSISRendering)
                                {
                                    DoEvents();
                                }
                                File.WriteAllBytes(TempFile, SSRSView.LocalReport.Render("PDF"));
                                while (ReportsView.GetInstance().SSRSISRendering)
                                {
                                    DoEvents();
                                }
                            }
                            else
                            {
                                _doc.ExportToDisk(ExportFormatType.PortableDocFormat, TempFile);
                            }
                            var newDoc = true;
                            // With AppendReportImages on, the first existing case document whose
                            // description matches the report's gets the new pages. Otherwise a new
                            // document is added with the "misc" type and the next sequence number,
                            // for example 4 when the case has 3 documents.
                            if (Setting.AppendReportImages)
                            {
                                foreach (var document in caseItem.Documents)
                                {
                                    if (document.Description.CompareValue() == SelectedReport.Description.CompareValue())
                                    {
                                        doc = document;
                                        newDoc = false;
                                        break;
                                    }
                                }
                            }
                            if (newDoc)
                            {
                                doc = new TaxDeed.Domain.Entities.Document();
                                doc.Description = "";
                                doc.DocumentTypeId = ServiceAgent.ServiceLocator.DocumentTypeService.GetAll().Where(t => t.ProgramControl == "misc").FirstOrDefault<DocumentType>().Id;
                                doc.Sequence = caseItem.Documents.Count + 1;
                                caseItem.Documents.Add(doc);
                                doc.Description = SelectedReport.Description;
                            }
                            byte[] imageBytes = null;

                            // The temp name always ends in ".pdf" here, so the PDF is converted to
                            // TIFF bytes before being split.
                            String ext = Path.GetExtension(TempFile);
                            switch (ext)
                            {
                                case ".tiff":
                                case ".tif":
                                    imageBytes = File.ReadAllBytes(TempFile);
                                    break;
                                case ".pdf":
                                    imageBytes = PDFConverter.GetTifFromPDF(File.ReadAllBytes(TempFile));
                                    break;
                                default:
                                    imageBytes = null;
                                    _messageBoxService.Show("Unsupported File Extension: " + Path.GetExtension(TempFile), "Unsupported File Extension");
                                    break;
                            }
                            if (imageBytes != null)
                            {
                                // Each TIFF page becomes a separate image on the document using
                                // the cached save properties; then the document is stamped and the
                                // whole case is saved.
                                List<byte[]> images = Tiff.ToSinglePages(imageBytes);
                                foreach (byte[] buffer in images)
                                {
                                    IImage image = doc.CreateNewImage();
                                    image.SetImageBytes(buffer, GetSaveProps());
                                }
                                doc = ServiceAgent.ServiceLocator.ImageManagementService.StampDocumentImage(caseItem, doc, -1);
                                ServiceAgent.ServiceLocator.CaseManagementService.Save(caseItem);
                            }
                            
                            if (File.Exists(TempFile))
                            {
                                File.Delete(TempFile);
                            }
                        }
                    }
                }
                TraceLogging.LogInfo("SaveToNonActiveCase: Case Loop End");
            }
            finally
            {
                // Puts the full ID list back into every report so the screen returns to the
                // multi-case selection, clears _caseIds to end batch mode, and reruns with the UI.
                SetCaseIdInReportsByIDs(_caseIds);
                _caseIds = "";
                RunningReportVisible = System.Windows.Visibility.Collapsed;
                if (SelectedReport.IsSSRS())
                {
                    SSRSVisible = System.Windows.Visibility.Visible;
                }
                else
                {
                    CrystalReportVisible = System.Windows.Visibility.Visible;
                }
                ProcessingMessage = "Running Report...";
                Run(true);
            }
        }

        public System.Windows.Input.ICommand CheckToExportReportForMailingCommand
        {
            get
            {
                return new DelegateCommand(CheckToExportReportForMailing);
            }
        }

        /// <summary>
        /// Option to automatically export a report for mailing - based on the presence of a target target folder in the settings
        /// </summary>
        private void CheckToExportReportForMailing()
        {
            // Runs only when a mail export folder is configured, a report is selected and the
            // report does mail integration; the export button uses the same folder check.
            if (Singleton.Setting.MailExportUNCPath.IsEmpty() || _selectedReport == null || !_selectedReport.DoesMailIntegration)
            {
                return;
            }
            TraceLogging.LogInfo("CheckToExportReportForMailing - Start");
            var caseids = GetCaseIDsFromSelectedReport();
            var mailList = ServiceAgent.ServiceLocator.CaseManagementService.GetAnyMailPartyAddresses(caseids);
            try
            {
                TraceLogging.LogInfo(string.Format("Restricted PartyCodes for Report: {0}", string.Join(",", _selectedReport.RestrictedPartyCodes.ToArray())));
                var itemCount = 0;
                foreach (PartyAddress address in mailList)
                {
                    itemCount++;
                    ProcessingMessage = string.Format("Exporting Mail {0} of {1}...", itemCount, mailList.Count);
                    TraceLogging.LogInfo(string.Format("Exporting Mail {0} of {1}...", itemCount, mailList.Count));
                    DoEvents();
                    // When the report restricts party codes, an address with a party type is
                    // skipped unless that type's code, lowercased, is in the list. Addresses
                    // without a party type are always exported.
                    if (address.PartyTypeID > 0 && _selectedReport.RestrictedPartyCodes.Count > 0)
                    {
                        var pt = Singleton.PartyTypes.FirstOrDefault(t => t.Id == address.PartyTypeID);
                        if (pt != null && pt.Id > 0 && !_selectedReport.RestrictedPartyCodes.Contains(pt.Code.NullSafeTrimToLower()))
                        {
                            TraceLogging.LogInfo(string.Format("Skipping party type  id={0}  code={1} desc={2}", pt.Id, pt.Code, pt.Description));
                            continue;
                        }
                    }
                    // Fetches or assigns the mail number for this address, report and sale date; a
                    // null result or one already marked as sent is skipped, so rerunning does not
                    // export the same mailing twice.
                    MailNumber mail = ServiceAgent.ServiceLocator.CaseManagementService.AssignMailNumberForMailIntegration(address, _selectedReport, _auctionDateID);
                    if (mail == null)
                    {
                        TraceLogging.LogInfo(string.Format("Mail is null  PartyAddress.ID={0} ReportID={1}  _auctionDateID={2} ", address.Id, _selectedReport.Id, _auctionDateID));
                    }
                    else
                    {
                        TraceLogging.LogInfo(string.Format("MailNumber Id={0} mailsent={1}  PartyAddress.ID={2} ReportID={3}  _auctionDateID={4} mail.partyid={5} mail.reportid={6} mail.auctionid={7}  ",
                            mail.Id, mail.SentToMailIntegration.GetValueOrDefault(), address.Id, _selectedReport.Id, _auctionDateID,
                            mail.PartyAddressId, mail.ReportID, mail.AuctonDateId));
                    }
                    if (mail == null || mail.SentToMailIntegration.GetValueOrDefault() == true)
                    {
                        TraceLogging.LogInfo("Skipping mail export since mail is null or already sent");
                        continue;
                    }
                    // Limits the report to this one address and case before the non-UI run, so
                    // each PDF holds a single mailing.
                    SelectedReport.FilterReportByPartyAddressID = address.Id;
                    SetCaseIdInReportsByIDs(address.CaseID.ToString());
                    if (Run(false) == false)
                    {
                        return;
                    }
                    RunningReportVisible = System.Windows.Visibility.Visible;
                    CrystalReportVisible = System.Windows.Visibility.Collapsed;
                    SSRSVisible = System.Windows.Visibility.Collapsed;
                    String TempFile = System.IO.Path.GetTempFileName();
                    if (File.Exists(TempFile))
                    {
                        File.Delete(TempFile);
                    }
                    TempFile = TempFile + ".pdf";
                    if (File.Exists(TempFile))
                    {
                        File.Delete(TempFile);
                    }
                    if (SelectedReport.IsSSRS())
                    {
                        while (ReportsView.GetInstance().SSRSISRendering)
                        {
                            DoEvents();
                        }
                        File.WriteAllBytes(TempFile, SSRSView.LocalReport.Render("PDF"));
                        while (ReportsView.GetInstance().SSRSISRendering)
                        {
                            DoEvents();
                        }
                    }
                    else
                    {
                        _doc.ExportToDisk(ExportFormatType.PortableDocFormat, TempFile);
                    }
                    var uncpath = Setting.MailExportUNCPath;
                    var documenttypeid = "0";
                    var doctype = Singleton.DocumentTypes.FirstOrDefault(t => t.Code.NullSafeTrimToLower() == _selectedReport.Code.NullSafeTrimToLower());
                    if (doctype != null)
                    {
                        documenttypeid = doctype.Id.ToString();
                    }
                    // The file name is the configured path with nothing inserted, then the
                    // description, case ID, address ID and report ID. Example: description
                    // "FinalNotice", case 120, address 45, report 7 gives
                    // "FinalNotice_120_45_7.pdf"; the setting therefore needs its trailing
                    // separator.
                    uncpath += _selectedReport.SimpleFileSafeDescriptionNoSpace + "_";
                    uncpath += address.CaseID + "_" + address.Id + "_" + _selectedReport.Id + ".pdf";
                    // An existing file with that name is deleted so File.Move does not fail, and
                    // only after the move is the mail number marked as sent and saved.
                    if (File.Exists(uncpath))
                    {
                        File.Delete(uncpath);
                    }
                    TraceLogging.LogInfo("Exporting mail file = " + uncpath);
                    File.Move(TempFile, uncpath);
                    mail.SentToMailIntegration = true;
                    ServiceAgent.ServiceLocator.MailNumberService.ModifyAndUpdateDBCopy(mail);
                    TraceLogging.LogInfo("Updating mail sent");
                }
            }
            finally
            {
                // Clears the address filter and restores the original case IDs, so the report
                // shows all cases again when it is rerun with the UI.
                SelectedReport.FilterReportByPartyAddressID = 0;
                SetCaseIdInReportsByIDs(caseids);
                _caseIds = "";
                RunningReportVisible = System.Windows.Visibility.Collapsed;
                TraceLogging.LogInfo("CheckToExportReportForMailing - End");
                if (SelectedReport.IsSSRS())
                {
                    SSRSVisible = System.Windows.Visibility.Visible;
                }
                else
                {
                    CrystalReportVisible = System.Windows.Visibility.Visible;
                }
                ProcessingMessage = "Running Report...";
                Run(true);
            }
        }

        /// <summary>
        /// Height of the grid print area: 38 when ReportGridPrintPreview is 1 or 2, otherwise 0,
        /// which hides it; ShowGridPrint uses the same test.
        /// </summary>
        public double PrintSearchHeight
        {
            get
            {
                if (Setting.ReportGridPrintPreview == 1 || Setting.ReportGridPrintPreview == 2)
                {
                    return 38.0;
                }
                return 0.0;
            }
        }
        public bool ShowGridPrint
        {
            get
            {
                if (Setting.ReportGridPrintPreview == 1 || Setting.ReportGridPrintPreview == 2)
                {
                    return true;
                }
                return false;
            }
        }

        private DocumentImageSaveProps _diProps = null;
        /// <summary>
        /// Image save properties built once from all settings and reused for every page saved in
        /// this instance.
        /// </summary>
        public DocumentImageSaveProps GetSaveProps()
        {
            if (_diProps == null)
            {

                _diProps = new DocumentImageSaveProps(ServiceAgent.ServiceLocator.SettingService.GetAll());
            }
            return _diProps;
        }


        public System.Windows.Input.ICommand EmailReportCommand
        {
            get
            {
                return new DelegateCommand(EmailReport);
            }
        }
        /// <summary>
        /// Renders the current report to a PDF named after its description in the temp folder,
        /// hands the path to OutlookEmail.CreateEMail and deletes the file when that call returns.
        /// Invalid file-name and path characters are stripped, so "Tax/Deed: Notice" becomes
        /// "TaxDeed Notice.pdf".
        /// </summary>
        private void EmailReport()
        {
            if (_selectedReport == null || (_selectedReport.IsCrystalReport() && _doc == null))
            {
                return;
            }
            try
            {
                RunningReportVisible = System.Windows.Visibility.Visible;
                String TempFile = System.IO.Path.GetTempPath();
                if (TempFile.EndsWith("\\") == false)
                {
                    TempFile = TempFile + "\\";
                }
                String FileName = SelectedReport.Description.NullSafeTrim();
                foreach (char ch in Path.GetInvalidFileNameChars())
                {
                    FileName = FileName.Replace(ch.ToString(), "");
                }
                foreach (char ch in Path.GetInvalidPathChars())
                {
                    FileName = FileName.Replace(ch.ToString(), "");
                }
                TempFile = TempFile + FileName + ".pdf";
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }
                if (SelectedReport.IsSSRS())
                {
                    while (ReportsView.GetInstance().SSRSISRendering)
                    {
                        DoEvents();
                    }
                    File.WriteAllBytes(TempFile, SSRSView.LocalReport.Render("PDF"));
                    while (ReportsView.GetInstance().SSRSISRendering)
                    {
                        DoEvents();
                    }
                }
                else
                {
                    _doc.ExportToDisk(ExportFormatType.PortableDocFormat, TempFile);
                }
                OutlookEmail.CreateEMail("", "", "", TempFile);
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }
            }
            finally
            {
                RunningReportVisible = System.Windows.Visibility.Collapsed;
            }
        }

        public System.Windows.Input.ICommand ExportToFixedTextCommand
        {
            get
            {
                return new DelegateCommand(ExportToFixedText);
            }
        }
        /// <summary>
        /// The file dialog comes first; when no Crystal document is loaded, the method then returns
        /// without writing anything. SSRS and grid reports are not exported here.
        /// </summary>
        private void ExportToFixedText()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Export Current Report As Text";
            saveFileDialog.Filter = "Text|*.txt";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (_selectedReport == null || !_selectedReport.IsCrystalReport() || _doc == null)
                {
                    return;
                }
                try
                {
                    RunningReportVisible = System.Windows.Visibility.Visible;
                    _doc.ExportToDisk(ExportFormatType.Text, saveFileDialog.FileName);
                }
                finally
                {
                    RunningReportVisible = System.Windows.Visibility.Collapsed;
                }
            }

        }

        public System.Windows.Input.ICommand ExportSearchGridToFileCommand
        {
            get
            {
                return new DelegateCommand(ExportSearchGridToFile);
            }
        }
        /// <summary>
        /// A single-column result is written as one value per line with no header. Otherwise a
        /// comma-joined header line is followed by one line per row holding each field's ToString
        /// text, so columns Id and Name with row 5, Smith give "Id,Name" then "5,Smith".
        /// </summary>
        private void ExportSearchGridToFile()
        {
            if (ReportData == null)
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Export Current Report As Text";
            sfd.Filter = "Text|*.txt";
            var dr = sfd.ShowDialog();
            if (dr != DialogResult.OK) return;

            var file = sfd.FileName;
            var dt = ReportData;

            if (dt.Columns.Count == 1)
            {
                // special case single column setups where we just put a list of values
                var sb1 = new System.Text.StringBuilder();
                foreach (DataRow dr2 in dt.Rows)
                {
                    sb1.AppendLine(dr2[0].ToString());
                }

                File.WriteAllText(file, sb1.ToString());
                return;
            }

            var sb = new System.Text.StringBuilder();
            var headers = dt.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            sb.AppendLine(string.Join(",", headers));

            foreach (DataRow dr2 in dt.Rows)
            {
                var fields = dr2.ItemArray.Select(field => field.ToString());
                sb.AppendLine(string.Join(",", fields));
            }

            File.WriteAllText(file, sb.ToString());
        }

        public System.Windows.Input.ICommand PrintMultiCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(PrintMultiCase);
            }
        }
        /// <summary>
        /// Gets cases from the selection window, keeps its sale date for mail numbering, joins the
        /// checked case IDs with commas (for example 10, 22 and 31 give "10,22,31"), stamps them
        /// into every report and runs. A cancelled window or no checked cases changes nothing.
        /// </summary>
        private void PrintMultiCase()
        {
            SelectCasesParms parms = NavigationController.ShowSelectCasesWindow();
            List<SearchResult> selectedCases = null;
            if (parms != null)
                selectedCases = parms.Results;

            if (selectedCases == null)
            {
                return;
            }

            // Case selected from sale date, record it for potential use - NCOA for instance.
            _auctionDateID = parms.AuctionDateId;
            string selected = "";
            foreach (SearchResult sr in selectedCases)
            {
                if (sr.Selected == true)
                {
                    if (selected.IsEmpty() == false)
                    {
                        selected = selected + ",";
                    }
                    selected = selected + sr.CaseId;
                }
            }
            if (selected.IsEmpty() == false)
            {
                SetCaseIdInReportsByIDs(selected);
                Run(true);
            }
        }

        public System.Windows.Input.ICommand ToggleHiddenParametersCommand
        {
            get
            {
                return new SimpleDelegateCommand(ToggleHiddenParameters);
            }
        }
        /// <summary>
        /// Flips the static ForceVisible flag shared by all parameters, then reassigns the
        /// selection so the setter raises visibility and refreshes the editor.
        /// </summary>
        public void ToggleHiddenParameters()
        {
            ReportParameter.ForceVisible = !ReportParameter.ForceVisible;
            SelectedReport = SelectedReport;
        }

        public System.Windows.Input.ICommand ShowSQLCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowSQL);
            }
        }
        /// <summary>
        /// Writes the report description as an SQL comment line followed by its query text to a
        /// temp .txt file and opens it through the shell's default handler; a failure to delete an
        /// earlier file of that name is ignored.
        /// </summary>
        private void ShowSQL()
        {
            if (_selectedReport == null)
            {
                return;
            }
            String file = System.IO.Path.GetTempFileName();
            file = file + ".txt";
            try
            {
                File.Delete(file);
            }
            catch
            {

            }
            File.WriteAllText(file, "-- " + _selectedReport.Description + "\r\n\r\n" + _selectedReport.ReportText);
            System.Diagnostics.Process.Start(file);
        }

        public System.Windows.Input.ICommand PrintReportCommand
        {
            get
            {
                return new SimpleDelegateCommand(PrintReport);
            }
        }
        /// <summary>
        /// The printer is the LabelPrinter setting when the program control contains "label",
        /// otherwise the ReportPrinter setting, and the default print queue when that setting is
        /// empty. SSRS reports are printed by the view with one copy; Crystal reports need a loaded
        /// _doc.
        /// </summary>
        private void PrintReport()
        {
            if (SelectedReport.IsSSRS())
            {
                string printer = "";
                if (_selectedReport != null && _selectedReport.ProgramControl.CompareValue().IndexOf("label") > -1)
                {
                    if (TaxDeed.WPF.Properties.Settings.Default.LabelPrinter.IsEmpty() == false)
                    {
                        printer = TaxDeed.WPF.Properties.Settings.Default.LabelPrinter;
                    }
                    else
                    {
                        printer = LocalPrintServer.GetDefaultPrintQueue().Name;
                    }
                }
                else
                {
                    if (TaxDeed.WPF.Properties.Settings.Default.ReportPrinter.IsEmpty() == false)
                    {
                        printer = TaxDeed.WPF.Properties.Settings.Default.ReportPrinter;
                    }
                    else
                    {
                        printer = LocalPrintServer.GetDefaultPrintQueue().Name;
                    }
                }
                TaxDeed.WPF.Views.ReportsView.GetInstance().PrintSSRSReport(1, printer);
                return;
            }
            if (_doc == null)
            {
                return;
            }
            if (_selectedReport != null && _selectedReport.ProgramControl.CompareValue().IndexOf("label") > -1)
            {
                if (TaxDeed.WPF.Properties.Settings.Default.LabelPrinter.IsEmpty() == false)
                {
                    _doc.PrintOptions.PrinterName = TaxDeed.WPF.Properties.Settings.Default.LabelPrinter;
                }
                else
                {
                    _doc.PrintOptions.PrinterName = LocalPrintServer.GetDefaultPrintQueue().Name;
                }
            }
            else
            {
                if (TaxDeed.WPF.Properties.Settings.Default.ReportPrinter.IsEmpty() == false)
                {
                    _doc.PrintOptions.PrinterName = TaxDeed.WPF.Properties.Settings.Default.ReportPrinter;
                }
                else
                {
                    _doc.PrintOptions.PrinterName = LocalPrintServer.GetDefaultPrintQueue().Name;
                }
            }
            // One collated copy; start and end page 0 print the whole document.
            _doc.PrintToPrinter(1, true, 0, 0);
        }

        #endregion

        #region Tasks - Grid Printing
        /// <summary>
        /// Sale date used for mail numbering: set from the case selection window, reset when a case
        /// opens, and derived from a single case when still 0.
        /// </summary>
        private long _auctionDateID = 0;
        private DataTable GetReportDT()
        {
            if (SelectedReport == null)
            {
                return null;
            }
            return ServiceAgent.ServiceLocator.ReportRunnerService.GetReportDataTable(SelectedReport);
        }
        private System.Data.DataTable _dataTable;
        /// <summary>
        /// When empty, it falls back to the table cached in Singleton and switches the screen to
        /// the grid. Setting it drops the collection view so SearchResultsCollection rebuilds from
        /// the new rows, and notifies both.
        /// </summary>
        public System.Data.DataTable ReportData
        {
            get
            {
                if (_dataTable == null && Singleton.ReportData != null)
                {
                    _searchResultsCollection = null;
                    _dataTable = Singleton.ReportData;
                    CrystalReportVisible = System.Windows.Visibility.Collapsed;
                    SearchGridVisible = System.Windows.Visibility.Visible;
                    SSRSVisible = System.Windows.Visibility.Collapsed;
                }
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                PropertyChanged(this, new PropertyChangedEventArgs("ReportData"));
                _searchResultsCollection = null;
                PropertyChanged(this, new PropertyChangedEventArgs("SearchResultsCollection"));
            }
        }
        private QueryableCollectionView _searchResultsCollection;
        /// <summary>
        /// Built lazily over the current rows; the grid's sorting and filtering act on this view,
        /// and ShowCase walks it in that order.
        /// </summary>
        public QueryableCollectionView SearchResultsCollection
        {
            get
            {
                if (_searchResultsCollection == null && ReportData != null)
                {
                    _searchResultsCollection = new QueryableCollectionView(ReportData.Rows);
                }
                return _searchResultsCollection;
            }
        }
        private DataRow _selectedRow;
        public DataRow SelectedRow
        {
            get
            {
                return _selectedRow;
            }
            set
            {
                _selectedRow = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedRow"));
            }
        }
        public bool IsSSRSReport
        {
            get
            {
                if (SelectedReport != null && SelectedReport.IsSSRS())
                {
                    return true;
                }
                return false;
            }
        }
        private double _reportMargin = 0;
        public double ReportMargin
        {
            get
            {
                return _reportMargin;
            }
            set
            {
                _reportMargin = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ReportMargin")); }
            }
        }

        private System.Windows.Visibility _crystalReportVisible = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility CrystalReportVisible
        {
            get
            {
                return _crystalReportVisible;
            }
            set
            {
                _crystalReportVisible = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("CrystalReportVisible")); }
            }
        }

        private System.Windows.Visibility _ssrsVisible = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility SSRSVisible
        {
            get
            {
                return _ssrsVisible;
            }
            set
            {
                _ssrsVisible = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("SSRSVisible")); }
            }
        }


        private System.Windows.Visibility _searchGridVisible;
        public System.Windows.Visibility SearchGridVisible
        {
            get
            {
                return _searchGridVisible;
            }
            set
            {
                _searchGridVisible = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("SearchGridVisible")); }
            }
        }

        private System.Windows.Visibility _runningReportVisible = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Drives the busy indicator; IsBusy is computed from it, so both change notifications are
        /// raised together.
        /// </summary>
        public System.Windows.Visibility RunningReportVisible
        {
            get
            {
                return _runningReportVisible;
            }
            set
            {
                _runningReportVisible = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("RunningReportVisible"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
                }
            }
        }
        public bool IsBusy
        {
            get
            {
                return _runningReportVisible == System.Windows.Visibility.Visible;
            }
        }
        public System.Windows.Input.ICommand RunCommand
        {
            get
            {
                return new SimpleDelegateCommand(RunReport);
            }
        }

        private void RunReport()
        {
            Run(true);
        }

        /// <summary>
        /// Checks the selection and its parameters, assigns mail numbers, then handles each report
        /// kind in turn: Crystal, search grid and SSRS. With showingUI false the Crystal document
        /// is loaded directly and the visibility flags are left alone, so batch loops can export
        /// without redrawing. It returns false on any failure, after showing a message.
        /// </summary>
        private bool Run(bool showingUI = true)
        {
            if (SelectedReport == null)
            {
                _messageBoxService.Show("Please Select a Report To Run", "Nothing Selected");
                return false;
            }
            if (SelectedReport.ParametersAreSet == false)
            {
                // A missing case parameter gets its own message so the user knows to open a case
                // rather than fill in fields.
                if (SelectedReport.HasCaseParameter && !SelectedReport.CaseParameterSet)
                {
                    _messageBoxService.Show("Please Open a Case First to Run this Report", "Case Not Open");
                }
                else
                {
                    _messageBoxService.Show("Please Fill Out All Report Paramters", "Missing Parameters");
                }
                return false;
            }
            TraceLogging.LogInfo("ReportViewModel.Run - Start");

            // Mail-integration reports and ordinary mail-numbered reports assign numbers
            // differently; a failure in either stops the run before anything is rendered.
            if (SelectedReport.DoesMailIntegration)
            {
                if (AssignMailNumbersIfNeededForMailIntegration() == false)
                {
                    return false;
                }
            }
            else
            {
                if (AssignMailNumbersIfNeeded() == false)
                {
                    return false;
                }
            }
            if (showingUI)
            {
                RunningReportVisible = System.Windows.Visibility.Visible;
                SearchGridVisible = System.Windows.Visibility.Collapsed;
                CrystalReportVisible = System.Windows.Visibility.Collapsed;
                SSRSVisible = System.Windows.Visibility.Collapsed;
            }
            if (SelectedReport.IsCrystalReport())
            {
                byte[] data = ServiceAgent.ServiceLocator.ReportRunnerService.GetReportFile(SelectedReport);
                if (data == null)
                {
                    TraceLogging.LogInfo("ReportViewModel.Run - Report Not Found - End");
                    _messageBoxService.Show("Report File for Selected Report Not Found", "Report File Missing");
                    RunningReportVisible = System.Windows.Visibility.Collapsed;
                    return false;
                }
                _file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllBytes(_file, data);
                // The previous document is closed and disposed, with any failure ignored, and then
                // cleared so ReportSource loads the new file.
                if (_doc != null)
                {
                    try
                    {
                        _doc.Close();
                    }
                    catch { }
                    try
                    {
                        _doc.Dispose();
                    }
                    catch { }
                }
                _doc = null;              
                // this for a workaround for slow display issue
                if (showingUI)
                {
                    ReportMargin = 1000;
                    CrystalReportVisible = System.Windows.Visibility.Visible;
                    // Publishing ReportSource runs its getter, which loads the document, fills
                    // parameters and data, and gives it to the viewer; the margin is set to 1000
                    // before and 0 after this call.
                    this.GetEvent<RunReport>().Publish(ReportSource);
                    ReportMargin = 0;
                    SearchGridVisible = System.Windows.Visibility.Collapsed;
                    RunningReportVisible = System.Windows.Visibility.Collapsed;
                    this.GetEvent<TaxDeed.WPF.Events.ZoomReport>().Publish(0);
                }
                else
                {
                    // Same loading steps as the ReportSource getter, done directly because no
                    // viewer is involved.
                    _doc = new ReportDocument();
                    _doc.Load(_file);
                    SetParamters(_doc);
                    DataTable dt = GetReportDT();
                    LoadParameterImages(dt, SelectedReport);
                    if (dt != null)
                    {
                        SetDataSource(_doc, dt);
                    }
                }
            }
            if (SelectedReport.IsSearchGridReport())
            {
                ReportData = ServiceAgent.ServiceLocator.ReportRunnerService.GetReportDataTable(SelectedReport);
                SearchGridVisible = System.Windows.Visibility.Visible;
                CrystalReportVisible = System.Windows.Visibility.Collapsed;
                RunningReportVisible = System.Windows.Visibility.Collapsed;
                SSRSVisible = System.Windows.Visibility.Collapsed;
            }

            if (SelectedReport.IsSSRS())
            {
                byte[] data = ServiceAgent.ServiceLocator.ReportRunnerService.GetReportFile(SelectedReport);
                if (data == null)
                {
                    TraceLogging.LogInfo("ReportViewModel.Run - Report Not Found - End");
                    _messageBoxService.Show("Report File for Selected Report Not Found", "Report File Missing");
                    RunningReportVisible = System.Windows.Visibility.Collapsed;
                    return false;
                }
                _file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllBytes(_file, data);
                ReportData = ServiceAgent.ServiceLocator.ReportRunnerService.GetReportDataTable(SelectedReport);
                LoadParameterImages(ReportData, SelectedReport);
                // A fresh viewer is created for each run and pointed at the downloaded file.
                // External images are enabled, and the data source takes the report's first data
                // source name, falling back to the report Code when the report names none.
                ReportsView.GetInstance().CreateNewSSRSReport();
                SSRSView.LocalReport.ReportPath = _file;
                SSRSView.LocalReport.EnableExternalImages = true;
                var datasources = SSRSView.LocalReport.GetDataSourceNames().ToList();
                string key = SelectedReport.Code;
                if (datasources.Count > 0) { key = datasources[0]; }
                ReportDataSource rds = new ReportDataSource(key, ReportData);
                SSRSView.LocalReport.DataSources.Clear();
                SSRSView.LocalReport.DataSources.Add(rds);
                PopulateSSRSReportParameters();
                SSRSView.PageCountMode = PageCountMode.Estimate;
                SSRSView.RefreshReport();
                // Waits for rendering so the page info and any export that follows see a complete
                // report.
                while (ReportsView.GetInstance().SSRSISRendering)
                {
                    DoEvents();
                }
                SearchGridVisible = System.Windows.Visibility.Collapsed;
                CrystalReportVisible = System.Windows.Visibility.Collapsed;
                SSRSVisible = System.Windows.Visibility.Visible;
                RunningReportVisible = System.Windows.Visibility.Collapsed;
                TaxDeed.WPF.Views.ReportsView.GetInstance().UpdatePageInfo();
            }
            TraceLogging.LogInfo("ReportViewModel.Run - End");
            return true;
        }
        /// <summary>
        /// Only for reports that require mail numbers. Non-surplus mailings need a sale date: with
        /// a single case and no batch in progress, it is taken from that case (for example case 57
        /// with sale date 12 sets _auctionDateID to 12), and otherwise the cases must have come
        /// from a sale-date selection. Surplus mailings skip that check. Each party address of the
        /// cases then gets a mail number.
        /// </summary>
        private bool AssignMailNumbersIfNeeded()
        {
            List<PartyAddress> addresses = null;
            TraceLogging.LogInfo("ReportViewModel.AssignMailNumbersIfNeeded - Start");
            if (SelectedReport.RequireMailNumbers.GetValueOrDefault())
            {
                String caseidstring = GetCaseIDsFromSelectedReport();
                if (!SelectedReport.SurplusMailing.GetValueOrDefault())
                {
                    if (_auctionDateID == 0 && caseidstring.Contains(',') == false && _caseIds.IsEmpty())
                    {
                        Case item = ServiceAgent.ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(GetCaseIDFromSelectedReport());
                        if (item != null)
                        {
                            _auctionDateID = item.AuctionDateId.GetValueOrDefault();
                        }
                        if (_auctionDateID == 0)
                        {
                            _messageBoxService.Show("Sale Date Not Set On Case - Mail Number Will Not Get Assigned",
                                "Sale Date Missing");
                            return false;
                        }
                    }
                    if (_auctionDateID == 0)
                    {
                        _messageBoxService.Show("Selected Cases Not Chosen From Sale Date - Mail Numbers Will Not Get Assigned",
                            "Selection Not From Sale Date");
                        return false;
                    }
                }
                addresses = ServiceAgent.ServiceLocator.CaseManagementService.GetPartyAddresses(caseidstring);
                foreach (PartyAddress address in addresses)
                {
                    ServiceAgent.ServiceLocator.CaseManagementService.AssignMailNumber(address, _auctionDateID, SelectedReport.SurplusMailing.GetValueOrDefault());
                }
            }
            TraceLogging.LogInfo("ReportViewModel.AssignMailNumbersIfNeeded - End");
            return true;
        }

        /// <summary>
        /// The report SQL must contain "where pa.id = pa.id"; the check lowercases the text, so
        /// letter case does not matter but the spacing must match. Reports marked once per auction
        /// need a sale date worked out as in AssignMailNumbersIfNeeded, and then each mail party
        /// address of the cases gets a number.
        /// </summary>
        private bool AssignMailNumbersIfNeededForMailIntegration()
        {
            TraceLogging.LogInfo("ReportViewModel.AssignMailNumbersIfNeededForMailIntegration - Start");
            if (SelectedReport.DoesMailIntegration)
            {
                if (!SelectedReport.ReportText.NullSafeTrimToLower().Contains("where pa.id = pa.id"))
                {
                    _messageBoxService.Show("Report SQL Not Setup for Mail Integration missing:\nwhere pa.Id = pa.Id",
                        "Report Not Setup for Mail Integration");
                    return false;
                }

                String caseidstring = GetCaseIDsFromSelectedReport();
                if (SelectedReport.MailIntegrationOncePerAuction.GetValueOrDefault())
                {
                    if (_auctionDateID == 0 && caseidstring.Contains(',') == false && _caseIds.IsEmpty())
                    {
                        Case item = ServiceAgent.ServiceLocator.CaseManagementService.GetCaseAndReceiptsById(GetCaseIDFromSelectedReport());
                        if (item != null)
                        {
                            _auctionDateID = item.AuctionDateId.GetValueOrDefault();
                        }
                        if (_auctionDateID == 0)
                        {
                            _messageBoxService.Show("Sale Date Not Set On Case - Mail Integration cannot proceed",
                                "Sale Date Missing");
                            return false;
                        }
                    }
                    if (_auctionDateID == 0)
                    {
                        _messageBoxService.Show("Selected Cases Not Chosen From Sale Date - Mail Integration cannot proceed",
                            "Selection Not From Sale Date");
                        return false;
                    }
                }
                List<PartyAddress> addresses = ServiceAgent.ServiceLocator.CaseManagementService.GetAnyMailPartyAddresses(caseidstring);
                foreach (PartyAddress address in addresses)
                {
                    ServiceAgent.ServiceLocator.CaseManagementService.AssignMailNumberForMailIntegration(address, SelectedReport, _auctionDateID);
                }
            }
            TraceLogging.LogInfo("ReportViewModel.AssignMailNumbersIfNeededForMailIntegration - End");
            return true;
        }

        public System.Windows.Input.ICommand ShowCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowCase);
            }
        }
        /// <summary>
        /// Needs a "caseid" column and a selected row. It opens the case detail workspace and
        /// publishes a copy of every row in the grid's current view order, with the selected row's
        /// position in that order. Example: selecting the third visible row publishes index 2; if
        /// the row is not found, the index ends at the last row.
        /// </summary>
        private void ShowCase()
        {
            DataTable dataTable = ReportData;
            int columnIndex = 0;
            foreach (DataColumn colData in dataTable.Columns)
            {
                if (colData.ColumnName.NullSafeTrim().ToLower() == "caseid")
                {
                    DataRow row = SelectedRow;
                    object caseid = row[columnIndex];
                    int caseidvalue = 0;
                    int.TryParse(caseid.ToString(), out caseidvalue);
                    NavigationController.NavigateToWorkspace(Workspace.CaseDetail);
                    DataTable caseTable = ReportData.Clone();
                    int selectedIndex = -1;
                    bool found = false;
                    foreach (DataRow rowData in this.SearchResultsCollection)
                    {
                        caseTable.ImportRow(rowData);
                        if (found == false)
                        {
                            selectedIndex++;
                            if (rowData.Equals(this.SelectedRow))
                            {
                                found = true;
                            }
                        }
                    }
                    this.GetEvent<OpenReportCases>().Publish(new OpenReportCasesPayload(caseTable, selectedIndex));
                    return;
                }
                columnIndex++;
            }
        }
        /// <summary>
        /// Position of SelectedRow in the raw Rows order, ignoring grid sorting, or -1 when it is
        /// absent.
        /// </summary>
        private int GetRowIndex()
        {
            int counter = -1;
            foreach (DataRow rowData in ReportData.Rows)
            {
                counter++;
                if (rowData.Equals(SelectedRow))
                {
                    return counter;
                }
            }
            return -1;
        }
        public System.Windows.Input.ICommand ShowHomeCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowHome);
            }
        }
        public void ShowHome()
        {
            CacheReportData();
            NavigationController.NavigateToWorkspace(Workspace.Home);
        }
        /// <summary>
        /// Runs only when the SkipReportScreenCache setting is true. It stores the list and either
        /// the Crystal document (a Crystal selection) or the grid data (any other selection) in
        /// Singleton, so the next instance of this view model restores the screen through the
        /// Reports, ReportSource and ReportData getters.
        /// </summary>
        private void CacheReportData()
        {
            if (Properties.Settings.Default.SkipReportScreenCache == false)
            {
                return;
            }
            Singleton.Reports = Reports;
            if (SelectedReport != null)
            {
                if (SelectedReport.IsCrystalReport())
                {
                    Singleton.ReportSource = ReportSource;
                    Singleton.ReportData = null;
                    return;
                }
                Singleton.ReportSource = null;
                Singleton.ReportData = ReportData;
                return;
            }
            Singleton.ReportSource = null;
            Singleton.ReportData = null;
        }

        public System.Windows.Input.ICommand ShowMenuCommand
        {
            get
            {
                return new SimpleDelegateCommand(ShowMenu);
            }
        }
        public void ShowMenu()
        {
            CacheReportData();
            NavigationController.ShowNavigationMenu();
        }

        public System.Windows.Input.ICommand OpenCurrentCaseCommand
        {
            get
            {
                return new SimpleDelegateCommand(OpenCurrentCase);
            }
        }
        public void OpenCurrentCase()
        {
            NavigationController.NavigateToWorkspace(Workspace.CurrentCase);
        }

        /// <summary>
        /// Visible only while the navigation controller reports a loaded case; CaseOpened raises
        /// its change notification.
        /// </summary>
        public System.Windows.Visibility CurrentCaseLoaded
        {
            get
            {
                if (NavigationController.CurrentCaseLoaded)
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        private ReportFilterEnum _reportsFilter = ReportFilterEnum.All;
        /// <summary>
        /// Notifies on every assignment, but only a real change nulls Reports so the list is
        /// rebuilt with the new filter on next read.
        /// </summary>
        public ReportFilterEnum ReportsFilter
        {
            get
            {
                return _reportsFilter;
            }
            set
            {
                bool changing = _reportsFilter != value;
                _reportsFilter = value;
                if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ReportsFilter")); }
                if (changing)
                {
                    Reports = null;
                }
            }
        }

        #endregion
        #region Labels
        public string CaseNumberLabel
        {
            get
            {
                return Singleton.Setting.CaseNumberLabel;
            }
        }
        /// <summary>
        /// Builds labels from the configured case label, so "Parcel" gives "Select Parcels" here
        /// and "Add To Parcel(s)" below.
        /// </summary>
        public string SelectCasesLabel
        {
            get
            {
                return "Select " + Singleton.Setting.CaseLabel + "s";
            }
        }
        public string AddToCasesLabel
        {
            get
            {
                return "Add To " + Singleton.Setting.CaseLabel + "(s)";
            }
        }
        /// <summary>
        /// Shown when a mail export folder is configured, the same condition that lets
        /// CheckToExportReportForMailing run.
        /// </summary>
        public bool ShowExportMailingsButton
        {
            get
            {
                return !Singleton.Setting.MailExportUNCPath.IsEmpty();
            }
        }
        #endregion
    }

    /// <summary>
    /// Filter for the Reports list: All keeps every report, Reports drops those of type "search",
    /// and Searches keeps only them.
    /// </summary>
    public enum ReportFilterEnum
    {
        All,
        Reports,
        Searches,
    }
}
