/*
 * Window whose constructor stores itself in a static field, so GetInstance returns the most
 * recently created one.
 */
#region

using System.Windows;
using TaxDeed.WPF.ViewModels;

#endregion

namespace TaxDeed.WPF.Views;

public partial class ChangeAuctionDateView : Window
{
	private static ChangeAuctionDateView _this;

	public ChangeAuctionDateView()
	{
		_this = this;
		InitializeComponent();
	}

	public static ChangeAuctionDateView GetInstance()
	{
		return _this;
	}
}
