using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace TaxDeed.WPF.Behaviors
{
    /// <summary>
    /// Closes the window that holds the button when the button is clicked.
    /// </summary>
    public class PopupCloseButtonBehavior : Behavior<ButtonBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += Close;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Click -= Close;
            base.OnDetaching();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(AssociatedObject)?.Close();
        }
    }
}
