using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.ListControls
{
    /// <summary>
    /// What ListSupport needs from a checkable list control.
    /// </summary>
    public interface IObrotroListControl
    {
        ItemCollection Items { get; }

        IList SelectedItems { get; }

        IList CheckedItems { get; }

        bool? IsHeaderChecked { get; set; }
    }

    /// <summary>
    /// A header row that groups the rows after it in a list; its rows are hidden while it is
    /// collapsed.
    /// </summary>
    public interface IGroupHeader
    {
        bool IsExpanded { get; }

        event EventHandler ExpandedChanged;

        int CompareTo(IGroupHeader other);
    }

    /// <summary>
    /// A row that belongs under a group header, which depends on the property the list is grouped
    /// by.
    /// </summary>
    public interface ICanBeGrouped
    {
        IGroupHeader GetGroupHeader(string propertyName);
    }

    /// <summary>
    /// One sort key: the property, the IComparer&lt;T&gt; for its type and the direction.
    /// </summary>
    public class SortDefinition
    {
        public string FieldName { get; set; }

        public object Comparer { get; set; }

        public ListSortDirection Direction { get; set; }
    }

    /// <summary>
    /// The parameter of a list's SortCommand: the property to sort on and the direction.
    /// </summary>
    public class SortCriteria
    {
        public SortCriteria(string propertyName, ListSortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; private set; }

        public ListSortDirection Direction { get; private set; }
    }

    /// <summary>
    /// Filters a grouped list: headers always show, and a row shows while its header for the
    /// grouping property is expanded. Rows that cannot be grouped always show.
    /// </summary>
    public class ListViewFilter
    {
        private readonly string _groupingProperty;

        public ListViewFilter(string groupingProperty)
        {
            _groupingProperty = groupingProperty;
        }

        public bool FilterFunction(object item)
        {
            var groupable = item as ICanBeGrouped;
            if (groupable == null || item is IGroupHeader || string.IsNullOrEmpty(_groupingProperty))
            {
                return true;
            }

            var header = groupable.GetGroupHeader(_groupingProperty);
            return header == null || header.IsExpanded;
        }
    }

    /// <summary>
    /// The row container of ObrotroListView. Gives this type its own default style key.
    /// </summary>
    public class ObrotroListViewItem : ListViewItem
    {
        static ObrotroListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ObrotroListViewItem), new FrameworkPropertyMetadata(typeof(ObrotroListViewItem)));
        }
    }
}
