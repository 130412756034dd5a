/*
 * Code-behind for an admin screen with a parent grid and a child grid. The constructor stores
 * itself for GetInstance and loads the XAML. It then hands the Users and Fees lists of the
 * ActionHeadersViewModel in DataContext to column controls. Releasing the right mouse button over
 * either grid resets that grid's sorting and filtering. The export buttons either print-preview
 * the grid or pass it to the shared export routine, and RemoveEvents has the view model drop its
 * event subscriptions.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Printing;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views.Admin
{
    
    public partial class ActionHeaderView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Holds the most recently constructed view; each new instance overwrites it, and
        /// GetInstance returns null until one has been built.
        /// </summary>
        private static ActionHeaderView _this;

        public ActionHeaderView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            var vm = (ViewModels.Admin.ActionHeadersViewModel)DataContext;
            // Both user columns share the one Users list; a DataContext of another type makes the
            // cast above throw, and a null one makes this line throw.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = vm.Users;
            FeeId.ItemsSource = vm.Fees;
        }

        public static ActionHeaderView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            var viewModel = DataContext as TaxDeed.WPF.Utility.ViewModelBase;
            if (viewModel != null)
            {
                viewModel.UnSubscribeToEvents();
            }
        }

        protected IEventAggregator EventAggregator
        {
            // Resolved from the shared service container on each access rather than stored.
            get { return GetService<IEventAggregator>(); }
        }

        protected TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            return EventAggregator.GetEvent<TEvent>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(ActionHeadersGrid);   
        }

        private void MouseRightButtonUpChildGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(ChildGrid);
        }

        /// <summary>
        /// Sorting is reset before filters, and the column filters are cleared between
        /// SuspendNotifications and ResumeNotifications so their changes are reported together
        /// rather than one per column; an exception at any step skips the remaining steps.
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


        private void ExportToCSV(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the setting is 1 the CSV button opens a landscape print preview with the
            // TwoWide zoom instead of exporting; any other value exports.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                ActionHeadersGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
                return;
            }

            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ActionHeadersGrid);
        }
        private void ExportToExcel(object sender, System.Windows.RoutedEventArgs e)
        {
            // Excel export reuses the CSV routine with true as the second argument and does not
            // check the print-preview setting.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ActionHeadersGrid, true);
        }

        private void ExportToCSV2(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                ChildGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
                return;
            }

            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ChildGrid);
        }
        private void ExportToExcel2(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ChildGrid, true);
        }
    }
}
