#region

using Microsoft.Practices.Prism.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices.Container;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

#endregion

namespace TaxDeed.WPF.Views;

public partial class CheckRequestView : UserControl, IUnSubscribe
{
	public CheckRequestView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Lets the view model drop its event subscriptions when the view is removed.
	/// </summary>
	public void RemoveEvents()
	{
		if (DataContext is ViewModelBase vm)
		{
			vm.UnSubscribeToEvents();
		}
	}

	/// <summary>
	/// Looked up through the service container on every access.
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

	private void MouseRightButtonUpSearchResultsGrid(object sender, MouseButtonEventArgs e)
	{
		ClearGridFilters(SearchResultsGrid);
	}

	/// <summary>
	/// A finished case line brings the request's amount up to the sum of its lines.
	/// </summary>
	private void SearchResultsGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
	{
		((CheckRequestViewModel)DataContext).RowEditCompleteCommand.Execute(null);
	}

	private long? _partyIdBeforeEdit;

	private void SearchResultsGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
	{
		_partyIdBeforeEdit = ((CaseCheckRequest)e.Row.Item).PartyId;
	}

	/// <summary>
	/// A payee picked in the case lines grid fills the check's name and address; a party cell left
	/// unchanged or with Escape keeps the name and address as typed.
	/// </summary>
	private void SearchResultsGrid_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
	{
		if (e.Cell.Column.UniqueName == "PartyId" && ((CaseCheckRequest)e.Cell.DataContext).PartyId != _partyIdBeforeEdit)
		{
			((CheckRequestViewModel)DataContext).UpdateCheckRequestPartyCommand.Execute(null);
		}
	}

	/// <summary>
	/// The menu is a focus scope of its own, so opening it leaves the focused box's value unwritten;
	/// that value is written here, before any of its commands runs (an open grid edit is committed
	/// by the grid itself when the menu takes the keyboard focus).
	/// </summary>
	private void Actions_SubmenuOpened(object sender, RoutedEventArgs e)
	{
		(FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
	}

	/// <summary>
	/// A type the user picked decides whether the sheriff list is shown.
	/// </summary>
	private void CheckRequestType_SourceUpdated(object sender, DataTransferEventArgs e)
	{
		((CheckRequestViewModel)DataContext).RequestChangedCommand.Execute(null);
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

			// Suspending notifications keeps the grid from refreshing once per cleared column.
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
