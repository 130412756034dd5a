using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectAuctionDateView.xaml
    /// </summary>
    public partial class SelectAuctionDateView : Window
    {
        public SelectAuctionDateView()
        {
            InitializeComponent();
        }
    }
}
