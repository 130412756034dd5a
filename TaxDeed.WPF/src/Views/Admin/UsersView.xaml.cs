/*
 * Code-behind for the user admin grid: after XAML loads, the creator and modifier columns share
 * the view model's user list. Right-clicking resets sorting and filtering, and the export buttons
 * preview or export depending on a setting. RemoveEvents detaches the view model's subscriptions,
 * and protected helpers fetch services and events from the shared container.
 */
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using ViewModelExportGridToFileFormat;

namespace TaxDeed.WPF.Views.Admin
{

    /// <summary>
    /// Interaction logic for UsersView.xaml
    /// </summary>
    public partial class UsersView : IUnSubscribe
    {
        /// <summary>
        /// Overwritten by each new instance, so GetInstance returns the latest view, or null if
        /// none has been built.
        /// </summary>
        private static UsersView _this;

        public UsersView()
        {
            _this = this;
            // DataContext must be a UsersViewModel once this returns; both columns then get the
            // same collection instance.
            InitializeComponent();
            // The grid columns are not in the visual tree, so their lists are handed over here.
            CreateByUserId.ItemsSource = ModifyByUserId.ItemsSource = ((ViewModels.Admin.UsersViewModel)DataContext).Users;
        }

        public static UsersView GetInstance()
        {
            return _this;
        }

        public void RemoveEvents()
        {
            // A null or foreign DataContext simply skips the unsubscribe.
            if (!(DataContext is ViewModelBase viewModel)) return;
            viewModel.UnSubscribeToEvents();
        }

        protected IEventAggregator EventAggregator
        {
            get { return GetService<IEventAggregator>(); }
        }

        protected T GetEvent<T>() where T : EventBase, new()
        {
            // The aggregator is resolved fresh from the container on each call before the event is
            // looked up.
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(UsersGrid);
        }

        public void ClearGridFilters(Telerik.Windows.Controls.RadGridView grid)
        {
            try
            {
                grid.SortDescriptors.Clear();
                foreach (var column in grid.Columns) column.SortingState = Telerik.Windows.Controls.SortingState.None;
                // Suspending here means removing every column's filters triggers a single refilter
                // when notifications resume.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var column in grid.Columns)
                    column.ClearFilters();
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }

        private void ExportToCSV(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the value 1 shows a landscape print preview; any other setting exports the
            // grid.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
                UsersGrid.PrintPreview(System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
            else
                ViewModelExportGridToFile.ExportToCSV(UsersGrid);
        }

        private void ExportToExcel(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reuses the CSV export call with a true argument and ignores the preview setting.
            ViewModelExportGridToFile.ExportToCSV(UsersGrid, true);
        }
    }//class

}//namespace
