/*
 * A window whose search results grid drops all sorting and column filters when the user releases
 * the right mouse button over it. The handler simply passes that grid to ClearGridFilters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using TaxDeed.WPF.ViewModels;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SearchCheckRequestView.xaml
    /// </summary>
    public partial class SearchCheckRequestView : Window
    {
        public SearchCheckRequestView()
        {
            InitializeComponent();

        }

        #region Clear Grid Filter Stuff

        private void MouseRightButtonUpSearchResultsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(SearchResultsGrid);
        }
        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                // Clearing the sort descriptors removes the sort itself. Resetting each column's
                // SortingState afterwards keeps the headers from still showing the old direction.
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    column.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // Suspending filter notifications lets every column clear without re-filtering
                // after each one, so the grid refreshes once at ResumeNotifications.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    column.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch
            {
            }
        }

        #endregion
    }
}
