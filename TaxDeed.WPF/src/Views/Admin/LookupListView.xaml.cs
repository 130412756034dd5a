/*
 * Code-behind for an admin screen with one lookup-list grid. The constructor stores itself for
 * GetInstance, loads the XAML and gives both user columns the Users list of the
 * LookupListsViewModel in DataContext. Releasing the right mouse button over the grid resets its
 * sorting and filtering. The export buttons print-preview or export the grid, and RemoveEvents
 * asks a ViewModelBase context to drop its event subscriptions.
 */
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Input;
using TaxDeed.WPF.Utility;
using System.Printing;
using TaxDeed.WPF.ClientServices.Container;
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Views.Admin
{
    public partial class LookupListView : UserControl, IUnSubscribe
    {
        /// <summary>
        /// Most recently constructed view, or null before the first one exists.
        /// </summary>
        private static LookupListView _this;

        public LookupListView()
        {
            _this = this;
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = ((ViewModels.Admin.LookupListsViewModel)DataContext).Users;
        }

        public static LookupListView GetInstance()
        {
            return _this;
        }


        public void RemoveEvents()
        {
            // With a DataContext of any other type, as yields null and nothing is unsubscribed.
            var viewModel = DataContext as TaxDeed.WPF.Utility.ViewModelBase;
            if (viewModel != null)
            {
                viewModel.UnSubscribeToEvents();
            }
        }

        protected IEventAggregator EventAggregator
        {
            // Looked up in the shared service container on every access.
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
            ClearGridFilters(LookupListsGrid);
        }



        /// <summary>
        /// Resets sort descriptors and each column's sort state first, then clears every column
        /// filter inside a suspend/resume pair so the filter changes arrive together; an exception
        /// ends the method without reaching the caller.
        /// </summary>
        public void ClearGridFilters(RadGridView grid)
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
            // A setting of 1 turns the CSV button into a landscape print preview; the Excel
            // handler below always exports.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                LookupListsGrid.PrintPreview(PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
                return;
            }

            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(LookupListsGrid);
        }
        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(LookupListsGrid, true);
        }
    }
}
