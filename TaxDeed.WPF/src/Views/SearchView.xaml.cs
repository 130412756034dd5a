/*
 * Code-behind for a search screen that copies the grid's row and task selections into the
 * SearchViewModel, exports, previews or emails the results grid, and clears that grid's sorting
 * and filters on right-click or on request. A static field holds the last constructed instance so
 * other code can reach it through GetInstance. The message box service comes from
 * SimpleServiceLocator at construction, while the event aggregator comes from ServiceContainer on
 * each use. When the control unloads, it saves the view model's row expansion choice to user
 * settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.EMail;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.ClientServices.MessageboxService;
using TaxDeed.WPF.ClientServices.ServiceLocator;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SearchView.xaml
    /// </summary>
    public partial class SearchView : UserControl, IUnSubscribe
    {
        #region Declaration Section

        /// <summary>
        /// Each constructor call overwrites this field, so it refers to the newest SearchView and
        /// stays null until one is built.
        /// </summary>
        public static SearchView _this;
        private IMessageBoxService _messageBoxService = null;

        #endregion

        #region Constructor Section

        public SearchView()
        {
            _this = this;
            InitializeComponent();
            // Looked up once per instance and used by the export handlers to warn when the grid
            // has no columns.
            _messageBoxService = SimpleServiceLocator.Instance.Get<IMessageBoxService>();
        }

        public static SearchView GetInstance()
        {
            return _this;
        }

        #endregion

        #region IUnsubscrie

        /// <summary>
        /// Lets the view model drop its event subscriptions. It does nothing when the DataContext
        /// is missing or is not a ViewModelBase.
        /// </summary>
        public void RemoveEvents()
        {
            ViewModelBase viewModelBase = this.DataContext as ViewModelBase;
            if (viewModelBase != null)
            {
                viewModelBase.UnSubscribeToEvents();
            }
        }

        #endregion

        #region Event Aggregation

        protected IEventAggregator EventAggregator
        {
            // Resolved from ServiceContainer on every access rather than cached.
            get { return GetService<IEventAggregator>(); }
        }

        protected TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            return EventAggregator.GetEvent<TEvent>();
        }

        #endregion

        #region Service Helpers

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }
        #endregion

        #region Clear Grid Filter Stuff

        /// <summary>
        /// A parameterless form for callers holding the view, such as through GetInstance, which
        /// always targets SearchResultsGrid.
        /// </summary>
        public void ClearGridFilters() => ClearGridFilters(SearchResultsGrid);
        private void MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(SearchResultsGrid);
        }

        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    column.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    column.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch
            {
            }
        }

        #endregion

        #region Selections

        /// <summary>
        /// The rows selected in the case grid are the cases that Change Sale Date works on.
        /// </summary>
        private void SearchResultsGrid_SelectionChanged(object sender, EventArgs e)
        {
            // A new collection is assigned on every change rather than editing the old one, so the
            // view model gets a fresh snapshot. The cast throws if the DataContext is not a
            // SearchViewModel.
            var vm = (SearchViewModel)DataContext;
            vm.SelectedSearchResults = new ObservableCollection<SearchResult>(SearchResultsGrid.SelectedItems.Cast<SearchResult>());
        }

        /// <summary>
        /// The tasks selected under the chosen summary are the ones Complete, Un-Complete and Set
        /// Due Date work on; the current one is the task that Open Task opens.
        /// </summary>
        private void TasksGrid_SelectionChanged(object sender, EventArgs e)
        {
            var vm = (SearchViewModel)DataContext;
            vm.SelectedTaskSearchResults = new ObservableCollection<TaskSearchResult>(TasksGrid.SelectedItems.Cast<TaskSearchResult>());
            // Null when no task row is current.
            vm.SelectedTaskSearchResult = TasksGrid.SelectedItem as TaskSearchResult;
        }

        #endregion

        #region Export Stuff
        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // An empty column set is taken to mean no report has been run yet.
            if (SearchResultsGrid.Columns.Count == 0)
            {
                _messageBoxService.Show("Please run the report before printing", "Nothing to Print");
                return;
            }
            // Despite the handler name, a setting value of 1 shows a landscape print preview two
            // pages wide, and any other value writes a CSV export.
            if ((DataContext as SearchViewModel).Setting.ReportGridPrintPreview == 1)
            {
                SearchResultsGrid.PrintPreview(System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SearchResultsGrid, false, false, "", null);
            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            if (SearchResultsGrid.Columns.Count == 0)
            {
                _messageBoxService.Show("Please run the report before printing", "Nothing to Print");
                return;
            }
            // Same export call as the CSV handler, except that the second argument is true.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SearchResultsGrid, true, false, "", null);
        }
        private void EmailCSV(object sender, RoutedEventArgs e)
        {
            if (SearchResultsGrid.Columns.Count == 0)
            {
                _messageBoxService.Show("Please run the report before Emailing", "Nothing to Email");
                return;
            }
            var fileName = "SearchResults";
            // The export returns a file name that replaces the base name. It is then passed as the
            // last argument to CreateEMail, whose other arguments are empty strings.
            fileName = ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SearchResultsGrid, false, true, fileName, null);
            OutlookEmail.CreateEMail("", "", "", fileName);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stores false when the DataContext is not a SearchViewModel. Save persists the value
            // for later sessions.
            Properties.Settings.Default.ExpandSearchGridRows = (DataContext as SearchViewModel)?.ExpandRows ?? false;
            Properties.Settings.Default.Save();
        }

        #endregion Export Stuff
    }
}
