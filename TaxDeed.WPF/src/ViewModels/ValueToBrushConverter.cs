/*
 * Chooses an OrangeRed brush when a bound number is greater than the limit given as the converter
 * parameter, and White otherwise.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class ValueToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valToTest = 0;
            // int.TryParse leaves 0 when parsing fails, so a null or non-integer value counts as
            // 0, and so does a non-integer limit: value "12" with parameter "10" gives OrangeRed,
            // while "10" or "abc" with "10" gives White.
            int.TryParse(value?.ToString() ?? "", out valToTest);
            var limit = 0;
            int.TryParse(parameter.ToString(), out limit);
            if (valToTest > limit)
            {
                return Brushes.OrangeRed;
            }
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
