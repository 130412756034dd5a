using Microsoft.Practices.Prism.Events;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace TaxDeed.WPF.Views.Admin
{
    /// <summary>
    /// Interaction logic for LoadTestView.xaml
    /// </summary>
    public partial class LoadTestView : IUnSubscribe
    {
		/// <summary>
        /// Initializes the view
        /// </summary>
        public LoadTestView()
        {
            // This view keeps no static current instance, unlike the other admin views.
            this.InitializeComponent();            
        }

        /// <summary>
        /// Unsubscribe from events.
        /// </summary>
        public void RemoveEvents()
        {
            // If DataContext is null or is not a ViewModelBase, the method returns without doing
            // anything.
            var viewmodel = DataContext as ViewModelBase;

            if (viewmodel == null)
                return;

            viewmodel.UnSubscribeToEvents();
        }

        /// <summary>
        /// Get Event Aggregator
        /// </summary>
        /// <returns>Event Aggregate</returns>
        protected IEventAggregator EventAggregator
        {
            get
            {
                // The service is resolved from the container on every access rather than cached.
                return GetService<IEventAggregator>();
            }
        }

        /// <summary>
        /// Get moethod
        /// </summary>
        /// <typeparam name="T">Prism EventBase</typeparam>
        /// <returns>EventAggregate of generic type</returns>
        protected T GetEvent<T>() where T : EventBase, new()
        {
            return this.EventAggregator.GetEvent<T>();
        }
        
        /// <summary>
        /// Get method
        /// </summary>
        /// <typeparam name="T">generic class</typeparam>
        /// <returns>Generic type</returns>
        protected T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }
		
		/// <summary>
        /// Handles mouse right button click
        /// </summary>
        /// <param name="sender">control</param>
        /// <param name="e">event argument</param>
        private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A right click on the grid resets both its sorting and its filtering.
            ClearGridFilters(this.loadtestgrid);
        }
        
        /// <summary>
        /// Removes all sorting and column filters from the given grid. Any exception is swallowed,
        /// so the grid may be left partly reset.
        /// </summary>
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                // The sort descriptors are cleared before each column's SortingState is reset, so
                // the header indicators match the data.
                grid.SortDescriptors.Clear();
                foreach (GridViewColumn column in grid.Columns)
                {
                    column.SortingState = SortingState.None;
                }

                // Notifications are suspended while the columns clear their filters. This gives
                // one refresh instead of one per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (GridViewColumn column in grid.Columns)
                {
                    column.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }		
	}

}
