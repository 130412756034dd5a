/*
 * Keeps the last constructed view in a static field, so other code can reach it through
 * GetInstance.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace TaxDeed.WPF.Views
{
	/// <summary>
	/// Interaction logic for GetDateView.xaml
	/// </summary>
	public partial class GetDateView
	{
		private static GetDateView _this;

		public GetDateView()
		{
			_this = this;
			this.InitializeComponent();
		}
		public static GetDateView GetInstance()
		{
			// Returns null until a view has been constructed.
			return _this;
		}
	}
}
