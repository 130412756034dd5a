/*
 * Code-behind for the settings grid view. It keeps the last-built instance in a static field,
 * hands the user list to the created-by and modified-by columns, forwards unsubscription to the
 * view model and resets sorting and filtering on right-click. Its export handlers show a print
 * preview or export the grid, depending on a global setting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.WPF.Utility;
using System.Windows.Threading;

namespace TaxDeed.WPF.Views.Admin
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class SettingsView : UserControl, IUnSubscribe
    {
        private static SettingsView _this;

        public SettingsView()
        {
            // GetInstance returns whichever instance was constructed last, or null before any
            // exists.
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = ((ViewModels.Admin.SettingsViewModel)DataContext).Users;
        }

        public static SettingsView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // Views whose DataContext is not a ViewModelBase have nothing to unsubscribe.
            var vm = DataContext as ViewModelBase;
            if (vm == null)
            {
                return;
            }
            vm.UnSubscribeToEvents();
        }

        protected Microsoft.Practices.Prism.Events.IEventAggregator EventAggregator
        {
            get { return GetService<Microsoft.Practices.Prism.Events.IEventAggregator>(); }
        }

        protected T GetEvent<T>()
            where T : Microsoft.Practices.Prism.Events.EventBase, new()
        {
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T : class
        {
            return ClientServices.Container.ServiceContainer.Instance.GetService<T>();
        }
        private void MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClearGridFilters(SettingsGrid);
        }

        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            //RemoveFilter
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var col in grid.Columns)
                {
                    col.SortingState = Telerik.Windows.Controls.SortingState.None;
                }

                // Suspending notifications means the grid refilters once on resume rather than
                // after each column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var col in grid.Columns)
                    col.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch
            {
            }
        }
        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // When the setting equals 1, the CSV button opens a landscape print preview instead of
            // exporting.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                SettingsGrid.PrintPreview(System.Printing.PageOrientation.Landscape, 
                         PrintExtensions.ZoomType.TwoWide);
            }
            else
            {
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SettingsGrid, false, false, "");
            }
        }
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // Makes the same export call as the CSV handler, with only the first flag set to true.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SettingsGrid, true, false, "");
        }
    }
}
