using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectActionHeaderView.xaml
    /// </summary>
    public partial class SelectActionHeaderView : Window
    {
        public SelectActionHeaderView()
        {
            InitializeComponent();
        }
    }
}
