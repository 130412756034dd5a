/*
 * Window that records itself in a static field for GetInstance and closes when Cancel is clicked.
 */
using System.Windows;

namespace TaxDeed.WPF.Views.Admin
{
    public partial class SecurityMaintenanceView :  Window
    {
        /// <summary>
        /// Most recently constructed window, or null before the first.
        /// </summary>
        private static SecurityMaintenanceView _this;

        public SecurityMaintenanceView()
        {
            _this = this;
            InitializeComponent();
        }


        public static SecurityMaintenanceView GetInstance()
        {
            return _this;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
