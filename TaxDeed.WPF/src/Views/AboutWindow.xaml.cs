/*
 * Window that closes itself when its button is clicked; InitializeComponent builds its controls
 * from the markup.
 */
#region

using System.DirectoryServices.AccountManagement;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

#endregion

namespace TaxDeed.WPF.Views;

public partial class AboutWindow : Window
{
	public AboutWindow()
	{
		InitializeComponent();
	}

	private void RadButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
