/*
 * Code-behind for an admin view holding a single Telerik grid, DocumentTypesGrid, bound through
 * the view model in DataContext. Each constructor call records the instance in a static field that
 * GetInstance returns. Releasing the right mouse button resets the grid's sorts and filters. The
 * two export handlers send the grid to a print preview or to the exporter, as the global
 * ReportGridPrintPreview setting decides. RemoveEvents forwards an unsubscribe request to the view
 * model.
 */
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using ViewModelExportGridToFileFormat;
using Telerik.Windows.Controls.GridView;
using System.Printing;
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Views.Admin
{
    /// <summary>
    /// Interaction logic for DocumentTypesView
    /// </summary>
    public partial class DocumentTypesView : UserControl, IUnSubscribe
    {

        /// <summary>
        /// This refers to the most recently built view, and it is null until one is constructed.
        /// </summary>
        private static DocumentTypesView _this;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentTypesView"/> class.
        /// </summary>
        public DocumentTypesView()
        {
            _this = this;
            InitializeComponent();
        }

        public static DocumentTypesView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // If DataContext is missing or not a ViewModelBase, the method returns without
            // unsubscribing anything.
            var viewModel = this.DataContext as ViewModelBase;
            if (viewModel == null)
                return;

            viewModel.UnSubscribeToEvents();
        }
        /// <summary>
        /// The aggregator is fetched through GetService, and so from ServiceContainer.Instance,
        /// each time this property is read.
        /// </summary>
        protected IEventAggregator EventAggregator { get { return this.GetService<IEventAggregator>(); } } // Event service

        protected T GetEvent<T>() where T : EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        #region Code Behind Actions
        private void MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(DocumentTypesGrid);
        }
        #endregion Code Behind Actions

        #region Utility Methods / Global Events
        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                // The sort descriptors are cleared first. Then each column's SortingState is reset
                // to None, so no column stays marked as sorted.
                grid.SortDescriptors.Clear();
                foreach (var groupColumn in grid.Columns)
                {
                    groupColumn.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // While notifications are suspended, clearing every column's filters triggers one
                // grid update at resume and not one update per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn gvc in grid.Columns) gvc.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // With the setting at 1, the grid goes to a landscape print preview using TwoWide
            // zoom; with any other value it is exported as CSV.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                DocumentTypesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(DocumentTypesGrid);
            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // This uses the same exporter as the CSV path with an extra true argument, and it
            // skips the print-preview check.
            ViewModelExportGridToFile.ExportToCSV(DocumentTypesGrid, true);
        }



        #endregion Utility Methods / Global Events
    }
}
