/*
 * Shows an element only when a bound count is above zero; a count of zero or less collapses it,
 * which also removes it from layout.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;

namespace TaxDeed.WPF.ViewModels
{
    public class CountToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so the binding must supply a boxed int; a long or a
            // string will not convert.
            return (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
