/*
 * Code-behind for an admin view with two Telerik grids: CheckRequestTypesGrid and
 * CheckRequestTypeFeeGrid. After InitializeComponent, the constructor takes three lookup lists
 * from the view model and gives them to three named grid columns. Each grid has its own
 * right-click handler, which resets sorting and filtering through the shared ClearGridFilters.
 * Each grid also has its own pair of export handlers, and the ones ending in 2 serve the fee grid.
 * RemoveEvents asks the view model to unsubscribe from its events, and GetInstance returns the
 * most recently built view.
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
using Telerik.Windows.Data;

namespace TaxDeed.WPF.Views.Admin
{
    /// <summary>
    /// Interaction logic for CheckRequestTypeView
    /// </summary>
    public partial class CheckRequestTypeView : UserControl, IUnSubscribe
    {

        /// <summary>
        /// This holds the last constructed view, which replaces any earlier one. It is null before
        /// the first constructor runs.
        /// </summary>
        private static CheckRequestTypeView _this;

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckRequestTypeView"/> class.
        /// </summary>
        public CheckRequestTypeView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            var vm = (ViewModels.Admin.CheckRequestTypesViewModel)DataContext;
            // This must follow InitializeComponent, since the named columns and the DataContext
            // exist only after it. The direct cast throws if DataContext is not a
            // CheckRequestTypesViewModel, and this line throws if it is null.
            PartyTypeId.ItemsSource = vm.PartyTypes;
            FeeId.ItemsSource = vm.Fees;
            PaymentAmountType.ItemsSource = vm.PaymentAmountTypes;
        }

        public static CheckRequestTypeView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // Nothing happens unless DataContext is a ViewModelBase.
            var viewModel = this.DataContext as ViewModelBase;
            if (viewModel == null)
                return;

            viewModel.UnSubscribeToEvents();
        }
        /// <summary>
        /// This looks up the aggregator in the service container again on each access.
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
            ClearGridFilters(CheckRequestTypesGrid);
        }

        /// <summary>
        /// This is the fee grid's counterpart of MouseRightButtonUp. It calls the same reset on
        /// CheckRequestTypeFeeGrid.
        /// </summary>
        private void MouseRightButtonUpCheckRequestTypeFeeGrid(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(CheckRequestTypeFeeGrid);
        }

        #endregion Code Behind Actions

        #region Utility Methods / Global Events
        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                // Clearing the descriptors and setting each column's SortingState to None removes
                // the sort from both the data and the columns.
                grid.SortDescriptors.Clear();
                foreach (var groupColumn in grid.Columns)
                {
                    groupColumn.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // Suspending filter notifications makes the grid refilter once after every column
                // is cleared, not once per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn gvc in grid.Columns) gvc.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // A setting of 1 means print preview (landscape, TwoWide zoom), and any other value
            // means a CSV export. ExportToCSV2 applies the same rule to the fee grid.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                CheckRequestTypesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(CheckRequestTypesGrid);
            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // This passes true to the CSV exporter and never offers a print preview.
            ViewModelExportGridToFile.ExportToCSV(CheckRequestTypesGrid, true);
        }

        private void ExportToCSV2(object sender, RoutedEventArgs e)
        {
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                CheckRequestTypeFeeGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(CheckRequestTypeFeeGrid);
            }
        }

        private void ExportToExcel2(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFile.ExportToCSV(CheckRequestTypeFeeGrid, true);
        }

        #endregion Utility Methods / Global Events




    }
}
