#region

using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ViewModels;
using Telerik.Windows.Controls;

#endregion

namespace TaxDeed.WPF.Views;

public partial class ApprovalQueueWindow : Window
{
	/// <summary>
	/// Holds the most recently constructed window, so GetInstance returns the last one opened.
	/// </summary>
	private static ApprovalQueueWindow _this;

	public ApprovalQueueWindow()
	{
		_this = this;
		InitializeComponent();
		// Opens over the main window with the same position, size and maximized state.
		Top = MainWindow.GetInstance().Top;
		Left = MainWindow.GetInstance().Left;
		Height = MainWindow.GetInstance().Height;
		Width = MainWindow.GetInstance().Width;
		if (MainWindow.GetInstance().WindowState == WindowState.Maximized)
		{
			WindowState = WindowState.Maximized;
		}
	}

	public static ApprovalQueueWindow GetInstance()
	{
		return _this;
	}

	/// <summary>
	/// The rows selected in the grid become the view model's selection, which the approve, deny,
	/// void, un-void and combine actions work on; its buttons are then refreshed.
	/// </summary>
	private void SearchResultsGrid_SelectionChanged(object sender, SelectionChangeEventArgs e)
	{
		var vm = (ApprovalQueueViewModel)DataContext;
		vm.SelectedSearchResults = new ObservableCollection<CheckRequestQueue>(SearchResultsGrid.SelectedItems.Cast<CheckRequestQueue>());
		vm.UpdateSelectionCommand.Execute(null);
	}

	/// <summary>
	/// The menu is a focus scope of its own, so opening it leaves the focused search box unwritten;
	/// its value is written here, before any of the menu's commands runs.
	/// </summary>
	private void Actions_SubmenuOpened(object sender, RoutedEventArgs e)
	{
		(FocusManager.GetFocusedElement(this) as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
	}

	/// <summary>
	/// A right-click on the results grid resets its sorting and filtering.
	/// </summary>
	private void MouseRightButtonUpSearchResultsGrid(object sender, MouseButtonEventArgs e)
	{
		ClearGridFilters(SearchResultsGrid);
	}

	public void ClearGridFilters(RadGridView grid)
	{
		try
		{
			// Clearing the descriptors alone can leave sort arrows on headers, so each column's
			// state is also reset.
			grid.SortDescriptors.Clear();
			foreach (var gridViewDataColumn in grid.Columns)
			{
				gridViewDataColumn.SortingState = SortingState.None;
			}

			// Suspending notifications lets all column filters clear with a single refresh instead
			// of one per column.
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
