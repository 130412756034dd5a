/*
 * Turns an approval level id into that level's description for display in bindings, looking it up
 * in the list held on CheckRequest.ApprovalLevels. The list is read once, on the first conversion,
 * and this converter instance reuses it afterwards; converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class ApprovalLevelIdToDescriptionConverter : IValueConverter
    {
        private List<ApprovalLevel> _ApprovalLevels;
        /// <summary>
        /// Filled from CheckRequest.ApprovalLevels on first read; if that member is later assigned
        /// a new list, this instance keeps the first one.
        /// </summary>
        private List<ApprovalLevel> ApprovalLevels
        {
            get
            {
                if (_ApprovalLevels == null)
                {
                    _ApprovalLevels = CheckRequest.ApprovalLevels;
                }
                return _ApprovalLevels;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = null;
            if (value != null)
            {
                // Any value Convert.ToInt64 accepts works, such as an int 3 or the string "3"; ids
                // of zero or below skip the lookup and give null, as does an id with no matching
                // level.
                var id = System.Convert.ToInt64(value);
                if (id > 0)
                {
                    result = ApprovalLevels.FirstOrDefault(x=>x.Id==id)?.Description;
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type targetType, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
