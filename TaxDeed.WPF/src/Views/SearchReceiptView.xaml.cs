/*
 * A window that resets its results grid when the right mouse button is released over it, removing
 * every sort descriptor, column sort indicator and column filter.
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
    public partial class SearchReceiptView : Window
    {
        public SearchReceiptView()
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
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    // This runs after the descriptors are cleared, so column headers stop showing
                    // a sort direction that no longer applies.
                    column.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // Column filters are cleared while notifications are suspended, so the rows are
                // re-filtered once on resume instead of once per column.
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
