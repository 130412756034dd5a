/*
 * Code-behind for a modal text-prompt dialog. Each constructor except the parameterless one gives
 * the window a ViewModelInputBox as its DataContext. The OK and Cancel buttons end the dialog by
 * setting DialogResult and closing. Return in the answer box confirms, and Escape in the box or
 * the window cancels.
 */
using System.Windows.Markup;

namespace TaxDeed.WPF.ClientServices.InputBox
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for InputBoxWindow.xaml
    /// </summary>
    public partial class InputBoxWindow 
    {
        #region Methods

        /// <summary>
        /// DataContext stays unset here, so the caller must assign a view model for the bindings to
        /// show anything.
        /// </summary>
        public InputBoxWindow()
        {
            InitializeComponent();
        }

        public InputBoxWindow(string title, string prompt, string defaultvalue)
        {
            DataContext = new ViewModelInputBox { Title = title, Prompt = prompt, Answer = defaultvalue };
            InitializeComponent();
        }

        public InputBoxWindow(string title, string prompt)
        {
            DataContext = new ViewModelInputBox { Title = title, Prompt = prompt };
            InitializeComponent();
        }

        /// <summary>
        /// The caller's own view model becomes the DataContext, so the caller keeps a reference to
        /// the object the window binds to.
        /// </summary>
        public InputBoxWindow(ViewModelInputBox viewmodel)
        {
            DataContext = viewmodel;
            InitializeComponent();
        }

        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set on a window opened with ShowDialog; setting it
            // otherwise throws InvalidOperationException.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void txtanswer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marking the key handled stops it from bubbling to key handlers higher in the
                // element tree.
                e.Handled = true;
                DialogResult = true;
                Close();
            }
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                DialogResult = false;
                Close();
            }
        }

        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                DialogResult = false;
                Close();
            }
        }
    }
}
