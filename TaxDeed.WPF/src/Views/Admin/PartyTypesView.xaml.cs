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
    /// Interaction logic for PartyTypesView.xaml
    /// </summary>
    public partial class PartyTypesView : IUnSubscribe
    {
		/// <summary>
		/// Holds the most recently constructed view. It stays null until the first constructor
		/// runs.
		/// </summary>
		private static PartyTypesView _this;
		
        /// <summary>
        /// Initializes the view and keeps it as the current instance
        /// </summary>
        public PartyTypesView()
        {
            // This is assigned before InitializeComponent, so code that runs while the XAML loads
            // can already reach this instance.
            _this = this;
            this.InitializeComponent();            
        }

        /// <summary>
        /// Get Instance of the current view
        /// </summary>
        /// <returns>Current View</returns>
        public static PartyTypesView GetInstance()
        {
            // Returns null if no view has been created yet. Otherwise it returns the last one
            // created.
            return _this;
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
            ClearGridFilters(this.PartyTypesGrid);
        }
        
        /// <summary>
        /// Removes all sorting and column filters from the given grid. Any exception is swallowed,
        /// so the grid may be left partly reset.
        /// </summary>
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                // The sort descriptors are cleared first. The per-column SortingState reset then
                // brings the header indicators in line.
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

        private void ExportToCSV(object sender, RoutedEventArgs e)
        {
            // When the preview setting is 1, a landscape
            // print preview, two pages wide, replaces the CSV export.
            if (Singleton.Setting.ReportGridPrintPreview == 1)
            {
                this.PartyTypesGrid.PrintPreview(System.Printing.PageOrientation.Landscape, PrintExtensions.ZoomType.TwoWide);
                return;
            }
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(PartyTypesGrid);
        }

        private void ExportToExcel(object sender, RoutedEventArgs e)
        {
            // Calls the same exporter as the CSV path, with the flag set to true for the Excel
            // output.
            ViewModelExportGridToFileFormat.ViewModelExportGridToFile.ExportToCSV(PartyTypesGrid, true);
        }		
	}

}
