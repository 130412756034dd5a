/*
 * Code-behind for an admin view with two Telerik grids: ReceiptTypesGrid and ReceiptTypeFeeGrid.
 * Once InitializeComponent has run, the constructor fills the PartyTypeId and FeeId columns with
 * lists from a ReceiptTypesViewModel. Right-clicking either grid resets its sorting and filtering
 * through the shared ClearGridFilters. Each grid has its own export pair, and the handlers ending
 * in 2 act on the fee grid. GetInstance returns the last view constructed, and RemoveEvents asks
 * the view model to unsubscribe.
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
    /// Interaction logic for ReceiptTypeView
    /// </summary>
    public partial class ReceiptTypeView : UserControl, IUnSubscribe
    {

        /// <summary>
        /// Every new view overwrites this field, so only the latest instance is reachable. It is
        /// null before the first construction.
        /// </summary>
        private static ReceiptTypeView _this;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptTypeView"/> class.
        /// </summary>
        public ReceiptTypeView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            var vm = (ViewModels.Admin.ReceiptTypesViewModel)DataContext;
            // The DataContext must already be set during InitializeComponent. The cast throws for
            // any type other than ReceiptTypesViewModel, and this dereference throws if it is
            // null.
            PartyTypeId.ItemsSource = vm.PartyTypes;
            FeeId.ItemsSource = vm.Fees;
        }

        public static ReceiptTypeView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // This returns early when DataContext is null or not a ViewModelBase.
            var viewModel = this.DataContext as ViewModelBase;
            if (viewModel == null)
                return;

            viewModel.UnSubscribeToEvents();
        }
        /// <summary>
        /// This property is not cached, so each read resolves the aggregator from the service
        /// container again.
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

        /// <summary>
        /// This handler works like MouseRightButtonUp but resets ReceiptTypeFeeGrid instead of
        /// ReceiptTypesGrid.
        /// </summary>
        private void MouseRightButtonUpFeeGrid(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(ReceiptTypeFeeGrid);
        }

        private void MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(ReceiptTypesGrid);
        }

        #endregion Code Behind Actions

        #region Utility Methods / Global Events
        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                // Removing the sort descriptors and setting each column's SortingState to None
                // leaves the data and the columns both unsorted.
                grid.SortDescriptors.Clear();
                foreach (var groupColumn in grid.Columns)
                {
                    groupColumn.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // Notifications stay suspended until every column's filters are cleared, so the
                // grid refilters once at resume.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn gvc in grid.Columns) gvc.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // A setting of 1 opens a landscape print preview with TwoWide zoom, and any other
            // value exports CSV. ExportToCSV2 uses the same rule for the fee grid.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                ReceiptTypesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(ReceiptTypesGrid);
            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // This passes true to the same exporter, with no print-preview option. ExportToExcel2
            // does the same for ReceiptTypeFeeGrid.
            ViewModelExportGridToFile.ExportToCSV(ReceiptTypesGrid, true);
        }

        private void ExportToCSV2(object sender, RoutedEventArgs e)
        {
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                ReceiptTypeFeeGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFile.ExportToCSV(ReceiptTypeFeeGrid);
            }
        }

        private void ExportToExcel2(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFile.ExportToCSV(ReceiptTypeFeeGrid, true);
        }

        #endregion Utility Methods / Global Events
    }
}
