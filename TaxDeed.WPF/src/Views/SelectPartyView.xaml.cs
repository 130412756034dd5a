using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectPartyView.xaml
    /// </summary>
    public partial class SelectPartyView : Window
    {
        public SelectPartyView()
        {
            InitializeComponent();
        }
    }
}
