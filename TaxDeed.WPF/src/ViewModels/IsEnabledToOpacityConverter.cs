/*
 * Turns a boolean into a bindable opacity, reading both numbers from a pipe-separated converter
 * parameter.
 */
using System;
using System.Windows.Data;

namespace TaxDeed.WPF.ViewModels
{
  public class IsEnabledToOpacityConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var bValue = System.Convert.ToBoolean(value);
      var parms = System.Convert.ToString(parameter).Split('|');
      // With parameter "0.4|1", false gives 0.4 and true gives 1.
      return System.Convert.ToDouble(bValue ? parms[1] : parms[0]);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
