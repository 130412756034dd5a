/*
 * A window whose custom date control cannot display dates later than seven days after the day it
 * is constructed.
 */
using System.Windows;

namespace TaxDeed.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectGLDateView.xaml
    /// </summary>
    public partial class SelectGLDateView : Window
    {
        public SelectGLDateView()
        {
            InitializeComponent();
            dtCustom.DisplayDateEnd = System.DateTime.Today.AddDays(7);
        }
    }
}
