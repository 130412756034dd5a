// Stand-in for Telerik's RadGridView and its columns (Telerik.Windows.Controls, .GridView): a WPF ListBox
// holding a typed column collection, with the filter and sort descriptors applied to its items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public enum SortingState { None }

    public class GridViewColumn : FrameworkContentElement
    {
        public object Header { get; set; }
        public string UniqueName { get; set; }
        public DataGridLength Width { get; set; } = DataGridLength.Auto;
        public bool IsVisible { get; set; } = true;
        public bool IsFilterable { get; set; } = true;
        public int DisplayIndex { get; set; }
        public SortingState SortingState { get; set; } = SortingState.None;
        public TextAlignment TextAlignment { get; set; }
        public TextWrapping TextWrapping { get; set; }
        internal GridViewDataControl DataControl { get; set; }

        public void ClearFilters()
        {
            var owner = DataControl;
            if (owner == null) return;
            foreach (var f in owner.FilterDescriptors.Where(f => f.Member == UniqueName).ToList())
                owner.FilterDescriptors.Remove(f);
        }

        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem) => null;

        public virtual void CopyPropertiesFrom(GridViewColumn source)
        {
            Header = source.Header;
            UniqueName = source.UniqueName;
            Width = source.Width;
            IsVisible = source.IsVisible;
        }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding _dataMemberBinding;

        public Binding DataMemberBinding
        {
            get { return _dataMemberBinding; }
            set
            {
                _dataMemberBinding = value;
                if (UniqueName == null) UniqueName = value?.Path?.Path;
            }
        }

        public string DataFormatString { get; set; }

        // The editor's property that the column's value binding is set on.
        public DependencyProperty BindingTarget { get; protected set; }

        public virtual IList<string> UpdateSourceWithEditorValue(GridViewCell gridViewCell) => new List<string>();
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    public class GridViewComboBoxColumn : GridViewBoundColumnBase
    {
        public System.Collections.IEnumerable ItemsSource { get; set; }
        public string DisplayMemberPath { get; set; }
        public string SelectedValueMemberPath { get; set; }
    }

    public class RadGridView : GridViewDataControl
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool CanUserFreezeColumns { get; set; } = true;
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCell : ContentControl
    {
        public FrameworkElement GetEditingElement() => Content as FrameworkElement;
    }

    public class GridViewDataControl : ListBox
    {
        public GridViewDataControl()
        {
            Columns.CollectionChanged += (s, e) =>
            {
                foreach (var c in Columns) c.DataControl = this;
            };
            FilterDescriptors.CollectionChanged += (s, e) => ApplyFilters();
        }

        public ObservableCollection<GridViewColumn> Columns { get; } = new ObservableCollection<GridViewColumn>();
        public FilterDescriptorCollection FilterDescriptors { get; } = new FilterDescriptorCollection();
        public SortDescriptorCollection SortDescriptors { get; } = new SortDescriptorCollection();
        public bool AutoGenerateColumns { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public GridViewColumn CurrentColumn { get; set; }

        public object CurrentItem
        {
            get { return Items.CurrentItem; }
            set { Items.MoveCurrentTo(value); }
        }

        private void ApplyFilters()
        {
            var filters = FilterDescriptors.ToList();
            Items.Filter = filters.Count == 0 ? (Predicate<object>)null : item => filters.All(f => f.SatisfiesFilter(item));
        }
    }
}
