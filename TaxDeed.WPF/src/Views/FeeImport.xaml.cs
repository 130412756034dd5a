using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for FeeImport.xaml
    /// </summary>
    public partial class FeeImport : Window
    {
        public FeeImport()
        {
            InitializeComponent();
        }
    }
}
