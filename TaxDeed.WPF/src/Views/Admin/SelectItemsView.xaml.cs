/*
 * Dialog that closes on Cancel, while Select first sets Selected on the ViewModelSelectItems
 * parameters so that flag records the choice after the window closes.
 */
using System.Windows;
using TaxDeed.WPF.ViewModels.Admin;
using Telerik.Windows.Controls;

namespace TaxDeed.WPF.Views.Admin
{
    public partial class SelectItemsView : Window
    {
        public SelectItemsView()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelSelectItems;
            viewModel.Parms.Selected = true;
            Close();
        }
    }
}
