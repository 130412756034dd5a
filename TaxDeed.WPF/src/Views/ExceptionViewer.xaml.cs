using System;
using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Shows an unhandled exception: its message, then the whole exception with inner exceptions
    /// and stack traces.
    /// </summary>
    public partial class ExceptionViewer : Window
    {
        public ExceptionViewer(string title, Exception ex)
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = ex.Message;
            txtDetails.Text = ex.ToString();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
