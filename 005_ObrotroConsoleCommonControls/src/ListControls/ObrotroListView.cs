/*
 * A WPF ListView that adds bindable selected and checked item lists, a double-click command, focus
 * and selection restoring, and column sorting. Sorting starts when Sortable becomes true: a
 * handler is registered for header clicks, a starting column is picked, and each header click
 * flips that column's direction. Each sort goes either to SortCommand as a SortCriteria or, with
 * no command set, into a local CustomSort and Filter on the default ListCollectionView. The
 * column's direction is stored in the attached ColumnSortDirection on the GridViewColumn, and the
 * first column holding a value is treated as the sorted one. Group header items in ItemsSource are
 * tracked so that expanding or collapsing one re-applies the filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.ListControls
{
    public class ObrotroListView : ListView, IObrotroListControl
    {
        /// <summary>
        /// Built in the constructor around this control; it receives the changes to
        /// BoundSelectedItems, CheckedItems, IsHeaderChecked and ItemsSource.
        /// </summary>
        private readonly ListSupport _listSupport;
        /// <summary>
        /// Group headers currently subscribed to ExpandedChanged, kept so that a Reset of the
        /// source can unsubscribe all of them at once.
        /// </summary>
        private HashSet<IGroupHeader> _groups = new HashSet<IGroupHeader>();
        /// <summary>
        /// Last property name passed to ApplySort; while it is empty, GetGroupingProperty falls
        /// back to DefaultGroupingProperty.
        /// </summary>
        private string _currentProperty = string.Empty;

        /// <summary>
        /// Registered under the name "BoundSelectedItems", which matches the CLR wrapper, so XAML
        /// and bindings use that name rather than the field's name.
        /// </summary>
        public static readonly DependencyProperty BoundSelectItemsProperty =
            DependencyProperty.RegisterAttached("BoundSelectedItems", typeof(IList), typeof(ObrotroListView),
                                                new FrameworkPropertyMetadata(null, (d, e) =>
                                                                                        {
                                                                                            var control = d as ObrotroListView;
                                                                                            // The value can only be set on a ObrotroListView.
                                                                                            // Any other target throws.
                                                                                            if (control == null)
                                                                                            {
                                                                                                throw new ArgumentException(
                                                                                                    "d has to be of type ObrotroListView",
                                                                                                    "d");
                                                                                            }
                                                                                            control._listSupport.OnSelectedItemChanged(e);
                                                                                        }));
      
        /// <summary>
        /// Same pattern as BoundSelectedItems: the change args are passed to ListSupport, and any
        /// target other than ObrotroListView throws.
        /// </summary>
        public static readonly DependencyProperty CheckedItemsProperty = DependencyProperty.RegisterAttached(
            "CheckedItems", typeof(IList), typeof(ObrotroListView), new PropertyMetadata(null, (d, e) =>
                                                                                                  {
                                                                                                      var control = d as ObrotroListView;
                                                                                                      if(control == null)
                                                                                                      {
                                                                                                          throw new ArgumentException("d has to be of type ObrotroListView", "d");
                                                                                                      }
                                                                                                      control._listSupport.OnCheckedItemsCollectionChanged(e);
                                                                                                  }));


        /// <summary>
        /// Nullable so the header can show an indeterminate state; the callback only notifies
        /// ListSupport and passes no old or new value.
        /// </summary>
        public static readonly DependencyProperty IsHeaderCheckedProperty = DependencyProperty.RegisterAttached(
            "IsHeaderChecked", typeof(bool?), typeof(ObrotroListView), new PropertyMetadata(false, (d, e) =>
                                                                                                       {
                                                                                                           var control = d as ObrotroListView;
                                                                                                           if(control == null)
                                                                                                           {
                                                                                                               throw new ArgumentException(
                                                                                                                   "d has to be of type ObrotroListView",
                                                                                                                   "d");
                                                                                                           }
                                                                                                           control._listSupport.OnHeaderCheckedChanged();
                                                                                                       }));


        /// <summary>
        /// Receives the DataContext of the row that was double-clicked; see the handler in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty ListItemDoubleClickCommandProperty = DependencyProperty.Register(
            "ListItemDoubleClickCommand", typeof (ICommand), typeof (ObrotroListView),
            new UIPropertyMetadata( null));

        public static readonly DependencyProperty ColumnHeaderVisibilityProperty = DependencyProperty.Register(
            "ColumnHeaderVisibility", typeof(Visibility), typeof(ObrotroListView),
            new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The callback casts the target directly, so setting this on another type throws
        /// InvalidCastException. True starts sorting and false calls StopSorting.
        /// </summary>
        public static readonly DependencyProperty SortableProperty = DependencyProperty.Register("Sortable",
            typeof(bool), typeof(ObrotroListView), new UIPropertyMetadata(false, (o, args) => ((ObrotroListView)o).SortableChanged((bool)args.NewValue)));

        /// <summary>
        /// Null means the column is unsorted. It is set on GridViewColumn objects, and
        /// AttachListener copies the value onto the matching GridViewColumnHeader so header
        /// templates can read it.
        /// </summary>
        public static readonly DependencyProperty ColumnSortDirectionProperty =
            DependencyProperty.RegisterAttached("ColumnSortDirection", typeof (ListSortDirection?),
                                                typeof (ObrotroListView), new UIPropertyMetadata(null));

        /// <summary>
        /// When set, every sort is handed to this command as a SortCriteria. ApplySort is then not
        /// used, and changes to the source collection do not re-sort locally.
        /// </summary>
        public static readonly DependencyProperty SortCommandProperty = DependencyProperty.Register("SortCommand",
                                                                                                    typeof (ICommand),
                                                                                                    typeof (ObrotroListView),
                                                                                                    new UIPropertyMetadata
                                                                                                        (null));

        /// <summary>
        /// Attached to a GridViewColumn; it takes precedence over the column's DisplayMemberBinding
        /// path when choosing the property to sort on.
        /// </summary>
        public static readonly DependencyProperty SortByPropertyNameProperty = DependencyProperty.RegisterAttached(
            "SortByPropertyName", typeof (string), typeof (ObrotroListView), new UIPropertyMetadata(null));


        /// <summary>
        /// Item type used for reflection while sorting. If it is left null, GetSortedType fills it
        /// from the first non-header item and it stays set afterwards.
        /// </summary>
        public static readonly DependencyProperty SortableTypeProperty =
            DependencyProperty.Register("SortableType", typeof (Type), typeof (ObrotroListView),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Attached to a GridViewColumnHeader. AttachListener runs on every change of the value,
        /// true or false, and casts the target to GridViewColumnHeader.
        /// </summary>
        public static readonly DependencyProperty PropagateColumnPropertiesProperty = DependencyProperty.RegisterAttached(
            "PropagateColumnProperties", typeof (bool), typeof (ObrotroListView),
            new UIPropertyMetadata(false, AttachListener));

        public static readonly DependencyProperty StatusBarProperty = DependencyProperty.Register("StatusBar",
                                                                                                   typeof (object), typeof (ObrotroListView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ShowStatusBarProperty =
            DependencyProperty.Register("ShowStatusBar", typeof (bool), typeof (ObrotroListView),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// When true, OnSelectionChanged puts back the last removed item if a change would leave
        /// nothing selected.
        /// </summary>
        public static readonly DependencyProperty PreventItemDeselectionProperty =
            DependencyProperty.Register("PreventItemDeselection", typeof(bool), typeof(ObrotroListView),
                                        new UIPropertyMetadata(false));


        public ObrotroListView()
        {
            // Created first because the property-changed callbacks above dereference _listSupport.
            _listSupport = new ListSupport(this);

            // Walks up from the clicked element to its ListViewItem, so double-clicks on headers
            // or empty space do nothing. CanExecute is checked with the same DataContext that is
            // then passed to Execute.
            MouseDoubleClick += (s, a) =>
                                    {
                                        if (ListItemDoubleClickCommand == null)
                                            return;
                                        var ds = a.OriginalSource as DependencyObject;
                                        if (ds == null)
                                            return;
                                        var vis = ds.FindVisualParent<ListViewItem>();
                                        if (vis != null && ListItemDoubleClickCommand.CanExecute(vis.DataContext))
                                        {
                                            ListItemDoubleClickCommand.Execute(vis.DataContext);
                                        }
                                    };
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ObrotroListViewItem();
        }


        /// <summary>
        /// Handle Space key when the Listview has focus to toggle checkboxes from list items
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only Space with no modifier keys is handled, so Ctrl+Space or Shift+Space are left
            // unhandled. Every currently selected item is toggled through the static ListSupport
            // helper, and the event is marked handled.
            var key = e.Key;
            if (key == Key.Space && e.KeyboardDevice.Modifiers == 0)
            {
                ListSupport.ToggleSelectedItemsCheckedState(SelectedItems);
                e.Handled = true;
            }
        }

        protected override void OnAccessKey(AccessKeyEventArgs e)
        {
            base.OnAccessKey(e);
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be settable via XAML")]
        public IList BoundSelectedItems
        {
            get => (IList)GetValue(BoundSelectItemsProperty);
            set => SetValue(BoundSelectItemsProperty, value);
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be settable via XAML")]
        public IList CheckedItems
        {
            get => (IList)GetValue(CheckedItemsProperty);
            set => SetValue(CheckedItemsProperty, value);
        }


        public bool? IsHeaderChecked
        {
            get => (bool?)GetValue(IsHeaderCheckedProperty);
            set => SetValue(IsHeaderCheckedProperty, value);
        }


        public ICommand ListItemDoubleClickCommand
        {
            get => (ICommand) GetValue(ListItemDoubleClickCommandProperty);
            set => SetValue(ListItemDoubleClickCommandProperty, value);
        }


        /// <summary>
        /// ListSupport sees the change before the base class processes it. Afterwards ItemsSource
        /// already equals newValue, so the CollectionChanged subscription goes to the new source.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            _listSupport.OnItemsSourceChangedWorker(oldValue, newValue);
            base.OnItemsSourceChanged(oldValue, newValue);
            var notifyItemsCollectionChanged = ItemsSource as INotifyCollectionChanged;
            if (notifyItemsCollectionChanged != null)
            {
                notifyItemsCollectionChanged.CollectionChanged += CollectChangedCollectionChanged;
            }
            var gridView = View as GridView;
            if (gridView != null)
            {
                // Column additions and removals go to ColumnsCollectionChanged, which keeps one
                // column marked as sorted.
                gridView.Columns.CollectionChanged += ColumnsCollectionChanged;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking keyboard focus here triggers OnIsKeyboardFocusWithinChanged when focus was
            // outside the list, which then picks the row to select.
            Focus();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs eventArgs)
        {
            // The new selection is scrolled into view before the base class raises
            // SelectionChanged.
            if (SelectedItem != null)
            {
                ScrollIntoView(SelectedItem);
            }
            base.OnSelectionChanged(eventArgs);
            // Example: Ctrl-clicking the only selected row deselects it, RemovedItems[0] is that
            // row, and it is selected again. Re-selecting raises another SelectionChanged, but
            // SelectedItem is then non-null, so there is no loop. An item that has left Items is
            // not restored.
            if (PreventItemDeselection && SelectedItem == null && eventArgs.RemovedItems.Count > 0)
            {
                var lastSelectedItem = eventArgs.RemovedItems[0];
                if (Items.Contains(lastSelectedItem))
                {
                    SelectedItem = lastSelectedItem;
                }
            }
        }

        /// <summary>
        /// Restores selected item or selects closest list item when list view regains focus. 
        /// If no list item is selected or no item exists, no items will be selected.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Only gaining focus is handled; losing focus keeps the selection as it is.
            if (!(bool) e.NewValue)
            {
                return;
            }

            // If there are no items in the list, try to move the focus to the next element below so tab
            // navigation still works.
            if (Items.Count <= 0)
            {
                // With no rows, focus moves downward from the element that now has it, so tabbing
                // passes through the empty list.
                var request = new TraversalRequest(FocusNavigationDirection.Down);
                var focusedElement = Keyboard.FocusedElement as UIElement;
                if (focusedElement != null)
                {
                    focusedElement.MoveFocus(request);
                    return;
                }
            }

            // Find the first list item moused over, if any. If moused over
            // item is found, select item and return.
            for (var i = 0; i < Items.Count; i++)
            {
                // Containers exist only for generated rows, so rows that are virtualized away come
                // back null and are skipped. When focus came from a mouse click, the row under the
                // pointer wins over the previous selection.
                var item = GetItemAtIndex(i);
                if (item != null && item.IsMouseOver)
                {
                    SelectedIndex = i;
                    return;
                }
            }

            // Find the first list item that is enabled. If enabled item
            // is found, select item and return.
            var indexOfEnabledItem = 0;
            for (var i = 0; i < Items.Count; i++)
            {
                var item = GetItemAtIndex(i);
                if (item != null && item.IsEnabled)
                {
                    indexOfEnabledItem = i;
                    break;
                }
            }

            // An existing selection is kept; otherwise the first enabled row is used. Example:
            // SelectedIndex is -1, rows 0 and 1 are disabled and row 2 is enabled, so row 2 is
            // selected and its container is focused.
            var itemIndexToSelect = SelectedIndex >= 0 ? SelectedIndex : indexOfEnabledItem;
            SelectedIndex = itemIndexToSelect;
            var itemToFocus = GetItemAtIndex(itemIndexToSelect);
            if (itemToFocus != null)
            {
                ObrotroFocusManager.Focus(itemToFocus);
            }
        }

        private ListViewItem GetItemAtIndex(int index)
        {
            // Returns null when the row at index has no generated container or the container is
            // not a ListViewItem.
            return ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
        }

        public Visibility ColumnHeaderVisibility
        {
            get => (Visibility) GetValue(ColumnHeaderVisibilityProperty);
            set => SetValue(ColumnHeaderVisibilityProperty, value);
        }

        public bool Sortable
        {
            get => (bool) GetValue(SortableProperty);
            set => SetValue(SortableProperty, value);
        }

        private void SortableChanged(bool listViewSortable)
        {
            // If the control is not loaded yet, the start is deferred to the first Loaded event.
            // ListViewLoaded unsubscribes itself so it runs only once.
            if (listViewSortable)
            {
                if (IsLoaded)
                {
                    SetStartingSortingColumn();
                }
                else
                {
                    Loaded += ListViewLoaded;
                }
            }
            else
            {
                StopSorting();
            }
        }

        /// <summary>
        /// The handler catches every ButtonBase.Click bubbling through the list; ColumnHeaderClick
        /// filters out anything that is not a column header. The starting column is the first one
        /// with a direction, or else the first column set to Ascending. Only SortCommand runs here;
        /// without a command, no local sort happens until a header click or a collection change.
        /// Example: Name has no direction and Date is Descending, so the command receives Date's
        /// property with Descending.
        /// </summary>
        private void SetStartingSortingColumn()
        {
            _groups = new HashSet<IGroupHeader>();
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ColumnHeaderClick));
            var gridView = View as GridView;
            if (gridView != null && gridView.Columns.Any())
            {
                var startingSortingColumn = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);
                if (startingSortingColumn == null)
                {
                    startingSortingColumn = gridView.Columns.First();
                    SetColumnSortDirection(gridView.Columns.First(), ListSortDirection.Ascending);
                }
                if (startingSortingColumn != null)
                {
                    var command = SortCommand;
                    if (command != null)
                    {
                        var propertyToSortOn = GetPropertyToSortOn(startingSortingColumn);
                        var sortDirection = GetColumnSortDirection(startingSortingColumn);
                        if (!string.IsNullOrEmpty(propertyToSortOn) && sortDirection.HasValue)
                        {
                            var sortCriteria = new SortCriteria(propertyToSortOn, sortDirection.Value);
                            command.Execute(sortCriteria);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SortByPropertyName wins over DisplayMemberBinding. A column that has only a CellTemplate
        /// and no SortByPropertyName returns null, and header clicks on it are ignored. A dotted
        /// path such as "Customer.Name" is returned whole, and GetSortedType then looks it up as a
        /// single property name.
        /// </summary>
        private static string GetPropertyToSortOn(GridViewColumn column)
        {
            var sortByPropertyName = GetSortByPropertyName(column);
            if (string.IsNullOrEmpty(sortByPropertyName))
            {
                var binding = column.DisplayMemberBinding as Binding;
                if (binding != null)
                {
                    sortByPropertyName = binding.Path.Path;
                }
            }
            return sortByPropertyName;
        }

        private void ListViewLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= ListViewLoaded;
            SetStartingSortingColumn();
        }

        public void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Newly added columns get a local null direction, so they start unsorted.
                foreach (var dou in e.NewItems.Cast<DependencyObject>())
                {
                    SetColumnSortDirection(dou, null);
                }
            }
            var gridView = View as GridView;
            if (gridView != null && gridView.Columns.Any())
            {
                var startingSortingColumn = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);
                // Reached when no column holds a direction, for example after the sorted column
                // was removed. The first column becomes Ascending and the command runs, whatever
                // the value of Sortable.
                if (startingSortingColumn == null)
                {
                    startingSortingColumn = gridView.Columns.First();
                    SetColumnSortDirection(gridView.Columns.First(), ListSortDirection.Ascending);
                    var command = SortCommand;
                    if (command != null)
                    {
                        var propertyToSortOn = GetPropertyToSortOn(startingSortingColumn);
                        var sortDirection = GetColumnSortDirection(startingSortingColumn);
                        if (!string.IsNullOrEmpty(propertyToSortOn) && sortDirection.HasValue)
                        {
                            var sortCriteria = new SortCriteria(propertyToSortOn, sortDirection.Value);
                            command.Execute(sortCriteria);
                        }
                    }
                }
            }
        }

        private void StopSorting()
        {
            // Unsubscribing the source also stops re-sorting and group header tracking. The header
            // click handler stays registered, but ColumnHeaderClick returns early while Sortable
            // is false.
            var notifyItemsCollectionChanged = ItemsSource as INotifyCollectionChanged;
            if (notifyItemsCollectionChanged != null)
            {
                notifyItemsCollectionChanged.CollectionChanged -= CollectChangedCollectionChanged;
            }
            var gridView = View as GridView;
            if (gridView != null)
            {
                var sortingColumn = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);
                if (sortingColumn != null)
                {
                    SetColumnSortDirection(sortingColumn, null);
                }
            }
        }

        private void ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var columnHeader = e.OriginalSource as GridViewColumnHeader;
            // Skips clicks from other buttons and from the filler header, which has no Column.
            if(columnHeader == null || columnHeader.Column == null)
            {
                return;
            }
            var clickedColumn = columnHeader.Column;
            var propertyToSortOn = GetPropertyToSortOn(clickedColumn);
            if (string.IsNullOrEmpty(propertyToSortOn))
            {
                return;
            }
            if (!Sortable)
            {
                return;
            }
            // An unsorted column starts Descending when its property type is exactly DateTime,
            // otherwise Ascending; a sorted column flips. Example: the first click on a DateTime
            // "Created" column gives Descending and the second gives Ascending. A DateTime?
            // property starts Ascending.
            var sortDirection = GetColumnSortDirection(clickedColumn);
            var sortDir = sortDirection == null
                              ? ((GetSortedType(propertyToSortOn) == typeof (DateTime))
                                     ? ListSortDirection.Descending
                                     : ListSortDirection.Ascending)
                              : (sortDirection == ListSortDirection.Ascending
                                     ? ListSortDirection.Descending
                                     : ListSortDirection.Ascending);
            // Walks the clicked header's sibling headers so the clicked column gets the new
            // direction and every other column gets null. Only columns whose headers are present
            // in the visual tree are updated.
            var headerParent = columnHeader.Parent as DependencyObject;
            if (headerParent != null)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(headerParent);
                for (var index = 0; index < childrenCount; index++)
                {
                    var header = VisualTreeHelper.GetChild(headerParent, index) as GridViewColumnHeader;
                    if (header != null && header.Column != null)
                    {
                        var column = header.Column;
                        SetColumnSortDirection(column, (header.Column == columnHeader.Column) ? sortDir : (ListSortDirection?)null);
                    }
                }
            }
            var command = SortCommand;
            if (command == null)
            {
                // With no command, sorting is applied locally to the default collection view.
                ApplySort(propertyToSortOn, sortDir);
                return;
            }
            if (!string.IsNullOrEmpty(propertyToSortOn))
            { 
                var sortCriteria = new SortCriteria(propertyToSortOn, sortDir);
                command.Execute(sortCriteria);
            }
        }

        private void CollectChangedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With a command set, this handler returns before the switch below, so group headers
            // are not tracked in that mode.
            var command = SortCommand;
            if (command != null)
            {
                return;
            }
            var collectionViewSource = (ListCollectionView) CollectionViewSource.GetDefaultView(ItemsSource);
            // Re-sorts only while no CustomSort is set. Once ApplySort has set one, the
            // ListCollectionView positions new items with that comparer on its own.
            if (collectionViewSource != null && collectionViewSource.CustomSort == null)
            {
                var gridView = View as GridView;
                if (gridView != null)
                {
                    var sortingColumn = gridView.Columns.FirstOrDefault(x => GetColumnSortDirection(x).HasValue);
                    if (sortingColumn != null)
                    {
                        ApplySort(GetPropertyToSortOn(sortingColumn), GetColumnSortDirection(sortingColumn).Value);
                    }
                }
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    // ToList copies the set first, because RemoveGroupListens removes entries from
                    // _groups while the loop runs.
                    RemoveGroupListens(_groups.ToList());
                    break;
                case NotifyCollectionChangedAction.Add:
                    AddGroupListens(e.NewItems.OfType<IGroupHeader>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveGroupListens(e.OldItems.OfType<IGroupHeader>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    AddGroupListens(e.NewItems.OfType<IGroupHeader>());
                    RemoveGroupListens(e.OldItems.OfType<IGroupHeader>());
                    break;
            }
        }

        /// <summary>
        /// Without SortableType, the type comes from the first item in ItemsSource that is not an
        /// IGroupHeader, and it is stored back into SortableType. Null is returned for an empty
        /// list, a list of only headers, or a property name not found on the type.
        /// ColumnHeaderClick treats null as "not DateTime", and ApplySort stops on it.
        /// </summary>
        private Type GetSortedType(string propertyName)
        {
            if (SortableType == null)
            {
                if (Items.IsEmpty)
                {
                    return null;
                }
                object item = null;
                var enumerator = ItemsSource.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    if (!(current is IGroupHeader))
                    {
                        item = current;
                        break;
                    }
                }
                if(item == null)
                {
                    return null;
                }
                SortableType = item.GetType();
            }
            var property = SortableType.GetProperty(propertyName);
            if(property == null)
            {
                return null;
            }
            return property.PropertyType;
        }

        private void AddGroupListens(IEnumerable<IGroupHeader> groups)
        {
            // Each header is recorded in _groups so it can be unsubscribed later, including on
            // Reset.
            foreach (var group in groups)
            {
                group.ExpandedChanged += GroupHeaderExpandedChanged;
                _groups.Add(group);
            }
        }

        private void RemoveGroupListens(IEnumerable<IGroupHeader> groups)
        {
            foreach (var group in groups)
            {
                group.ExpandedChanged -= GroupHeaderExpandedChanged;
                _groups.Remove(group);
            }
        }

        private void GroupHeaderExpandedChanged(object sender, EventArgs e)
        {
            // Assigning a new Filter makes the view refresh, so collapsed or expanded groups take
            // effect right away.
            var filter = new ListViewFilter(GetGroupingProperty());
            var collectionViewSource = (ListCollectionView) CollectionViewSource.GetDefaultView(ItemsSource);
            collectionViewSource.Filter = filter.FilterFunction;
        }

        /// <summary>
        /// A null name returns early. _currentProperty is recorded before the type check, so the
        /// grouping property changes even if no type is found.
        /// </summary>
        private void ApplySort(string propertyName, ListSortDirection sortDirection)
        {
            if(propertyName == null)
            {
                return;
            }
            _currentProperty = propertyName;
            var collectionViewSource = (ListCollectionView) CollectionViewSource.GetDefaultView(ItemsSource);
            var type = GetSortedType(propertyName);
            if(type == null)
            {
                return;
            }
            // Builds Comparer<T>.Default for the property's type through reflection; for example,
            // an int property yields Comparer<int>.Default.
            var defaultProperty = typeof (Comparer<>).MakeGenericType(type).GetProperty("Default");
            var comparer = defaultProperty.GetValue(null, null);
            var sortDefinition = new SortDefinition {FieldName = propertyName, Comparer = comparer, Direction = sortDirection};
            // DeferRefresh batches the Filter and CustomSort changes into a single refresh when
            // the block is disposed. GetGroupingProperty now returns propertyName unless it is
            // empty.
            using (Items.DeferRefresh())
            {
                var filter = new ListViewFilter(GetGroupingProperty());
                collectionViewSource.Filter = filter.FilterFunction;
                collectionViewSource.CustomSort = ComparerGenerator.Generate(new[] {sortDefinition}, sortDirection,
                                                                             SortableType, propertyName);
            }
        }

        private static void AttachListener(DependencyObject d, DependencyPropertyChangedEventArgs dpcea)
        {
            // Header rows without a Column, such as the filler header, are skipped.
            var ch = (GridViewColumnHeader)d;
            if (ch.Column == null)
            {
                return;
            }
            // Copies the column's direction onto the header now and whenever the column's value
            // changes later. The value-changed subscription is removed when the header unloads,
            // which releases the descriptor's reference to the column.
            EventHandler sortDirectionHandler = (s, e) => SetColumnSortDirection(ch, GetColumnSortDirection(ch.Column));
            var sortDirectionDescriptor =
                DependencyPropertyDescriptor.FromProperty(ColumnSortDirectionProperty, typeof(GridViewColumn));
            sortDirectionDescriptor.AddValueChanged(ch.Column, sortDirectionHandler);
            SetColumnSortDirection(ch, GetColumnSortDirection(ch.Column));
            ch.Unloaded += (s, e) => sortDirectionDescriptor.RemoveValueChanged(ch.Column, sortDirectionHandler);
        }

        public static ListSortDirection? GetColumnSortDirection(DependencyObject obj)
        {
            return (ListSortDirection?)obj.GetValue(ColumnSortDirectionProperty);
        }

        public static void SetColumnSortDirection(DependencyObject obj, ListSortDirection? value)
        {
            obj.SetValue(ColumnSortDirectionProperty, value);
        }

        public ICommand SortCommand
        {
            get => (ICommand)GetValue(SortCommandProperty);
            set => SetValue(SortCommandProperty, value);
        }

        public static string GetSortByPropertyName(DependencyObject obj)
        {
            return (string) obj.GetValue(SortByPropertyNameProperty);
        }

        public static void SetSortByPropertyName(DependencyObject obj, string value)
        {
            obj.SetValue(SortByPropertyNameProperty, value);
        }

        public Type SortableType
        {
            get => (Type) GetValue(SortableTypeProperty);
            set => SetValue(SortableTypeProperty, value);
        }

        public static bool GetPropagateColumnProperties(DependencyObject obj)
        {
            return (bool)obj.GetValue(PropagateColumnPropertiesProperty);
        }

        public static void SetPropagateColumnProperties(DependencyObject obj, bool value)
        {
            obj.SetValue(PropagateColumnPropertiesProperty, value);
        }

        /// <summary>
        /// A plain CLR property, so it cannot be bound. It is used only until ApplySort has
        /// recorded a property.
        /// </summary>
        public string DefaultGroupingProperty { get; set; }

        /// <summary>
        /// Example: before any local sort, this returns DefaultGroupingProperty, which may be null;
        /// after ApplySort("Name"), it returns "Name".
        /// </summary>
        public string GetGroupingProperty()
        {
            return string.IsNullOrEmpty(_currentProperty) ? DefaultGroupingProperty : _currentProperty;
        }

        public object StatusBar
        {
            get => GetValue(StatusBarProperty);
            set => SetValue(StatusBarProperty, value);
        }

        public bool ShowStatusBar
        {
            get => (bool) GetValue(ShowStatusBarProperty);
            set => SetValue(ShowStatusBarProperty, value);
        }

        public bool PreventItemDeselection
        {
            get => (bool) GetValue(PreventItemDeselectionProperty);
            set => SetValue(PreventItemDeselectionProperty, value);
        }

        #region IObrotroListControl

        /// <summary>
        /// Exposes the inherited Items and SelectedItems through IObrotroListControl.
        /// </summary>
        ItemCollection IObrotroListControl.Items => Items;

        IList IObrotroListControl.SelectedItems => SelectedItems;

        #endregion
    }
}
