using System;
using System.Globalization;
using System.Windows.Data;

namespace TaxDeed.WPF.Converters
{
    /// <summary>
    /// True when the bound enum value has the name given as parameter; checking a radio button
    /// sets the value to that name.
    /// </summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == parameter as string;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
