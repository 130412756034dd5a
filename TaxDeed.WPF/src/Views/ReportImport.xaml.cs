using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportImport.xaml
    /// </summary>
    public partial class ReportImport : Window
    {
        public ReportImport()
        {
            InitializeComponent();
        }
    }
}
