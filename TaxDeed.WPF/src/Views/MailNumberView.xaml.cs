/*
 * A window that shows mail numbers in a Telerik RadGridView. Releasing the right mouse button over
 * that grid removes all of its sorting and column filters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for MailNumberView.xaml
    /// </summary>
    public partial class MailNumberView : Window
    {
        public MailNumberView()
        {
            InitializeComponent();
        }

        private void MouseRightButtonUpSearchResultsGrid(object sender, MouseButtonEventArgs e)
        {
            ClearGridFilters(MailNumbersGrid);
        }

        public void ClearGridFilters(RadGridView grid)
        {
            try
            {
                // Clearing the descriptors alone does not reset the columns, so each column's
                // SortingState is also set to None, which keeps the header sort indicators
                // matching.
                grid.SortDescriptors.Clear();
                foreach (Telerik.Windows.Controls.GridViewColumn col in grid.Columns)      
                {
                    col.SortingState = Telerik.Windows.Controls.SortingState.None;
                }

                // Notifications are paused while every column's filters are cleared, so the grid
                // reacts once at ResumeNotifications and not once per column.
                grid.FilterDescriptors.SuspendNotifications();
                foreach (Telerik.Windows.Controls.GridViewColumn c in grid.Columns)
                {
                    c.ClearFilters();
                }
                grid.FilterDescriptors.ResumeNotifications();
            }
            catch { }
        }
    }
}
