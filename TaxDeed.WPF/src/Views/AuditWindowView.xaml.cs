/*
 * Telerik window listing audit data for the tables passed in.
 */
#region

using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using TaxDeed.WPF.ViewModels.Windows;

#endregion

namespace TaxDeed.WPF.Views;

public partial class AuditWindowView : RadWindow
{
	public AuditWindowView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Chains to the parameterless constructor so the markup is built before the owner, header and
	/// view model are assigned.
	/// </summary>
	public AuditWindowView(Dictionary<string, List<long>> tables, string header)
		: this()
	{
		Owner = System.Windows.Application.Current.MainWindow;
		Header = header;
		DataContext = new ViewModelAuditWindow(tables);
	}
}
