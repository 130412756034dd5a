/*
 * A window whose results grid clears its sort and every column filter when the right mouse button
 * is released over it, through ClearGridFilters.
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
    /// Interaction logic for SelectCasesView.xaml
    /// </summary>
    public partial class SelectCasesView : Window
    {
        public SelectCasesView()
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
                // Removes the active sort, and the loop below then resets each column header's
                // sort indicator to match.
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn column in grid.Columns)
                {
                    column.SortingState = Telerik.Windows.Controls.SortingState.None;
                }
                // Notifications stay suspended while every column's filters are cleared, so
                // filtering is reapplied once at resume.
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
