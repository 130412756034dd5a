using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectNoteWindow.xaml
    /// </summary>
    public partial class SelectNoteWindow : Window
    {
        public SelectNoteWindow()
        {
            InitializeComponent();
        }
    }
}
