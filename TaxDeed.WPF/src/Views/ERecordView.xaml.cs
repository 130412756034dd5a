/*
 * Each constructor call stores the new window in a static field, so GetInstance returns the most
 * recently constructed ERecordView, or null before any.
 */
using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for ERecordView.xaml
    /// </summary>
    public partial class ERecordView : Window
    {
        private static ERecordView _this;

        public ERecordView()
        {
            _this = this;
            InitializeComponent();
        }

        public static ERecordView GetInstance()
        {
            return _this;
        }
    }
}
