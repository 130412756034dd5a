using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ReportExport.xaml
    /// </summary>
    public partial class ReportExport : Window
    {
        public ReportExport()
        {
            InitializeComponent();
        }
    }
}
