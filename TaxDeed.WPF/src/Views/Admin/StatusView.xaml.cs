/*
 * Code-behind for the status admin screen. The grid's creator and modifier columns get the view
 * model's user list once XAML has loaded. Right-clicking resets sorting and filtering, and the
 * export buttons either show a print preview or export the grid, depending on a setting.
 * RemoveEvents lets the owner detach the view model's event subscriptions.
 */
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using ViewModelExportGridToFileFormat;

namespace TaxDeed.WPF.Views.Admin
{

    /// <summary>
    /// Interaction logic for StatusView.xaml
    /// </summary>
    public partial class StatusView : IUnSubscribe
    {
        /// <summary>
        /// Holds the most recently constructed view; each new instance overwrites it, and it stays
        /// null until one has been built.
        /// </summary>
        private static StatusView _this;

        public StatusView()
        {
            _this = this;
            // The XAML must set DataContext during this call, because the cast below throws on
            // null or on any other view model type.
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = ((ViewModels.Admin.StatussViewModel)DataContext).Users;
        }

        public static StatusView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // Returns quietly when DataContext is null or is not a ViewModelBase, so nothing is
            // unsubscribed.
            if (!(DataContext is ViewModelBase viewModel)) return;
            viewModel.UnSubscribeToEvents();
        }

        protected IEventAggregator EventAggregator
        {
            // Resolved from the shared service container on every access rather than cached.
            get { return GetService<IEventAggregator>(); }
        }

        protected T GetEvent<T>() where T : EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(StatussGrid);
        }

        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns) column.SortingState = Telerik.Windows.Controls.SortingState.None;
                // Notifications are suspended so that clearing every column's filters refilters
                // the grid once, on resume, instead of once per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var column in grid.Columns)
                    column.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only a setting of exactly 1 shows a landscape print preview instead of exporting;
            // any other value writes the CSV.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                StatussGrid.PrintPreview(System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFile.ExportToCSV(StatussGrid);
        }

        private void ExportToExcel(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModelExportGridToFile.ExportToCSV(StatussGrid, true);
        }
    }//class

}//namespace
