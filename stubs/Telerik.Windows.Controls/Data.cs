// Stand-in for Telerik's data layer (Telerik.Windows.Data): filter and sort descriptors that really filter,
// descriptor collections that can hold back notifications, and QueryableCollectionView over a source.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Windows.Data;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        IsLessThan, IsLessThanOrEqualTo, IsEqualTo, IsNotEqualTo, IsGreaterThanOrEqualTo, IsGreaterThan,
        StartsWith, EndsWith, Contains, DoesNotContain, IsContainedIn, IsNotContainedIn, IsNull, IsNotNull, IsEmpty, IsNotEmpty
    }

    public interface IFilterDescriptor
    {
        bool SatisfiesFilter(object item);
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor() { }

        public FilterDescriptor(string member, FilterOperator filterOperator, object filterValue, bool isCaseSensitive = false)
        {
            Member = member;
            Operator = filterOperator;
            Value = filterValue;
            IsCaseSensitive = isCaseSensitive;
        }

        public string Member { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
        public bool IsCaseSensitive { get; set; }

        public bool SatisfiesFilter(object item)
        {
            object actual = item is DataRowView rv ? rv[Member] : item is DataRow row ? row[Member]
                : TypeDescriptor.GetProperties(item)[Member]?.GetValue(item);
            if (actual == DBNull.Value) actual = null;
            var comparison = IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            string a = actual?.ToString() ?? "", v = Value?.ToString() ?? "";
            int order = actual is IComparable c && Value != null && actual.GetType() == Value.GetType() ? c.CompareTo(Value) : string.Compare(a, v, comparison);
            switch (Operator)
            {
                case FilterOperator.IsEqualTo: return order == 0;
                case FilterOperator.IsNotEqualTo: return order != 0;
                case FilterOperator.IsLessThan: return order < 0;
                case FilterOperator.IsLessThanOrEqualTo: return order <= 0;
                case FilterOperator.IsGreaterThan: return order > 0;
                case FilterOperator.IsGreaterThanOrEqualTo: return order >= 0;
                case FilterOperator.StartsWith: return a.StartsWith(v, comparison);
                case FilterOperator.EndsWith: return a.EndsWith(v, comparison);
                case FilterOperator.Contains: return a.IndexOf(v, comparison) >= 0;
                case FilterOperator.DoesNotContain: return a.IndexOf(v, comparison) < 0;
                case FilterOperator.IsContainedIn: return v.IndexOf(a, comparison) >= 0;
                case FilterOperator.IsNotContainedIn: return v.IndexOf(a, comparison) < 0;
                case FilterOperator.IsNull: return actual == null;
                case FilterOperator.IsNotNull: return actual != null;
                case FilterOperator.IsEmpty: return a.Length == 0;
                default: return a.Length != 0;
            }
        }
    }

    public interface ISortDescriptor
    {
    }

    public class ObservableItemCollection<T> : ObservableCollection<T>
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

    public class FilterDescriptorCollection : ObservableItemCollection<IFilterDescriptor>
    {
    }

    public class SortDescriptorCollection : ObservableItemCollection<ISortDescriptor>
    {
    }

    public class QueryableCollectionView : CollectionView
    {
        public QueryableCollectionView(IEnumerable source) : base(source)
        {
        }

        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();
        public SortDescriptorCollection SortDescriptors { get; } = new SortDescriptorCollection();
    }
}
