/*
 * Code-behind for the accounting view. It lets the view's data context drop its event
 * subscriptions on request and fetches the event aggregator and other services from the shared
 * ServiceContainer instance. Releasing the right mouse button over either of two Telerik grids
 * clears that grid's sorting and column filters.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for AccountingView.xaml
    /// </summary>
    public partial class AccountingView : IUnSubscribe
    {
        public AccountingView()
        {
            InitializeComponent();
        }
        public void RemoveEvents()
        {
            // A DataContext that is null or not a ViewModelBase makes this a no-op.
            if (!(DataContext is ViewModelBase accountingVM))
            {
                return;
            }
            accountingVM.UnSubscribeToEvents();
        }

        /// <summary>
        /// Looked up in the container on every access rather than stored.
        /// </summary>
        protected IEventAggregator EventAggregator => GetService<IEventAggregator>();

        protected T GetEvent<T>() where T : EventBase, new()
        {            
            return EventAggregator.GetEvent<T>();
        }

        protected T GetService<T>()
            where T:class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        /// <summary>
        /// Releasing the right mouse button over the closeouts grid resets its sort and filter
        /// state.
        /// </summary>
        private void MouseRightButtonUpCloseoutsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(CloseoutsGrid);
        }

        private void MouseRightButtonUpSearchResultsGrid_Copy(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(SearchResultsGrid_Copy);
        }
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                //clear sorterfilters/columns
                grid.SortDescriptors.Clear();
                // Clearing the descriptors does not reset each column's sort indicator, so this
                // loop resets it.
                foreach (var column in grid.Columns)
                {
                    column.SortingState = SortingState.None;
                }
                // Notifications are suspended so that all the column filters are cleared as one
                // batch, and the grid reacts once when they resume.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (var column in grid.Columns)
                {
                    column.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }
    }
}
