/*
 * Code-behind for the zip-code admin grid. The constructor stores itself for GetInstance, loads
 * the XAML and gives both user columns the Users list of the ZipCodesViewModel in DataContext.
 * Releasing the right mouse button resets the grid's sorting and filtering. The export buttons
 * print-preview or export the grid, and RemoveEvents asks a ViewModelBase context to drop its
 * event subscriptions.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Input;
using System.Printing;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views.Admin
{
    
    public partial class ZipCodesView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Overwritten by each new view; GetInstance returns null before any exists.
        /// </summary>
        private static ZipCodesView _this;

        public ZipCodesView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = ((ViewModels.Admin.ZipCodesViewModel)DataContext).Users;
        }

        public static ZipCodesView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // Any DataContext that is not a ViewModelBase gives null here, and the method then
            // does nothing.
            var viewModel = DataContext as TaxDeed.WPF.Utility.ViewModelBase;
            if (viewModel != null)
            {
                viewModel.UnSubscribeToEvents();
            }
        }

        protected IEventAggregator EventAggregator
        {
            // Fetched from the shared service container each time rather than cached.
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
            ClearGridFilters(ZipCodesGrid);
        }



        /// <summary>
        /// Sorting is cleared before filters, and the per-column filter clearing is wrapped in a
        /// suspend/resume pair so the changes are announced together; any exception stops the
        /// remaining steps.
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
            // A value of 1 shows a landscape print preview instead of exporting to CSV; other
            // values export.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                ZipCodesGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
                return;
            }

            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ZipCodesGrid);
        }
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(ZipCodesGrid, true);
        }
    }
}
