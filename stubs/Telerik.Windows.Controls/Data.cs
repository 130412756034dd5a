// Stand-in for Telerik's data layer (Telerik.Windows.Data): an equality filter descriptor that really filters,
// a filter descriptor collection that can hold back notifications, and QueryableCollectionView over a source,
// which sorts, filters and edits as a list view does.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    public enum FilterOperator { IsEqualTo }

    public class FilterDescriptor
    {
        private readonly object _value;
        private readonly bool _isCaseSensitive;

        // IsEqualTo is the only operator the client names.
        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue, bool isCaseSensitive = false)
        {
            Member = member;
            _value = filterValue;
            _isCaseSensitive = isCaseSensitive;
        }

        public string Member { get; }

        internal bool SatisfiesFilter(object item)
        {
            object actual = TypeDescriptor.GetProperties(item)[Member]?.GetValue(item);
            return string.Equals(actual?.ToString() ?? "", _value?.ToString() ?? "", _isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }

    public class FilterDescriptorCollection : ObservableCollection<FilterDescriptor>
    {
        private int _suspended;

        public void SuspendNotifications() => _suspended++;

        public void ResumeNotifications()
        {
            if (_suspended > 0 && --_suspended == 0)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_suspended == 0) base.OnCollectionChanged(e);
        }
    }

    public class SortDescriptorCollection : Collection<object>
    {
    }

    public class QueryableCollectionView : ListCollectionView
    {
        // A source that is not a list (a DataTable's rows) is read into one.
        public QueryableCollectionView(IEnumerable source) : base(source as IList ?? source.Cast<object>().ToList())
        {
        }
    }
}
