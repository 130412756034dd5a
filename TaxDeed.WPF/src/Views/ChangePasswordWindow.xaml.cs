/*
 * Window that, once loaded, puts focus on txtPassword in admin mode and on txtPasswordold
 * otherwise.
 */
using System.Windows;
using TaxDeed.WPF.ViewModels;

namespace TaxDeed.WPF.Views
{
	/// <summary>
	/// Interaction logic for ChangePasswordWindow.xaml
	/// </summary>
	public partial class ChangePasswordWindow
	{
		public ChangePasswordWindow()
		{
			InitializeComponent();
		}

		private void form_loaded(object sender, RoutedEventArgs e)
		{
			// DataContext must already hold a ChangePasswordViewModel when the window loads.
			var model = DataContext as ChangePasswordViewModel;

			if (model.AdminMode)
			{ txtPassword.Focus(); }
			else
			{ txtPasswordold.Focus(); }
		}
	}
}
