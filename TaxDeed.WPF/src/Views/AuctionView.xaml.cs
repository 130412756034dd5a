/*
 * User control where choosing a sale date runs the view model's date-changed command, and a
 * right-button release on the results or payments grid clears that grid's sort and filters.
 * RemoveEvents, required by IUnSubscribe, has the view model drop its event subscriptions when it
 * derives from ViewModelBase, and does nothing otherwise. Event and service lookups go through the
 * shared ServiceContainer instance.
 */
#region

using Microsoft.Practices.Prism.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;
using Telerik.Windows.Controls;

#endregion

namespace TaxDeed.WPF.Views;

public partial class AuctionView : UserControl, IUnSubscribe
{
	public AuctionView()
	{
		InitializeComponent();
	}

	/// <summary>
	///     remove outstanding events
	/// </summary>
	public void RemoveEvents()
	{
		if (DataContext is ViewModelBase vm)
		{
			vm.UnSubscribeToEvents();
		}
	}

	/// <summary>
	/// Resolved from the container on every access; nothing is cached.
	/// </summary>
	protected IEventAggregator EventAggregator => GetService<IEventAggregator>();

	protected T GetEvent<T>() where T : EventBase, new()
	{
		return EventAggregator.GetEvent<T>();
	}

	protected T GetService<T>() where T : class
	{
		return ServiceContainer.Instance.GetService<T>();
	}

	/// <summary>
	/// Picking a sale date loads its cases.
	/// </summary>
	private void AuctionDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		((AuctionViewModel)DataContext).AuctionDateChangedCommand.Execute(null);
	}

	private void MouseRightButtonUpSearchResultsGrid(object sender, MouseButtonEventArgs e)
	{
		ClearGridFilters(SearchResultsGrid);
	}

	private void MouseRightButtonUpPaymentsGrid(object sender, MouseButtonEventArgs e)
	{
		ClearGridFilters(PaymentsGrid);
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

			// Batching the column clears gives one refilter instead of one per column.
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
