/*
 * Formats a CheckRequestQueue as its status text with approvals by calling
 * StatusStringWithApprovals on it; null input gives null, and converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class StatusConverter : IValueConverter
    {
        private List<ApprovalLevel> _ApprovalLevels;
        /// <summary>
        /// Filled from CheckRequest.ApprovalLevels on first read, and that list is kept for the
        /// life of this instance.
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
            string result=null;
            if (value != null)
            {
                // The bound value must be a CheckRequestQueue; the direct cast throws
                // InvalidCastException for any other type.
                result = ((CheckRequestQueue) value).StatusStringWithApprovals();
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
