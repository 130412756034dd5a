/*
 * Gives a PasswordBox a bindable Password through an attached property. A class handler on every
 * PasswordBox copies typed text into the property, and the property's change callback writes bound
 * values into the box. Each side compares before writing, so an update does not bounce back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TaxDeed.WPF.Behaviors
{
    /// <summary>
    /// PasswordBox.Password cannot be bound; this attached property carries it both ways, so a view
    /// model's password property follows what the user types.
    /// </summary>
    public static class PasswordBoxBinding
    {
        /// <summary>
        /// Two-way by default, so a plain binding writes typed text back to the view model.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordBoxBinding),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static string GetPassword(DependencyObject d) { return (string)d.GetValue(PasswordProperty); }

        public static void SetPassword(DependencyObject d, string value) { d.SetValue(PasswordProperty, value); }

        static PasswordBoxBinding()
        {
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(PasswordChanged));
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PasswordBox)d;
            // A null value is treated as empty.
            if (box.Password != ((string)e.NewValue ?? ""))
                box.Password = (string)e.NewValue ?? "";
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // Boxes without a binding on Password are skipped, so the attached value is not set on
            // them here.
            if (BindingOperations.GetBindingExpression(box, PasswordProperty) != null && GetPassword(box) != box.Password)
                SetPassword(box, box.Password);
        }
    }
}
