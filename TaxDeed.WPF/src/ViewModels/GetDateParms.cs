/*
 * Exchanges a date and its options with a date prompt; Selected and ClearDate report how the
 * prompt closed.
 */
using System;

namespace TaxDeed.WPF.ViewModels
{
    public class GetDateParms
    {
        public DateTime Date { get; set; }
        public bool Selected { get; set; }
        public string Label { get; set; }
        public bool IncludeTime { get; set; }
        public bool ShowClearDate { get; set; }
        public bool ClearDate { get; set; }
        public bool NotShowClearDate { get { return !ShowClearDate; } }
    }
}
