/*
 * Modal RadWindow message box. The constructor loads the XAML, then InitializeWindow makes the
 * chosen set's buttons visible, picks an information or warning icon, and fills in the header and
 * message. Show blocks in ShowDialog until a button handler stores its result in _result and
 * closes the window. The O, Y, N and C keys trigger the matching button when it is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace TaxDeed.WPF.ClientServices.MessageboxService
{
    /// <summary>
    /// Interaction logic for MessageBoxPrompt.xaml
    /// </summary>
    public partial class MessageBoxPrompt : RadWindow
    {
        /// <summary>
        /// This stays Cancel unless a button handler replaces it. Closing the window any other way
        /// therefore returns Cancel, even for an Ok-only or YesNo box.
        /// </summary>
        private GenericMessageBoxResult _result = GenericMessageBoxResult.Cancel;

        public MessageBoxPrompt(string message, string title, GenericMessageBoxButton buttons = GenericMessageBoxButton.Ok)
        {
            InitializeComponent();
            // This must follow InitializeComponent, because the named elements it sets are only
            // assigned while the XAML loads.
            InitializeWindow(message, title, buttons);
        }

        private void InitializeWindow(string message, string title, GenericMessageBoxButton buttons = GenericMessageBoxButton.Ok)
        {
            var icon = new BitmapImage();
            // A BitmapImage's UriSource must be set between BeginInit and EndInit. The switch does
            // that inside this bracket.
            icon.BeginInit();

            switch (buttons)
            {
                case GenericMessageBoxButton.Ok:
                    this.OkButton.Visibility = Visibility.Visible;
                    // Relative pack-style URI to an image resource compiled into the TaxDeed.WPF
                    // assembly.
                    icon.UriSource = new Uri("/TaxDeed.WPF;component/Images/Information.png", UriKind.Relative);
                    break;
                case GenericMessageBoxButton.OkCancel:
                    this.OkButton.Visibility = Visibility.Visible;
                    this.CancelButton.Visibility = Visibility.Visible;
                    icon.UriSource = new Uri("/TaxDeed.WPF;component/Images/Information.png", UriKind.Relative);
                    break;
                case GenericMessageBoxButton.YesNo:
                    this.YesButton.Visibility = Visibility.Visible;
                    this.NoButton.Visibility = Visibility.Visible;
                    icon.UriSource = new Uri("/TaxDeed.WPF;component/Images/Warning.png", UriKind.Relative);
                    break;
                default:
                    break;
            }

            icon.EndInit();

            this.Header = title;
            this.MessageText.Text = message;
            this.MessageIcon.Source = icon;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _result = GenericMessageBoxResult.Ok;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _result = GenericMessageBoxResult.Cancel;
            Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            _result = GenericMessageBoxResult.Yes;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            _result = GenericMessageBoxResult.No;
            Close();
        }

        public GenericMessageBoxResult Show()
        {
            // This returns only after the window has closed, by which time any clicked handler has
            // already set _result.
            ShowDialog();
            return _result;
        }

        private void win_loaded(object sender, RoutedEventArgs e)
        {
            // Ok takes focus for the Ok and OkCancel sets. Yes takes focus otherwise, since it is
            // the visible choice in the YesNo set.
            if (this.OkButton.Visibility == Visibility.Visible)
            {
                this.OkButton.Focus();
            }
            else
            {
                this.YesButton.Focus();
            }
        }

        /// <summary>
        /// The shortcuts run on KeyUp. Each one acts only when its button is visible, so pressing N
        /// on an Ok box does nothing. The handlers are passed null event args, which they never
        /// read.
        /// </summary>
        private void RadWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.O:
                    {
                        if (this.OkButton.Visibility == Visibility.Visible)
                        {
                            this.OkButton_Click(this, null);
                        }
                        break;
                    }
                case Key.Y:
                    {
                        if (this.YesButton.Visibility == Visibility.Visible)
                        {
                            this.YesButton_Click(this, null);
                        }
                        break;
                    }
                case Key.N:
                    {
                        if (this.NoButton.Visibility == Visibility.Visible)
                        {
                            this.NoButton_Click(this, null);
                        }
                        break;
                    }
                case Key.C:
                    {
                        if (this.CancelButton.Visibility == Visibility.Visible)
                        {
                            this.CancelButton_Click(this, null);
                        }
                        break;
                    }
            }
        }
    }
}
