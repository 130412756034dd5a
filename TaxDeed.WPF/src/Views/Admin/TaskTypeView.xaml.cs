/*
 * Code-behind for the task type admin grid, whose creator column takes its user list from the view
 * model after XAML loads. Right-clicking resets sorting and filtering, and the export buttons
 * either preview printing or export the grid.
 */
using System.Windows.Input;
using TaxDeed.WPF.Utility;
using ViewModelExportGridToFileFormat;

namespace TaxDeed.WPF.Views.Admin
{

    /// <summary>
    /// Interaction logic for TaskTypeView.xaml
    /// </summary>
    public partial class TaskTypeView
    {
        /// <summary>
        /// Last constructed view, returned by GetInstance; it is null before any view is built, and
        /// each new one replaces it.
        /// </summary>
        private static TaskTypeView _this;

        public TaskTypeView()
        {
            _this = this;
            // The cast below needs the XAML to have set a TaskTypeViewModel as DataContext by now,
            // or it throws.
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ((ViewModels.Admin.TaskTypeViewModel)DataContext).Users;
        }

        public static TaskTypeView GetInstance()
        {
            return _this;
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(TaskTypesGrid);
        }

        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns) column.SortingState = Telerik.Windows.Controls.SortingState.None;
                // Clearing filters column by column while notifications are suspended lets the
                // grid apply the change once, when they resume.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var column in grid.Columns)
                    column.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, System.Windows.RoutedEventArgs e)
        {
            // A value of 1 switches to a landscape, two-wide print preview; otherwise the grid is
            // exported.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                TaskTypesGrid.PrintPreview(System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFile.ExportToCSV(TaskTypesGrid);
        }

        private void ExportToExcel(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passes true to the same export call the CSV handler uses, without checking the print
            // preview setting.
            ViewModelExportGridToFile.ExportToCSV(TaskTypesGrid, true);
        }
    }//class

}//namespace
