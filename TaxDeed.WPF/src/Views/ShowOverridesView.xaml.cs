namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ShowOverridesView.xaml
    /// </summary>
    public partial class ShowOverridesView
    {
        /// <summary>
        /// Its grid lists the override log entries (Tables) of the DataContext.
        /// </summary>
        public ShowOverridesView()
        {
            InitializeComponent();
        }
    }
}
