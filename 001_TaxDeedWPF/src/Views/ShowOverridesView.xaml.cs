namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ShowOverridesView.xaml
    /// </summary>
    public partial class ShowOverridesView
    {
        /// <summary>
        /// Its grid binds to ListOverrides on the DataContext.
        /// </summary>
        public ShowOverridesView()
        {
            InitializeComponent();
        }
    }
}
