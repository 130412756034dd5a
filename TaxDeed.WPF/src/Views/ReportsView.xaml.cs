/*
 * Hosts two report viewers, a Crystal Reports viewer (crviewer) and an SSRS ReportViewer (SSRS),
 * and sends paging, printing and export to whichever one the view model's IsSSRSReport flag
 * selects. On construction it subscribes to event-aggregator events that load Crystal documents
 * and refresh the parameter grid filter; UnSubscribeToEvents removes the same handlers. Every
 * navigation handler changes the page on the active viewer and then calls UpdatePageInfo to resync
 * the buttons and the page label. SSRS printing renders the local report into per-page EMF streams
 * kept in m_streams, and a PrintDocument then draws them using m_currentPageIndex as a shared
 * cursor.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Reporting.WinForms;
using SAPBusinessObjects.WPF.Viewer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using TaxDeed.Infrastructure.CrossCutting.Utilities.EMail;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.WPF.ClientServices.ServiceLocator;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using TaxDeed.WPF.ClientServices.MessageboxService;
using CrystalDecisions.CrystalReports.Engine;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportsView.xaml
    /// </summary>
    public partial class ReportsView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Holds the most recently constructed view for GetInstance; each new instance overwrites
        /// it.
        /// </summary>
        private static ReportsView _this;
        /// <summary>
        /// True between the SSRS RenderingBegin and RenderingComplete events; read through
        /// SSRSISRendering.
        /// </summary>
        private bool _ssrsRendering = false;
        private IMessageBoxService _messageBoxService;
        public ReportsView()
        {
            _this = this;
            InitializeComponent();
            // Restores the parameter row height that UserControl_Unloaded saved, so the splitter
            // position carries over between sessions.
            paramterHeight.Height = new GridLength(TaxDeed.WPF.Properties.Settings.Default.ParamterRowHeight);
            _messageBoxService = SimpleServiceLocator.Instance.Get<IMessageBoxService>();
            SubScribeToEvents();

            // TotalPageNumber is a dependency property, so a property descriptor hook is the way
            // to be told when the Crystal page count changes; OnPageCountChanged answers by
            // jumping to page 1.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(SAPBusinessObjects.WPF.Viewer.ViewerCore.TotalPageNumberProperty, typeof(SAPBusinessObjects.WPF.Viewer.ViewerCore));
            dpd.AddValueChanged(crviewer.ViewerCore, OnPageCountChanged);

            // CreateNewSSRSReport attaches these same two handlers to any replacement viewer,
            // keeping _ssrsRendering in step.
            SSRS.RenderingBegin += SSRS_RenderingBegin;
            SSRS.RenderingComplete += SSRS_RenderingComplete;
            // Window.GetWindow walks up to the hosting window and yields null if the control is
            // not yet inside one.
            crviewer.Owner = Window.GetWindow(this);
        }
        public static ReportsView GetInstance()
        {
            return _this;
        }

        #region IUnSubScribe Implements
        /// <summary>
        /// The delegates added here must match the ones removed in UnSubscribeToEvents, or the
        /// aggregator keeps calling this view.
        /// </summary>
        private void SubScribeToEvents()
        {
            GetEvent<TaxDeed.WPF.Events.RunReport>().Subscribe(RunReport);
            GetEvent<TaxDeed.WPF.Events.ZoomReport>().Subscribe(ZoomReport);
            GetEvent<TaxDeed.WPF.Events.RefreshReportParams>().Subscribe(RefreshFilter);
        }

        public void UnSubscribeToEvents()
        {
            GetEvent<TaxDeed.WPF.Events.RunReport>().Unsubscribe(RunReport);
            GetEvent<TaxDeed.WPF.Events.ZoomReport>().Unsubscribe(ZoomReport);
            GetEvent<TaxDeed.WPF.Events.RefreshReportParams>().Unsubscribe(RefreshFilter);
        }

        /// <summary>
        /// Writes the current parameter row height to user settings and saves them; the constructor
        /// reads the value back.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TaxDeed.WPF.Properties.Settings.Default.ParamterRowHeight = paramterHeight.Height.Value;
            TaxDeed.WPF.Properties.Settings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Fires whenever the Crystal total page count changes, such as after a new document loads.
        /// Passing null event args is fine because First_Click does not read them, and it also
        /// refreshes the navigation state.
        /// </summary>
        private void OnPageCountChanged(object sender, EventArgs e)
        {
            this.First_Click(this, null);
        }
        private bool _last = false;
        /// <summary>
        /// Walks every descendant of myVisual depth-first, checking each child for a TabControl
        /// whose first item is a TabItem before recursing into it.
        /// </summary>
        public void EnumVisual(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                // Retrieve child visual at specified index value
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);

                if (childVisual is System.Windows.Controls.TabControl)
                {
                    TabControl tab = (System.Windows.Controls.TabControl)childVisual;
                    if (tab != null && tab.Items != null && tab.Items.Count > 0 && tab.Items[0] is TabItem)
                    {
                        var itemProper = ((System.Windows.Controls.TabItem)tab.Items[0]);
                    }
                }

                EnumVisual(childVisual);
            }
        }

        /// <summary>
        /// Loads a Crystal document into the viewer. It then uses reflection on non-public fields
        /// (m_tooltip on DocumentView, reportAlbum on ViewerCore) to give the first report view a
        /// ToolTip when it has none. Each lookup is null-checked, so if the library's internals
        /// differ, that step is skipped instead of throwing.
        /// </summary>
        private void RunReport(ReportDocument doc)
        {
            crviewer.ViewerCore.ReportSource = doc;
            FieldInfo tooltipField = typeof(DocumentView).GetField("m_tooltip", BindingFlags.Instance | BindingFlags.NonPublic);
            if (tooltipField != null)
            {
                FieldInfo reportAlbumField = typeof(ViewerCore).GetField("reportAlbum", BindingFlags.Instance | BindingFlags.NonPublic);
                if (reportAlbumField != null)
                {
                    // ReportViews[0] is read only when the viewer reports at least one view.
                    if (crviewer.ViewerCore.ViewCount > 0)
                    {
                        DocumentView view = ((ReportAlbum)reportAlbumField.GetValue(crviewer.ViewerCore)).ReportViews[0];
                        if (tooltipField.GetValue(view) == null)
                            tooltipField.SetValue(view, new System.Windows.Controls.ToolTip());
                    }
                }
            }

            // Focusable is set first because Focus does nothing on an element that cannot take
            // focus.
            crviewer.Focusable = true;
            crviewer.Focus();
        }



        private void ZoomReport(int value)
        {

        }
        /// <summary>
        /// Dispatcher.Invoke runs synchronously, so queuing an empty delegate at Background
        /// priority makes the caller wait until work queued at higher priorities, such as layout
        /// and rendering, has run. It returns at once when no WPF Application exists.
        /// </summary>
        public static void DoEvents()
        {
            if (System.Windows.Application.Current == null)
            {
                return;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }
        /// <summary>
        /// Releases the view model's subscriptions only when DataContext is a ViewModelBase; a null
        /// or other DataContext does nothing.
        /// </summary>
        public void RemoveEvents()
        {
            if (!(this.DataContext is TaxDeed.WPF.Utility.ViewModelBase viewModel))
            {
                return;
            }
            viewModel.UnSubscribeToEvents();
        }
        /// <summary>
        /// Resolved from the service container on every access rather than cached.
        /// </summary>
        protected IEventAggregator EventAggregator
        {
            get { return this.GetService<IEventAggregator>(); }
        }
        protected T GetEvent<T>()
            where T : EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }
        protected T GetService<T>() where T : class
        {
            return TaxDeed.WPF.ClientServices.Container.ServiceContainer.Instance.GetService<T>();
        }

        /// <summary>
        /// For Crystal, the dialog is limited to pages 1 through the report's last page. After the
        /// dialog, PageFrom becomes the start and PageTo replaces the end only when it is positive.
        /// A non-positive copy count falls back to 1, any collation other than Collated prints
        /// uncollated, and a failure to set the printer name is logged while printing continues.
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            if (VM.IsSSRSReport)
            {
                PrintSSRSReport();
            }
            else
            {
                var doc = crviewer.ViewerCore.ReportSource as ReportDocument;
                if (doc == null)
                    return;
                int minPage = 1;
                // The format engine's last page number is the upper bound offered in the dialog
                // and the default end page.
                int maxPage = doc.FormatEngine.GetLastPageNumber(new CrystalDecisions.Shared.ReportPageRequestContext());

                PrintDialog dialog = new PrintDialog()
                {
                    MinPage = (uint)minPage,
                    MaxPage = (uint)maxPage,
                    PageRangeSelection = PageRangeSelection.AllPages,
                    UserPageRangeEnabled = true
                };
                // Cancelling or closing the dialog returns false or null, and nothing is printed.
                if (dialog.ShowDialog() != true)
                    return;
                minPage = dialog.PageRange.PageFrom;
                if (dialog.PageRange.PageTo > 0)
                    maxPage = dialog.PageRange.PageTo;

                int copies = 1;
                // CopyCount is nullable; an unset value becomes 0 and is then raised to 1 by the
                // next check.
                copies = dialog.PrintTicket.CopyCount.GetValueOrDefault();
                if (copies <= 0)
                    copies = 1;

                bool collate = true;
                Collation collation = dialog.PrintTicket.Collation.GetValueOrDefault();
                if (collation != Collation.Collated)
                    collate = false;

                try
                {
                    // If this throws, the document keeps whatever printer it already had.
                    doc.PrintOptions.PrinterName = dialog.PrintQueue.FullName;
                }
                catch (Exception ex)
                {
                    TraceLogging.LogInfo("Print Exception: " + ex.ToString());
                }
                doc.PrintToPrinter(copies, collate, minPage, maxPage);
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Always uses the Crystal viewer's own export, whatever IsSSRSReport says.
            crviewer.ViewerCore.ExportReport();
        }


        /// <summary>
        /// Recomputes the enabled state of the first, previous, next and last buttons and the page
        /// label for the active viewer. In SSRS Estimate mode the label gets a trailing "?" and the
        /// forward buttons stay enabled because the true total is unknown. In Actual mode, page 3
        /// of 5 enables all four buttons, while page 5 of 5 disables next and last.
        /// </summary>
        public void UpdatePageInfo()
        {
            if (VM.IsSSRSReport)
            {
                // With no page count yet, the label shows "1 of " with nothing after it and the
                // forward buttons stay enabled.
                if (SSRS.GetTotalPages() == 0)
                {
                    firstSSRS.IsEnabled = SSRS.CurrentPage > 1;
                    previousSSRS.IsEnabled = SSRS.CurrentPage > 1;
                    nextSSRS.IsEnabled = true;
                    lastSSRS.IsEnabled = true;
                    pageinfoSSRS.Text = "1 of " ;
                }
                else
                {
                    pageinfoSSRS.Text = SSRS.CurrentPage.ToString() + " of " + SSRS.GetTotalPages();
                }
                // The out overload is called only for the count mode; its returned count is
                // discarded.
                SSRS.GetTotalPages(out PageCountMode pageCountMode);
                if (pageCountMode == PageCountMode.Estimate)
                {
                    pageinfoSSRS.Text = pageinfoSSRS.Text + "?";

                    firstSSRS.IsEnabled = SSRS.CurrentPage > 1;
                    previousSSRS.IsEnabled = SSRS.CurrentPage > 1;
                    nextSSRS.IsEnabled = true;
                    lastSSRS.IsEnabled = true;

                }
                else
                {
                    firstSSRS.IsEnabled = SSRS.CurrentPage > 1;
                    previousSSRS.IsEnabled = SSRS.CurrentPage > 1;
                    nextSSRS.IsEnabled = ((SSRS.CurrentPage < SSRS.GetTotalPages()) && (SSRS.GetTotalPages() > 0));
                    lastSSRS.IsEnabled = ((SSRS.CurrentPage < SSRS.GetTotalPages()) && (SSRS.GetTotalPages() > 0));
                }

            }
            else
            {
                // Guards against the Crystal viewer or its core not existing yet.
                if (this.crviewer == null || this.crviewer.ViewerCore == null)
                    return;
                // A zero total, meaning no document is loaded or the count is not known yet,
                // leaves the forward buttons enabled and the label without a total.
                if (this.crviewer.ViewerCore.TotalPageNumber == 0)
                {
                    first.IsEnabled = false;
                    previous.IsEnabled = false;
                    next.IsEnabled = true;
                    last.IsEnabled = true;
                    pageinfo.Text = "1 of  ";
                }
                else
                {
                    first.IsEnabled = crviewer.ViewerCore.CurrentPageNumber > 1;
                    previous.IsEnabled = crviewer.ViewerCore.CurrentPageNumber > 1;
                    next.IsEnabled = ((crviewer.ViewerCore.CurrentPageNumber < crviewer.ViewerCore.TotalPageNumber) && (crviewer.ViewerCore.TotalPageNumber > 0));
                    last.IsEnabled = ((crviewer.ViewerCore.CurrentPageNumber < crviewer.ViewerCore.TotalPageNumber) && (crviewer.ViewerCore.TotalPageNumber > 0));
                    pageinfo.Text = crviewer.ViewerCore.CurrentPageNumber.ToString() + " of " + crviewer.ViewerCore.TotalPageNumber;
                }
            }

        }
        private void First_Click(object sender, RoutedEventArgs e)
        {
            if (VM.IsSSRSReport)
            {
                SSRS.CurrentPage = 1;
            }
            else
            {
                crviewer.ViewerCore.ShowFirstPage();
            }
            UpdatePageInfo();
        }

        /// <summary>
        /// The SSRS branch never goes below page 1; the Crystal branch relies on the viewer's own
        /// bounds.
        /// </summary>
        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            if (VM.IsSSRSReport)
            {
                if (SSRS.CurrentPage > 1)
                    SSRS.CurrentPage--;
            }
            else
            {
                crviewer.ViewerCore.ShowPreviousPage();
            }
            UpdatePageInfo();
        }
        /// <summary>
        /// Opens the page prompt only when the report has more than one page. The actual jump
        /// happens in OnPromptChoosePageSelection when the prompt closes.
        /// </summary>
        private void GotoPage_Click(object sender, RoutedEventArgs e)
        {
            if (VM.IsSSRSReport)
            {
                if (SSRS.GetTotalPages() <= 1)
                    return;
            }
            else
            {
                if (crviewer.ViewerCore.TotalPageNumber <= 1)
                    return;
            }

            DialogParameters parameters = new DialogParameters();
            parameters.Content = "Navigate to Page #";
            parameters.Closed = new EventHandler<WindowClosedEventArgs>(OnPromptChoosePageSelection);
            parameters.Owner = System.Windows.Application.Current.MainWindow;
            parameters.Theme = new Telerik.Windows.Controls.Expression_DarkTheme();
            RadWindow.Prompt(parameters);
            UpdatePageInfo();
        }
        /// <summary>
        /// A null or empty result, as on cancel, does nothing. Text that does not parse leaves
        /// pageNo at 0, fails the range check and shows the message. With 8 pages, typing 9 shows
        /// "Item # must be between 1 and 8".
        /// </summary>
        private void OnPromptChoosePageSelection(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                int pageNo = 0;
                int.TryParse(e.PromptResult, out pageNo);
                if (VM.IsSSRSReport)
                {
                    if (pageNo < 1 || pageNo > SSRS.GetTotalPages())
                    {

                        _messageBoxService.Show("Item # must be between 1 and " + SSRS.GetTotalPages(), "Invalid Page Number", GenericMessageBoxButton.Ok);
                        return;
                    }
                    SSRS.CurrentPage = pageNo;
                }
                else
                {
                    if (pageNo < 1 || pageNo > crviewer.ViewerCore.TotalPageNumber)
                    {

                        _messageBoxService.Show("Item # must be between 1 and " + crviewer.ViewerCore.TotalPageNumber, "Invalid Page Number", GenericMessageBoxButton.Ok);
                        return;
                    }
                    crviewer.ViewerCore.ShowNthPage(pageNo);
                    crviewer.Focus();

                }
                UpdatePageInfo();
            }
        }
        /// <summary>
        /// In SSRS Estimate mode, GetTotalPages gives the estimated count, so the upper guard uses
        /// that estimate.
        /// </summary>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (VM.IsSSRSReport)
            {
                if (SSRS.CurrentPage < SSRS.GetTotalPages())
                    SSRS.CurrentPage++;
            }
            else
            {
                crviewer.ViewerCore.ShowNextPage();

            }
            UpdatePageInfo();
        }

        /// <summary>
        /// For SSRS, switching to Actual mode makes GetTotalPages return the real count, so
        /// CurrentPage lands on the true last page before the viewer goes back to Estimate mode.
        /// _last is set only when called with event args, that is, from the button and not from
        /// code passing null.
        /// </summary>
        private void Last_Click(object sender, RoutedEventArgs e)
        {
            if (VM.IsSSRSReport)
            {

                SSRS.PageCountMode = PageCountMode.Actual;
                if (e != null)
                {
                    this._last = true;
                }

                SSRS.CurrentPage = SSRS.GetTotalPages();
                SSRS.PageCountMode = PageCountMode.Estimate;
            }
            else
            {
                crviewer.ViewerCore.ShowLastPage();
            }
            UpdatePageInfo();
        }
        public bool SSRSISRendering
        {
            get
            {
                return this._ssrsRendering;
            }
        }

        /// <summary>
        /// Logs the start of rendering and sets the flag that SSRSISRendering reports.
        /// </summary>
        void SSRS_RenderingBegin(object sender, CancelEventArgs e)
        {
            TraceLogging.LogInfo("Rendering Start");
            this._ssrsRendering = true;
        }
        void SSRS_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            TraceLogging.LogInfo("Rendering End");
            this._ssrsRendering = false;
        }
        /// <summary>
        /// Replaces every filter on the ReportParameters grid with one that keeps rows whose
        /// Visible member equals "True"; the bool payload is not read.
        /// </summary>
        private void RefreshFilter(bool value)
        {
            this.ReportParameters.FilterDescriptors.Clear();
            FilterDescriptor filter = new FilterDescriptor("Visible", FilterOperator.IsEqualTo, "True", true);
            this.ReportParameters.FilterDescriptors.Add(filter);
        }
        /// <summary>
        /// Releasing the right mouse button resets sorting and filtering on SearchGrid.
        /// </summary>
        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(this.SearchGrid);
        }
        /// <summary>
        /// Clears the sort descriptors and each column's SortingState, then each column's filters.
        /// Filter notifications are suspended during that loop so the grid re-filters once on
        /// resume rather than once per column. Any exception is swallowed, leaving whatever had
        /// been cleared so far.
        /// </summary>
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns)
                {
                    column.SortingState = SortingState.None;
                }
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var column in grid.Columns)
                {
                    column.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch (Exception)
            {

            }


        }
        /// <summary>
        /// An empty column set means the report has not been run. A ReportGridPrintPreview setting
        /// of 1 opens a landscape print preview two pages wide; any other value exports SearchGrid
        /// to CSV. DataContext must be a ReportsViewModel here.
        /// </summary>
        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            if (this.SearchGrid.Columns.Count == 0)
            {
                _messageBoxService.Show("Please run the report before printing", "Nothing to Print");
                return;
            }
            if ((this.DataContext as ReportsViewModel).Setting.ReportGridPrintPreview == 1)
            {
                this.SearchGrid.PrintPreview(System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(this.SearchGrid);
            }
        }

        /// <summary>
        /// Uses the same export routine as the CSV path, with its second argument set to true.
        /// </summary>
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            if (this.SearchGrid.Columns.Count == 0)
            {
                _messageBoxService.Show("Please run the report before exporting to excel", "Nothing to Export");
                return;
            }
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(this.SearchGrid, true);

        }
        /// <summary>
        /// Exports SearchGrid to a file named from the selected report's description, then opens an
        /// e-mail with that file attached, addressed to the report's EmailToParameter. vm is
        /// dereferenced directly in the export call even though the neighbouring lines use
        /// null-conditional access.
        /// </summary>
        private void EmailCSV(object sender, RoutedEventArgs e)
        {
            if (this.SearchGrid.Columns.Count == 0)
            {
                _messageBoxService.Show("Please run the report before Emailing", "Nothing to Email");
                return;
            }

            ReportsViewModel vm = this.DataContext as ReportsViewModel;
            string description = vm?.SelectedReport?.SimpleFileSafeDescription;
            string outfilename = ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(this.SearchGrid, false, true, description, vm.SelectedReport);
            OutlookEmail.CreateEMail("", "", vm?.SelectedReport?.EmailToParameter, outfilename);
        }

        /// <summary>
        /// Render calls this once for each page it produces. Each call appends a new MemoryStream
        /// to m_streams in order, so index i holds page i + 1; the parameters are not read.
        /// </summary>
        Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            Stream stream = new MemoryStream();
            m_streams.Add(stream);
            return stream;
        }
        /// <summary>
        /// The page images from the latest Export, replaced on each call; PrintSSRSReport may trim
        /// pages off the end.
        /// </summary>
        IList<Stream> m_streams;

        /// <summary>
        /// Called once per printed page: it fills the page white, draws the stream at
        /// m_currentPageIndex scaled to the full page bounds, then advances the cursor. With 5
        /// streams and a start index of 2, it runs three times and prints pages 3, 4 and 5.
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            var metafile = new Metafile(m_streams[m_currentPageIndex]);
            Rectangle pageBounds = new Rectangle(ev.PageBounds.Location, ev.PageBounds.Size);
            ev.Graphics.FillRectangle(System.Drawing.Brushes.White, pageBounds);
            ev.Graphics.DrawImage(metafile, pageBounds);

            m_currentPageIndex++;
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);

        }
        private int m_currentPageIndex;

        /// <summary>
        /// Renders the local report as EMF images, one stream per page, through CreateStream.
        /// </summary>
        private void Export(LocalReport report, int width, int height, int mtop, int mleft, int mright, int mbottom)
        {
            string deviceInfo =
                @"<DeviceInfo>
                    <OutputFormat>EMF</OutputFormat>
                </DeviceInfo>";
            m_streams = new List<Stream>();
            Warning[] warnings;
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // Rewinds every stream after rendering so Metafile reads each page from its start.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }
        /// <summary>
        /// With an empty printer name, the settings come from a print dialog; otherwise the
        /// arguments are used as given. Page limits of -1 mean no limit. With 10 rendered pages, a
        /// start of 3 and an end of 5, the streams are cut to 5 and printing starts at index 2,
        /// giving pages 3 to 5. Any exception is swallowed.
        /// </summary>
        public void PrintSSRSReport(int copies = 1, string printername = "", int startpage = -1, int endpage = -1, bool collate = false)
        {
            if (printername == "")
            {
                PrintDialog dialog = new PrintDialog()
                {
                    PageRangeSelection = PageRangeSelection.AllPages,
                    UserPageRangeEnabled = true
                };
                if (dialog.ShowDialog() != true)
                    return;
                printername = dialog.PrintQueue.FullName;
                // Falls back to 1 copy when the ticket gives no count.
                copies = dialog.PrintTicket.CopyCount.GetValueOrDefault(1);
                collate = dialog.PrintTicket.Collation.GetValueOrDefault() == Collation.Collated;
                // The page range is taken only when the user chose specific pages; otherwise the
                // -1 defaults print everything.
                if (dialog.PageRangeSelection == PageRangeSelection.UserPages)
                {
                    startpage = dialog.PageRange.PageFrom;
                    endpage = dialog.PageRange.PageTo;
                }
            }
            try
            {
                this.SSRS.PrinterSettings.PrinterName = printername;

                Export(SSRS.LocalReport, SSRS.PrinterSettings.DefaultPageSettings.PaperSize.Width,
                                            SSRS.PrinterSettings.DefaultPageSettings.PaperSize.Height,
                                            SSRS.PrinterSettings.DefaultPageSettings.Margins.Top,
                                            SSRS.PrinterSettings.DefaultPageSettings.Margins.Left,
                                            SSRS.PrinterSettings.DefaultPageSettings.Margins.Right,
                                            SSRS.PrinterSettings.DefaultPageSettings.Margins.Bottom);
                if (m_streams == null || m_streams.Count == 0)
                    return;
                // Drops rendered pages after endpage; the start page is handled by the initial
                // cursor below.
                while (endpage > 0 && m_streams.Count > endpage)
                    m_streams.RemoveAt(m_streams.Count - 1);
                System.Drawing.Printing.PrintDocument printDoc = new PrintDocument();
                printDoc.PrinterSettings = SSRS.PrinterSettings;
                // A non-positive copy count becomes 1.
                printDoc.PrinterSettings.Copies = (short)(copies > 0 ? copies : 1);
                printDoc.PrinterSettings.Collate = collate;
                printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
                // A start page of 0 or -1 begins at the first stream.
                m_currentPageIndex = startpage > 0 ? startpage - 1 : 0;

                printDoc.Print();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Null when DataContext is not a ReportsViewModel; the handlers read VM.IsSSRSReport
        /// without a null check.
        /// </summary>
        public ReportsViewModel VM
        {
            get
            {
                return this.DataContext as ReportsViewModel;
            }
        }

        /// <summary>
        /// Disposes the current SSRS viewer, builds a fresh one, reattaches the rendering handlers
        /// and puts it in HolderForSSRS, so a new report starts from a clean viewer.
        /// </summary>
        public void CreateNewSSRSReport()
        {
            this.SSRS.Dispose();
            this.SSRS = new ReportViewer()
            {
                ShowRefreshButton = false,
                Name = "SSRS"
            };
            SSRS.RenderingBegin += SSRS_RenderingBegin;
            SSRS.RenderingComplete += SSRS_RenderingComplete;
            this.HolderForSSRS.Child = SSRS;

        }


    }
}
