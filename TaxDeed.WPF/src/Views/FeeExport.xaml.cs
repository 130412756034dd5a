using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for FeeExport.xaml
    /// </summary>
    public partial class FeeExport : Window
    {
        public FeeExport()
        {
            InitializeComponent();
        }
    }
}
