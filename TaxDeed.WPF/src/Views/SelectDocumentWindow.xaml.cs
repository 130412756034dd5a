using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectDocumentWindow.xaml
    /// </summary>
    public partial class SelectDocumentWindow : Window
    {
        public SelectDocumentWindow()
        {
            InitializeComponent();
        }
    }
}
