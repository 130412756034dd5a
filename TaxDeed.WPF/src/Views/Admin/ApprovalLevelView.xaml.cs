/*
 * Code-behind for a view built around one Telerik grid. The constructor records itself in a static
 * field and hands two lists from the view model to grid columns. Releasing the right mouse button
 * resets the grid's sorting and filtering. The two export handlers pass the grid to a shared
 * export helper, or to print preview when a setting asks for it.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views.Admin
{
    /// <summary>
    /// Interaction logic for ApprovalLevelView.xaml
    /// </summary>
    public partial class ApprovalLevelView : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed instance, which GetInstance returns. Each new view
        /// overwrites it, and it is null until the first one is built.
        /// </summary>
        private static ApprovalLevelView _this;

        public ApprovalLevelView()
        {
            _this = this;
            this.InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            var vm = (ViewModels.Admin.ApprovalLevelViewModel)DataContext;
            CreateByUserId.ItemsSource = vm.Users;
            CheckRequestTypeId.ItemsSource = vm.CheckRequestTypes;
        }

        public static ApprovalLevelView GetInstance()
        {
            return _this;
        }

        #region Form Controls and Events

        /// <summary>
        /// Drops every sort and filter the user applied to the grid.
        /// </summary>
        void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(ApprovalLevelsGrid);
        }

        /// <summary>
        /// Sorting is undone in two places, the descriptor collection and each column's header
        /// state. Any exception is caught and discarded, and the steps that ran before it stay
        /// applied.
        /// </summary>
        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {

                grid.SortDescriptors.Clear();

                // Remove sorting from all columns.
                foreach (var column in grid.Columns)
                {
                    column.SortingState = SortingState.None;
                }

                // Disable filter notifications in order to prevent auto-sorting.
                grid.FilterDescriptors.SuspendNotifications();

                foreach (var column in grid.Columns)
                {
                    column.ClearFilters();
                }

                // Enable filter notifications in order to apply all filters.
                grid.FilterDescriptors.ResumeNotifications();

            }
            catch
            {

            }
        }

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // A setting of exactly 1 turns this handler into a landscape print preview with the
            // TwoWide zoom instead of a CSV export.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                ApprovalLevelsGrid.PrintPreview(System.Printing.PageOrientation.Landscape, Utility.PrintExtensions.ZoomType.TwoWide);
            }
            else
            {

                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ApprovalLevelsGrid);

            }
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // Calls the same helper as the CSV handler with true as the second argument. The print
            // preview setting is not consulted here.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ApprovalLevelsGrid, true);
        }
        #endregion
    }
}
