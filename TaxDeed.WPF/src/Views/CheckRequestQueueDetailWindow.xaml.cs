/*
 * Detail window that sets its starting focus on a name box chosen by a global setting, and can
 * reset a grid's sort and filters.
 */
#region

using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

#endregion

namespace TaxDeed.WPF.Views;

public partial class CheckRequestQueueDetailWindow : Window
{
	public CheckRequestQueueDetailWindow()
	{
		InitializeComponent();
		// With field lengths enforced, focus starts on txtnameline1; otherwise it starts on
		// txtname.
		if (Singleton.Setting.EnforcePeopleSoftFieldLengths)
		{
			txtnameline1.Focus();
		}
		else
		{
			txtname.Focus();
		}
	}

	private void MouseRightButtonUpSearchResultsGrid(object sender, MouseButtonEventArgs e)
	{
	}

	public void ClearGridFilters(RadGridView grid)
	{
		try
		{
			grid.SortDescriptors.Clear();
			foreach (var gridViewDataColumn in grid.Columns)
			{
				gridViewDataColumn.SortingState = SortingState.None;
			}

			// Notifications are suspended so clearing every column's filter triggers a single
			// refilter on resume.
			grid.FilterDescriptors.SuspendNotifications();
			foreach (var gridViewDataColumn in grid.Columns)
			{
				gridViewDataColumn.ClearFilters();
			}

			grid.FilterDescriptors.ResumeNotifications();
		}
		catch
		{
		}
	}
}
