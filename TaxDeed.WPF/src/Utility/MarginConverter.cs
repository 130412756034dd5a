/*
 * Turns a single number into a uniform WPF Thickness for bindings, and also acts as a markup
 * extension so XAML can use it inline without declaring a resource.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace TaxDeed.WPF.Utility
{
    public class MarginConverter : MarkupExtension, IValueConverter
    {
        private static MarginConverter instance = new MarginConverter();
        public MarginConverter()
        {
        }
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed double or the cast throws; 4.0 becomes Thickness(4,
            // 4, 4, 4).
            var d = (double)value;
            return new Thickness(d, d, d, d);
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region MarkupExtension Members

        /// <summary>
        /// Every XAML use gets the one static instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return instance;
        }

        #endregion
    }
}
