/*
 * Maps a user id to that user's full name from Singleton.Users, giving null for ids of zero or
 * below and for ids not in the list.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;

namespace TaxDeed.WPF.ViewModels
{
    public class IdToUserNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToInt64 turns a null value into 0, so a null binding also gives null.
            var id = System.Convert.ToInt64(value);
            if (id > 0 && Singleton.Users.Any(t => t.Id == id))
            {
                return Singleton.Users.FirstOrDefault(t => t.Id == id).FullName;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
