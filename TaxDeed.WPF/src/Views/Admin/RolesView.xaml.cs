/*
 * Code-behind for a roles screen with three grids, RolesGrid, RoleRightsGrid and RoleUsersGrid,
 * each with its own right-click handler and its own pair of export handlers. The constructor
 * stores the instance in a static field and copies the Users list of its RolesViewModel into two
 * columns. Every right-click handler passes its grid to ClearGridFilters. Every CSV handler either
 * opens a landscape print preview or calls the shared export routine, depending on the
 * ReportGridPrintPreview setting. RemoveEvents, GetService and GetEvent go through the service
 * container and its event aggregator.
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
    public partial class RolesView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Holds the last constructed RolesView; GetInstance returns null before the first one and
        /// the newest one afterwards.
        /// </summary>
        private static RolesView _this;

        public RolesView()
        {
            _this = this;
            // Loads the XAML first, since the named columns and the DataContext used next exist
            // only after this; if the DataContext is null or is not a RolesViewModel, the
            // following line throws.
            this.InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = ((ViewModels.Admin.RolesViewModel)DataContext).Users;
        }

        public static RolesView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            var vm = this.DataContext as ViewModelBase;
            // Leaves the subscriptions in place when the DataContext is not a ViewModelBase.
            vm?.UnSubscribeToEvents();
        }

        protected IEventAggregator EventAggregator => this.GetService<IEventAggregator>();

        protected T GetEvent<T>()
            where T : EventBase, new()
        {
            // Goes through the EventAggregator property, so the aggregator is looked up in the
            // container on each call.
            return this.EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        /// <summary>
        /// Handler suffixes map to grids: RoleRightsGrid here, RoleUsersGrid below, and the
        /// unsuffixed handler serves RolesGrid.
        /// </summary>
        private void MouseRightButtonUpRoleRightsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(RoleRightsGrid);
        }

        private void MouseRightButtonUpRoleUsersGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(RoleUsersGrid);
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(RolesGrid);
        }

        public void ClearGridFilters(RadGridView grid)
        {
            // Any exception from clearing is caught and discarded, so the handler returns without
            // error.
            try
            {
                // Sorting is cleared both in the descriptors and on each column so no header keeps
                // a sort arrow.
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns)
                    column.SortingState = SortingState.None;
                // Batches the per-column filter removal so the grid applies the change once when
                // notifications resume.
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
            // A setting of exactly 1 previews the grid in landscape, two pages wide; any other
            // value writes a file.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                PrintExtensions.PrintPreview(RolesGrid, System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(RolesGrid, false, false, string.Empty, null);
        }
        /// <summary>
        /// Exports report grid to excel in a file format.
        /// </summary>
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(RolesGrid, true, false, string.Empty, null);
        }
        /// <summary>
        /// Makes the same preview-or-file choice as ExportToCSV, but for RoleRightsGrid.
        /// </summary>
        private void ExportToCSV2(object sender, RoutedEventArgs e)
        {
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                PrintExtensions.PrintPreview(RoleRightsGrid, System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(RoleRightsGrid, false, false, string.Empty, null);
        }
        /// <summary>
        /// Exports report grid to excel in a file format.
        /// </summary>
        private void ExportToExcel2(object sender, RoutedEventArgs e)
        {
            // Passes true as the second argument, its only difference from the CSV call, and never
            // consults the preview setting.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(RoleRightsGrid, true, false, string.Empty, null);
        }
        /// <summary>
        /// Makes the same choice again, for RoleUsersGrid.
        /// </summary>
        private void ExportToCSV3(object sender, RoutedEventArgs e)
        {
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                PrintExtensions.PrintPreview(RoleUsersGrid, System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(RoleUsersGrid, false, false, string.Empty, null);
        }
        /// <summary>
        /// Exports report grid to excel in a file format.
        /// </summary>
        private void ExportToExcel3(object sender, RoutedEventArgs e)
        {
            // Exports RoleUsersGrid with true as the second argument, without checking the preview
            // setting.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(RoleUsersGrid, true, false, string.Empty, null);
        }
    }
}
