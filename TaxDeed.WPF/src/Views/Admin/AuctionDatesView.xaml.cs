/*
 * Code-behind for an admin view built around one Telerik grid, AuctionDatesGrid, whose data comes
 * from the view model set as DataContext. The constructor stores itself in a static field, so
 * GetInstance hands out the most recently built view. A right mouse button release resets the
 * grid's sorting and filtering. The export handlers either open a print preview or write the grid
 * out, depending on a global setting. RemoveEvents passes an unsubscribe request on to the view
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
    /// Interaction logic for AuctionDatesView
    /// </summary>
    public partial class AuctionDatesView : UserControl, IUnSubscribe
    {

        /// <summary>
        /// Each new instance overwrites this field, and it stays null until the first view is
        /// constructed.
        /// </summary>
        private static AuctionDatesView _this;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuctionDatesView"/> class.
        /// </summary>
        public AuctionDatesView()
        {
            _this = this;
            InitializeComponent();
        }

        public static AuctionDatesView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // A null DataContext, or one that is not a ViewModelBase, makes this a no-op.
            var viewModel = this.DataContext as ViewModelBase;
            if (viewModel == null)
                return;

            viewModel.UnSubscribeToEvents();
        }
        /// <summary>
        /// The aggregator is resolved from the service container on every read and is not cached.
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
            ClearGridFilters(AuctionDatesGrid);
        }
        #endregion Code Behind Actions

        #region Utility Methods / Global Events
        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                // Sort descriptors are removed and every column's SortingState is set to None, so
                // no column still reports a sort.
                grid.SortDescriptors.Clear();
                foreach (var groupColumn in grid.Columns)
                {
                    groupColumn.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // Notifications are held while each column's filters are cleared, so the grid
                // reacts once at ResumeNotifications and not once per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn gvc in grid.Columns) gvc.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // When the setting equals 1, this button opens a landscape print preview with zoom
            // type TwoWide; any other value, such as 0, exports the grid to CSV.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                AuctionDatesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(AuctionDatesGrid);
            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // This calls the same exporter as the CSV path with true as its second argument, and
            // it has no print-preview branch.
            ViewModelExportGridToFile.ExportToCSV(AuctionDatesGrid, true);
        }



        #endregion Utility Methods / Global Events
    }
}
