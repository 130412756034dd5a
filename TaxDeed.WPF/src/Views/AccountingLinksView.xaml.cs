/*
 * Window whose content and behaviour all come from its markup.
 */
#region

using System.Windows;
using Telerik.Windows.Controls;

#endregion

namespace TaxDeed.WPF.Views;

public partial class AccountingLinksView : Window
{
	public AccountingLinksView()
	{
		InitializeComponent();
	}
}
