/*
 * Window holding AuctionDatesGrid, where releasing the right mouse button resets the grid's sort
 * and filters; the latest instance is reachable statically.
 */
#region

using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

#endregion

namespace TaxDeed.WPF.Views;

public partial class AuctionDateHistoryView : Window
{
	/// <summary>
	/// Set by each constructor, so GetInstance returns the most recently created window, even after
	/// it closes.
	/// </summary>
	private static AuctionDateHistoryView _this;

	public AuctionDateHistoryView()
	{
		_this = this;
		InitializeComponent();
	}

	public static AuctionDateHistoryView GetInstance()
	{
		return _this;
	}

	private void MouseRightButtonUp(object sender, MouseButtonEventArgs e)
	{
		ClearGridFilters(AuctionDatesGrid);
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

			// Filter changes are batched so the grid refilters once on resume, not once per
			// column.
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
