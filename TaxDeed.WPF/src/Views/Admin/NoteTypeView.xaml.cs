/*
 * Code-behind for the note-type admin grid. The constructor stores the view for GetInstance, loads
 * the XAML and gives the user column the Users list of the NoteTypeViewModel in DataContext.
 * Releasing the right mouse button clears the grid's sorting and filters, and the two export
 * buttons print-preview or export it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using TaxDeed.WPF.Utility;
using System.Printing;

namespace TaxDeed.WPF.Views.Admin
{
    public partial class NoteTypeView : UserControl
    {
        /// <summary>
        /// Replaced by each newly constructed view; null until the first one.
        /// </summary>
        private static NoteTypeView _this;

        public NoteTypeView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ((ViewModels.Admin.NoteTypeViewModel)DataContext).Users;
        }

        public static NoteTypeView GetInstance()
        {
            return _this;
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(NoteTypesGrid);
        }



        /// <summary>
        /// Sort state is reset first, and filter clearing sits between SuspendNotifications and
        /// ResumeNotifications so the changes are reported together; an exception skips the rest.
        /// </summary>
        public  void ClearGridFilters(RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns) column.SortingState = SortingState.None;


                grid.FilterDescriptors.SuspendNotifications();


                foreach (var column in grid.Columns) column.ClearFilters();

                grid.FilterDescriptors.ResumeNotifications();
            }
            catch
            {
            }
        }

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // With the setting at 1 this shows a landscape print preview instead of the CSV
            // export; the Excel handler does not check the setting.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                NoteTypesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
                return;
            }

            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(NoteTypesGrid);
        }
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(NoteTypesGrid, true);
        }
    }
}
