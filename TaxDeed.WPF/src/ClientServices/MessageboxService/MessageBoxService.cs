/*
 * Shows messages in two ways: a blocking MessageBoxPrompt that returns the clicked button's
 * result, and a RadWindow alert with wrapped text that returns nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace TaxDeed.WPF.ClientServices.MessageboxService
{
    using Telerik.Windows.Controls;

    public interface IMessageBoxService
    {
        GenericMessageBoxResult Show(string message,
            string caption,
            GenericMessageBoxButton buttons,
             ContentControl owner = null);

        void Show(string message,
            string caption);
    }

    public class MessageBoxService : IMessageBoxService
    {
        public GenericMessageBoxResult Show(string message,
            string caption,
            GenericMessageBoxButton buttons,
            ContentControl owner = null)
        {
            var prompt = new MessageBoxPrompt(message, caption, buttons);

            // With no owner given, the application's main window owns the prompt. The cast
            // requires that window to be a MainWindow; otherwise it throws InvalidCastException.
            if (owner == null)
            {
                prompt.Owner = (MainWindow)System.Windows.Application.Current.MainWindow;
            }
            else
            {
                prompt.Owner = owner;
            }

            return prompt.Show();
        }

        public void Show(string message,
            string caption)
        {
            // This uses the dark theme and a 400-pixel wrap width. Because RadWindow.Alert returns
            // nothing here, callers cannot learn how the alert was dismissed.
            DialogParameters param = new DialogParameters();
            param.Header = caption;
            param.Theme = new Expression_DarkTheme();
            param.Content = new TextBlock() { Text = message, MaxWidth = 400, TextWrapping = TextWrapping.Wrap };
            param.Owner = (MainWindow)System.Windows.Application.Current.MainWindow;
            RadWindow.Alert(param);
        }
    }
}
