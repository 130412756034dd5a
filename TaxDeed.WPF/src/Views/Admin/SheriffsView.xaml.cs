/*
 * Code-behind for the sheriffs grid view. The constructor stores the instance statically and gives
 * the State, GLNumberId and two user columns their item lists from the SheriffsViewModel. A
 * right-click clears sorting and filtering on SheriffsGrid, and the export handlers send the grid
 * to print preview or to the shared export routine. RemoveEvents detaches the view model's
 * subscriptions, and GetService and GetEvent reach the service container and its event aggregator.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using System.Windows.Input;
using Telerik.Windows.Controls;
using TaxDeed.WPF.Utility;
using System.Windows;
using System.Printing;

namespace TaxDeed.WPF.Views.Admin
{
    public partial class SheriffsView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Holds the newest constructed instance; each new one replaces it.
        /// </summary>
        private static SheriffsView _this;

        public SheriffsView()
        {
            _this = this;
            this.InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            var vm = (ViewModels.Admin.SheriffsViewModel)DataContext;
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = vm.Users;
            State.ItemsSource = vm.States;
            // Each column keeps the collection object held at this moment, so replacing a list on
            // the view model later would not reach the column.
            GLNumberId.ItemsSource = vm.GLNumbers;
        }

        public static SheriffsView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            var vm = this.DataContext as ViewModelBase;
            // Does nothing when the DataContext is not a ViewModelBase.
            vm?.UnSubscribeToEvents();
        }

        protected IEventAggregator EventAggregator => this.GetService<IEventAggregator>();

        protected T GetEvent<T>()
            where T : EventBase, new()
        {
            return this.EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(SheriffsGrid);
        }

        public void ClearGridFilters(RadGridView grid)
        {
            // Any exception from the grid is caught and discarded, so the right-click returns
            // silently.
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns)
                    column.SortingState = SortingState.None;
                // Filter removal is batched under suspended notifications so the grid refilters
                // once on resume.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var column in grid.Columns)
                    column.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }


        /// <summary>
        /// Exports report grid to csv in a file format (print preview will be invoked if report grid print preview is selected in Preferences->Reports->RadcOptionGridPrintPreview).
        /// </summary>
        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // Only the value 1 opens the landscape preview; any other value writes a file.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                PrintExtensions.PrintPreview(SheriffsGrid, System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SheriffsGrid, false, false, string.Empty, null);
        }
        /// <summary>
        /// Exports report grid to excel in a file format.
        /// </summary>
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // Uses the CSV routine with true as the second argument and skips the preview check.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(SheriffsGrid, true, false, string.Empty, null);
        }
    }
}
