namespace Obrotro.Console.CommonControls.ListControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using Obrotro.Console.Common;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Collections.ObjectModel;



    /// <summary>
    /// Use ObrotroListViewStyleSelector to apply a style at a level other than the data item itself
    /// In this implementation the selector selects a style based on the type of the data item being templated
    /// </summary>
    [ContentProperty("DataTemplatedTypes")]
    public class ObrotroListViewStyleSelector : StyleSelector
    {
        private HashSet<Type> _templatedTypes;

        private TypeWrapperCollection _dataTemplatedTypes;

        public ObrotroListViewStyleSelector()
        {
            // The constructor supplies an empty collection, so XAML content can be added to it
            // through the ContentProperty.
            DataTemplatedTypes = new TypeWrapperCollection();
        }

        private void DataTemplatedTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTypeSet();
        }

        private void UpdateTypeSet()
        {
            // The types are copied into a set, so each SelectStyle call is a simple lookup. The
            // set is rebuilt whenever the collection changes.
            _templatedTypes = DataTemplatedTypes != null ? DataTemplatedTypes.ToHashSet(x=>x.Type) : null;
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The container is assumed to be a ListViewItem. Any other container makes this cast
            // throw.
            var itemContainer = (ListViewItem)container;
            // Only an exact type match counts. A subclass of a listed type falls back to the base
            // style. The resource is looked up from the container, so it must be reachable from
            // the item's resource scope.
            if (_templatedTypes != null && _templatedTypes.Contains(item.GetType()))
            {
                return (Style)itemContainer.FindResource("ListViewDataTemplatingItemStyle");
            }
            return base.SelectStyle(item, container);
        }

        public TypeWrapperCollection DataTemplatedTypes
        {
            get
            {
                return _dataTemplatedTypes;
            }
            private set
            {
                // Handlers are moved from the old collection to the new one. This keeps only one
                // subscription, held by the current collection.
                if (Equals(_dataTemplatedTypes, value))
                {
                    return;
                }

                if (_dataTemplatedTypes != null)
                {
                    _dataTemplatedTypes.CollectionChanged -= DataTemplatedTypes_CollectionChanged;
                }

                if (value != null)
                {
                    value.CollectionChanged += DataTemplatedTypes_CollectionChanged;
                }

                _dataTemplatedTypes = value;
                UpdateTypeSet();
            }
        }
    }
    /// <summary>
    /// Task014271 To use an ItemsSource in XAML you must specify a value for Content Property. 
    /// But ItemsSource is not a content.
    /// So the necessity to create a class to wrap Type, but not use type directly.
    /// </summary>
    public class TypeWrapper
    {

        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public Type Type { get; set; }
    }
    /// <summary>
    /// Task014271 ItemsSource is not a content. 
    /// So the necessity to create a class to wrap Collection of Type, but not use collection of type directly.
    /// </summary>
    public class TypeWrapperCollection : ObservableCollection<TypeWrapper>
    {
    }

    /// <summary>
    /// Holds information about columns and sizing information
    /// </summary>
    public class ColumnInformation : ICloneable
    {
        private bool _isDisplayed;

        /// <summary>
        /// Occurs when [is display changed].
        /// </summary>
        public event EventHandler IsDisplayChanged;

        /// <summary>
        /// This class holds additional size information
        /// about column which the grid view does not maintain
        /// it also holds a detail about whether the column is to be used
        /// in the view
        /// </summary>
        public ColumnInformation(GridViewColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            Column = column;
        }

        public ColumnInformation(GridViewColumn column, bool defaultColumn)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            Column = column;
            DefaultColumn = defaultColumn;
        }

        /// <summary>
        /// Gets the value from GridViewColumn attached property SortBy.
        /// </summary>
        /// <value>
        /// Value from GridViewColumn attached property SortBy.
        /// </value>
        public string SortByPropertyName
        {
            get { return ObrotroListView.GetSortByPropertyName(Column); }
        }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>
        /// The column.
        /// </value>
        public GridViewColumn Column { get; private set; }

        /// <summary>
        /// Gets the original size of the column width which is
        /// updated when the column widths are resized.
        /// </summary>
        /// <value>
        /// The size of the original.
        /// </value>
        public double OriginalSize { get; set; }

        /// <summary>
        /// Gets the proportion of total width of the original column widths
        /// </summary>
        /// <value>
        /// The proportion of total width.
        /// </value>
        public double ProportionOfTotalWidth { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is a default column
        /// </summary>
        public bool DefaultColumn { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is displayed on the GridView
        /// </summary>
        public bool IsDisplayed
        {
            get
            {
                return _isDisplayed;
            }
            set
            {
                // The event is raised only on a real change. Setting the same value again does not
                // insert or remove a column twice.
                if (_isDisplayed == value)
                {
                    return;
                }

                _isDisplayed = value;

                if (IsDisplayChanged != null)
                {
                    IsDisplayChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns a clone of this object with its 
        /// properties pre-set to match current values
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The memberwise copy shares the same GridViewColumn. The event is cleared, so the
            // clone does not pass visibility changes to subscribers of the original.
            var clone = (ColumnInformation)(MemberwiseClone());

            //make sure event handlers are reset
            clone.IsDisplayChanged = null;
            return clone;
        }
    }

    /// <summary>
    /// Responsible for auto adjusting column widths as the parent control resizes
    /// in line with original proportions
    /// </summary>
    /// <remarks>
    /// This class is constructed using a ListView which exposed as the attached
    /// property ColumnManager. That element is responsible for maintaining 
    /// a reference to the listview
    /// </remarks>
    public class ColumnManager
    {
        #region Dependency Properties and Attached Properties

        /// <summary>
        /// Attach the ColumnManager implicitly by setting
        /// the ManageColumns attachable property to true
        /// </summary>
        public static readonly DependencyProperty ManageColumnsProperty = DependencyProperty.RegisterAttached("ManageColumns", typeof(bool), typeof(ColumnManager), new UIPropertyMetadata(false, OnCoerceManageColumnWidths));

        public static bool GetManageColumns(DependencyObject obj)
        {
            return (bool)obj.GetValue(ManageColumnsProperty);
        }

        public static void SetManageColumns(DependencyObject obj, bool value)
        {
            obj.SetValue(ManageColumnsProperty, value);
        }

        /// <summary>
        /// Attach the ColumnManager explicitly so that you have (and must)
        /// keep a handle on it in code
        /// </summary>
        public static readonly DependencyProperty ColumnManagerProperty = DependencyProperty.RegisterAttached("ColumnManager", typeof(ColumnManager), typeof(ColumnManager));

        #region Slave Column Collection dependency properties

        /// <summary>
        /// Identify the group that the columns should be grouped under, if slaved
        /// </summary>
        public static readonly DependencyProperty ColumnGroupProperty = DependencyProperty.RegisterAttached("ColumnGroup", typeof(string), typeof(ColumnManager), new UIPropertyMetadata(string.Empty));

        public static string GetColumnGroup(DependencyObject obj)
        {
            return (string)obj.GetValue(ColumnGroupProperty);
        }

        public static void SetColumnGroup(DependencyObject obj, string value)
        {
            obj.SetValue(ColumnGroupProperty, value);
        }

        /// <summary>
        /// Identifies whether this column is a default column, if it belongs to a group
        /// </summary>
        public static readonly DependencyProperty DefaultColumnProperty = DependencyProperty.RegisterAttached("DefaultColumn", typeof(bool), typeof(ColumnManager), new UIPropertyMetadata(false));

        public static bool GetDefaultColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(DefaultColumnProperty);
        }

        public static void SetDefaultColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(DefaultColumnProperty, value);
        }

        /// <summary>
        /// Allow or prevent columns to be added and removed (columns do not need group or default column identified if this is false)
        /// </summary>
        public static readonly DependencyProperty AllowColumnAddingRemovingProperty = DependencyProperty.RegisterAttached("AllowColumnAddingRemoving", typeof(bool), typeof(ColumnManager), new UIPropertyMetadata(false));

        public static bool GetAllowColumnAddingRemoving(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowColumnAddingRemovingProperty);
        }

        public static void SetAllowColumnAddingRemoving(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowColumnAddingRemovingProperty, value);
        }
        #endregion
        #endregion

        /// <summary>
        /// This is the smallest width, in device-independent units, that any managed column is
        /// allowed to have.
        /// </summary>
        private const double MinSizeOfColumn = 18;
        IList<ColumnInformation> _columnsToResize;
        ColumnInformation _columnBeingResized;
        IList<ColumnInformation> _allColumns;

        /// <summary>
        /// delegate for drag delta events
        /// </summary>
        private readonly DragDeltaEventHandler _dragDeltaEventHandler;
        /// <summary>
        /// Delegate for starting single
        /// </summary>
        private readonly DragStartedEventHandler _dragStartedEventHandler;
        /// <summary>
        /// Delegate for ability handle when stop dragging.
        /// </summary>
        private readonly DragCompletedEventHandler _dragCompletedEventHandler;
        /// <summary>
        /// Delegate to disable double click on column border to prevent autoresizing .
        /// </summary>
        private readonly MouseButtonEventHandler _lvDoubleClickEvent;
        private ListView _listViewToBeManaged;

        private GridView _gridView;

        private bool _initialised;

        /// <summary>
        /// Empty column to hold view when no columns are added to listview
        /// </summary>
        private readonly GridViewColumn _fakeColumn;

        /// <summary>
        /// Initializes a new instance of the ColumnManager class
        /// </summary>
        /// <param name="lv">ListView to be managed</param>
        ColumnManager(ListView lv)
        {
            if (lv == null)
            {
                throw new ArgumentNullException("lv");
            }
            _listViewToBeManaged = lv;
            _listViewToBeManaged.Loaded += LvLoaded;
            _listViewToBeManaged.SizeChanged += LvSizeChanged;

            _dragDeltaEventHandler = OnColumnResize;
            _dragStartedEventHandler = OnColumnResizeStart;
            _dragCompletedEventHandler = OnColumnResizeEnd;
            _lvDoubleClickEvent = OnMouseDoubleClick;

            // The placeholder is 1 pixel wide and shows an empty TextBlock. It is only added when
            // every real column is hidden.
            _fakeColumn = new GridViewColumn{Width = 1, CellTemplate = new DataTemplate {VisualTree = new FrameworkElementFactory(typeof(TextBlock))}};
        }

        /// <summary>
        /// Occurs when remove list view.
        /// </summary>
        /// <param name="lv">Associated list control.</param>
        public void RemoveListView(FrameworkElement lv)
        {
            // Only the Loaded and SizeChanged handlers are detached here. The thumb and
            // double-click handlers stay on the list.
            lv.Loaded -= LvLoaded;
            lv.SizeChanged -= LvSizeChanged;
        }

        /// <summary>
        /// Occurs when add list view.
        /// </summary>
        /// <param name="lv">Associated list control.</param>
        public void AddListView(ListView lv)
        {
            _listViewToBeManaged = lv;
            lv.Loaded += LvLoaded;
            lv.SizeChanged += LvSizeChanged;
        }

        /// <summary>
        /// Gets the currently displayed columns.
        /// </summary>
        /// <returns></returns>
        public IList<ColumnInformation> GetCurrentlyDisplayedColumns()
        {
            // Without Loaded setup for adding and removing columns, this returns an empty list.
            // Otherwise it returns a read-only snapshot that does not follow later changes.
            return _allColumns ==null ? new List<ColumnInformation> () : _allColumns.Where(x => x.IsDisplayed).ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets a collection of grouped columns 
        /// </summary>
        /// <value>
        /// The grouped columns.
        /// </value>
        public IDictionary<string, IList<ColumnInformation>> GroupedColumns { get; private set; }

        /// <summary>
        /// If the ListView is wrapping its content with a ScrollViewer then dynamically resize
        /// the size of columns.
        /// If its not a ListView object, do nothing
        /// </summary>
        static void OnCoerceManageColumnWidths(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var lv = d as ListView;
            if (lv != null && e.NewValue != null && (bool)e.NewValue && !DesignerProperties.GetIsInDesignMode(lv))
            {
                // A new manager is created and stored each time the property changes to true.
                // Setting it to false does nothing here. Nothing is attached while in design mode.
                lv.SetValue(ColumnManagerProperty, new ColumnManager(lv));
            }
        }

        /// <summary>
        /// Resumed after resize has happened. Remove drag event handler.
        /// </summary>
        /// <param name="sender">The ListView.</param>
        /// <param name="e">Event arguments.</param>
        void OnColumnResizeEnd(object sender, DragCompletedEventArgs e)
        {
            // The drag state is cleared before the handlers are detached. A stray delta event that
            // arrives after this sees a null column and returns.
            _columnsToResize = null;
            _columnBeingResized = null;

            var lv = (ListView)sender;
            lv.RemoveHandler(Thumb.DragDeltaEvent, _dragDeltaEventHandler);
            lv.RemoveHandler(Thumb.DragCompletedEvent, _dragCompletedEventHandler);
        }

        /// <summary>
        /// Resize columns on a drag start event.
        /// </summary>
        /// <param name="sender">The list view.</param>
        /// <param name="e"></param>
        void OnColumnResizeStart(object sender, DragStartedEventArgs e)
        {
            var lv = (ListView)sender;
            var gv = lv.View as GridView;
            if (gv == null)
            {
                return;
            }

            var column = GetColumnBeingDraged(e);
            if (column == null)
            {
                return;
            }
            //Add handlers for ending resize
            lv.AddHandler(Thumb.DragDeltaEvent, _dragDeltaEventHandler, true);
            lv.AddHandler(Thumb.DragCompletedEvent, _dragCompletedEventHandler, true);

            // The width at drag start is captured once. Every later delta is measured against it.
            _columnBeingResized = new ColumnInformation(column) { OriginalSize = column.Width };
            var colIndex = gv.Columns.IndexOf(column);
            double totalWidth = 0;

            //Get the total width of all columns following the one being resized
            for (var i = colIndex + 1; i < gv.Columns.Count; i++)
            {
                var c = gv.Columns[i];
                totalWidth += c.ActualWidth;
            }

            _columnsToResize = new List<ColumnInformation>();

            //for each of the columns following the column being resized work out its
            //proportion of the widths and then create a columninformation object
            for (var i = colIndex + 1; i < gv.Columns.Count; i++)
            {
                var c = gv.Columns[i];
                // Each proportion is the column's share of the combined width of the columns to
                // the right. With widths of 50, 150 and 200, the shares are 0.125, 0.375 and 0.5.
                // These shares decide how each delta is split.
                var colInfo = new ColumnInformation(c)
                                  {
                                      OriginalSize = c.ActualWidth,
                                      ProportionOfTotalWidth = c.ActualWidth / totalWidth
                                  };
                _columnsToResize.Add(colInfo);
            }
        }

        static void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;
            if (originalSource == null)
            {
                return;
            }

            // Only double-clicks inside a column header are handled. Double-clicks on rows still
            // reach the list.
            var gridViewColumnHeader = originalSource.FindVisualParent<GridViewColumnHeader>();
            if (gridViewColumnHeader == null)
            {
                return;
            }
            e.Handled = true;
        }

        static GridViewColumn GetColumnBeingDraged(RoutedEventArgs e)
        {
            // Only drags that start on a thumb inside a column header count as column resizes.
            // Other thumbs, such as scroll bar thumbs, return null.
            var originalSource = e.OriginalSource as Thumb;
            if (originalSource == null)
            {
                return null;
            }

            var colHeader = originalSource.TemplatedParent as GridViewColumnHeader;
            if (colHeader == null)
            {
                return null;
            }
            var column = colHeader.Column;
            return column;
        }

        /// <summary>
        /// Resize the columns once the resize mouse drag has started
        /// </summary>
        /// <param name="sender">The list view.</param>
        /// <param name="e"></param>
        void OnColumnResize(object sender, DragDeltaEventArgs e)
        {
            // This field is null outside a drag. It is also cleared when the drag completes.
            if (_columnBeingResized == null)
            {
                //The column has been removed so there is nothing to do so return
                return;
            }

            // With no column to its right, the dragged column is put back to its starting width.
            // The steps below then run with an empty list, so the overflow is 0.
            if (_columnsToResize.Count == 0)
            {
                //Can't resize a column because no columns at right so just set back to original size
                _columnBeingResized.Column.Width = _columnBeingResized.OriginalSize;
            }

            double changeInSize;
            if (_columnBeingResized.Column.ActualWidth < MinSizeOfColumn)
            {
                //Set the column width in the event the width has been reset to 0 by the attempt to resize, 
                //resulting in the header being basically lost
                _columnBeingResized.Column.Width = MinSizeOfColumn;
                // The change is measured from the width the dragged column had when the drag
                // started, not from the previous delta. Every delta therefore recomputes the other
                // columns from their original sizes, and small errors do not build up over the
                // drag. Shrinking a column from 100 to 80 gives a change of 20, which is shared
                // out among the columns to its right.
                changeInSize = _columnBeingResized.OriginalSize - MinSizeOfColumn;
            }
            else
            {
                changeInSize = _columnBeingResized.OriginalSize - _columnBeingResized.Column.ActualWidth;
            }

            //Resize the columns by this amount and if the new size means a column less than the minimum width
            //then use the overflow to resize the original column being changed.
            var overflow = ResizeColumns(_columnsToResize, changeInSize);
            // The dragged column gives back whatever the following columns could not absorb. With
            // an overflow of 8, a width of 120 becomes 112, which keeps the row width fixed.
            _columnBeingResized.Column.Width = _columnBeingResized.Column.ActualWidth - overflow;
        }

        /// <summary>
        /// Recalculate column sizes when the size of the listview changes
        /// </summary>
        /// <param name="sender">The ListView.</param>
        /// <param name="e">Event arguments.</param>
        void LvSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var lv = (ListView)sender;
            // Before Loaded, the actual widths are not yet known. Resizing here would work from
            // zero sizes.
            if (!lv.IsLoaded)
            {
                //don't handle the sizing until the control is loaded
                return;
            }
            ResizeColumnsInProportion(lv);
        }

        /// <summary>
        /// Store information about the original size of things and
        /// monitor scroll bar visibility
        /// </summary>
        /// <param name="sender">List View</param>
        /// <remarks>
        /// Updated to support column adding and removing
        /// </remarks>
        void LvLoaded(object sender, RoutedEventArgs e)
        {
            var lv = (ListView)sender;
            // The handler is removed once it has run, so this setup is done for each load.
            // AddListView attaches it again, and that next load takes the initialised branch,
            // which keeps the user's choices.
            lv.Loaded -= LvLoaded;
            _gridView = (GridView)lv.View;

            lv.AddHandler(Thumb.DragStartedEvent, _dragStartedEventHandler, true);
            // Double-clicking a header border would normally auto-size the column, which would
            // break the proportions. Handled events are included so that this handler still sees
            // the click.
            lv.AddHandler(Control.PreviewMouseDoubleClickEvent, _lvDoubleClickEvent, true);

            var gridView = lv.View as GridView;
            if (gridView == null)
            {
                //Nothing to do if the view is not a grid view type layout
                return;
            }

            var allowColumnAddingRemoval = (bool)gridView.GetValue(AllowColumnAddingRemovingProperty);

            if (allowColumnAddingRemoval)
            {
                // A second load rebuilds the column lists from gridView.Columns. Each column keeps
                // the displayed flag it had before, matched by the text of its header. Header
                // texts must therefore be unique, and every current column must already be present
                // in _allColumns, or First throws.
                if (_initialised)
                {
                    var newList = new List<ColumnInformation>();
                    var newDictionary = new Dictionary<string, IList<ColumnInformation>>();

                    //Create a new list of all the columns that can be displayed
                    //with any arranging of columns that has already happened
                    //being retained
                    foreach (GridViewColumn gridViewColumn in gridView.Columns)
                    {
                        var isDefault = (bool)gridViewColumn.GetValue(DefaultColumnProperty);
                        var groupName = gridViewColumn.GetValue(ColumnGroupProperty) as string;
                        if (string.IsNullOrEmpty(groupName))
                        {
                            // Every column must belong to a group when adding and removing columns
                            // is allowed. GroupedColumns is keyed by the group name.
                            throw new InvalidOperationException("If columns can be add/removed a group must be defined");
                        }
                        if (!newDictionary.Keys.Contains(groupName))
                        {
                            newDictionary[groupName] = new List<ColumnInformation>();
                        }
                        var columnInformation = new ColumnInformation(gridViewColumn, isDefault);
                        columnInformation.IsDisplayed = _allColumns.First(a => a.Column.Header.ToString() == columnInformation.Column.Header.ToString()).IsDisplayed;
                        newList.Add(columnInformation);
                        newDictionary[groupName].Add(columnInformation);
                    }

                    //Create a new collection of grouped columns and clear and rebuild the column list
                    _allColumns = newList;
                    GroupedColumns = newDictionary;
                    // The grid is cleared and then refilled with only the displayed columns, in
                    // the order of _allColumns. This order holds any rearranging the user has
                    // done.
                    gridView.Columns.Clear();
                    foreach (var columnInformation in _allColumns.Where(columnInformation => columnInformation.IsDisplayed))
                    {
                        gridView.Columns.Add(columnInformation.Column);
                    }
                }
                //Otherwise create new collections and 
                //work out from defaultColumn flag which columns should be displayed
                else
                {
                    GroupedColumns = new Dictionary<string, IList<ColumnInformation>>();
                    _allColumns = new List<ColumnInformation>();

                    foreach (GridViewColumn gridViewColumn in gridView.Columns)
                    {
                        var isDefault = (bool)gridViewColumn.GetValue(DefaultColumnProperty);
                        var groupName = gridViewColumn.GetValue(ColumnGroupProperty) as string;
                        if (string.IsNullOrEmpty(groupName))
                        {
                            throw new InvalidOperationException("If columns can be add/removed a group must be defined");
                        }
                        if (!GroupedColumns.Keys.Contains(groupName))
                        {
                            GroupedColumns[groupName] = new List<ColumnInformation>();
                        }
                        var columnInformation = new ColumnInformation(gridViewColumn, isDefault);
                        _allColumns.Add(columnInformation);

                        GroupedColumns[groupName].Add(columnInformation);
                    }

                    gridView.Columns.Clear();
                    // On the first load, only the columns marked as default are shown. The others
                    // stay in _allColumns, so they can be switched on later.
                    foreach (var columnInformation in _allColumns.Where(columnInformation => columnInformation.DefaultColumn))
                    {
                        columnInformation.IsDisplayed = true;
                        gridView.Columns.Add(columnInformation.Column);
                    }

                    _initialised = true;
                }


                // The visibility and collection handlers are attached after the grid has been
                // rebuilt. The Clear and Add calls above therefore do not set them off.
                foreach (var columnInformation in _allColumns)
                {
                    columnInformation.IsDisplayChanged += ColumnVisibiltyChanged;
                }
                gridView.Columns.CollectionChanged += ColumnsCollectionChanged;
            }

            var sv = lv.FindVisualChild<ScrollViewer>();
            if (sv != null)
            {
                //DependencyPropertyDescriptor is a progenitor for WPF's ability to check for
                //changes in shadow properties, it allows us to check for and attempt to handle
                //all cases where the visibility of the vertical scroll bar has changed
                var vertScrollBarVisibilityDPD = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.ScrollViewer.ComputedVerticalScrollBarVisibilityProperty,
                                                       typeof(ScrollViewer));
                // A shown or hidden vertical scroll bar changes the usable width without any
                // change to the list's own size. SizeChanged would miss this case, so the
                // proportions are reapplied here.
                vertScrollBarVisibilityDPD.AddValueChanged(sv, (s, eventArgs) => ResizeColumnsInProportion(_listViewToBeManaged));
            }
            ResizeColumnsInProportion(lv);
        }

        double GetUsableWidthOfListView()
        {
            var sv = _listViewToBeManaged.FindVisualChild<ScrollViewer>();
            if (sv == null)
            {
                // A width of 0 is returned when no ScrollViewer has been created yet. In that case
                // the columns are sized down toward the minimum width.
                return 0;
            }
            var width = sv.ActualWidth;

            // When the vertical scroll bar is shown, its width is taken off the usable width. This
            // lets the columns fit beside the scroll bar rather than underneath it.
            if (sv.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                var vsb =
                    _listViewToBeManaged.FindVisualChild(
                           o =>
                           {
                               var bar = o as ScrollBar;
                               return bar != null && bar.Visibility == Visibility.Visible &&
                                      bar.Orientation == Orientation.Vertical;
                           }) as ScrollBar;
                if (vsb != null)
                {
                    width -= vsb.Width;
                }
            }
            return width;
        }

        void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // A move in the grid is copied into _allColumns, so that hidden columns keep their
                // place relative to the displayed ones. The moved column is placed straight after
                // the displayed column that now comes before it, or first if it moved to index 0.
                // Columns are matched by header reference.
                var columnBeingMoved = (GridViewColumn)e.NewItems[0];
                ColumnInformation before = null;
                ColumnInformation temp = null;
                if (e.NewStartingIndex != 0)
                {
                    var columnBefore = _gridView.Columns[e.NewStartingIndex-1];
                    before = _allColumns.Single(x => x.Column.Header == columnBefore.Header);
                }
                temp = _allColumns.Single(x => x.Column.Header == columnBeingMoved.Header);
                _allColumns.Remove(temp);
                if (before == null)
                {
                    _allColumns.Insert(0, temp);
                }

                else
                {
                    var beforeIndex = _allColumns.IndexOf(before) + 1;
                    // When the neighbour is the last entry in the list, the moved column is
                    // appended instead of inserted.
                    if (beforeIndex > _allColumns.Count-1)
                    {
                        _allColumns.Add(temp);
                    }

                    else
                    {
                        _allColumns.Insert(beforeIndex, temp);
                    }
                	
                }
                // A move keeps the total width the same, so no resize is needed.
                return;
            }
            var lv = _listViewToBeManaged;
            // Adds and removes change the total width, so the proportions are reapplied once the
            // list is loaded.
            if (lv.IsLoaded)
            {
                ResizeColumnsInProportion(lv);
            }
        }

        void ColumnVisibiltyChanged(object sender, EventArgs e)
        {
            var column = (ColumnInformation)sender;

            var gv = (GridView)_listViewToBeManaged.View;
            if (column.IsDisplayed)
            {
                // The placeholder column is removed before a real column is shown, so that it is
                // never counted among the displayed columns.
                if (_gridView.Columns.Count == 1 && _gridView.Columns[0] == _fakeColumn )
                {
                    _gridView.Columns.Remove(_fakeColumn);
                }
                // The new column is inserted just after the nearest earlier column in _allColumns
                // that is displayed, or at index 0 if there is none. This keeps the grid order the
                // same as the order in _allColumns.
                var indexOfColumn = _allColumns.IndexOf(column);
                var columnsIndex = 0;
                if (indexOfColumn !=0)
                {
                    for (int i = indexOfColumn -1; i >= 0; i--)
                    {
                        if (_allColumns[i].IsDisplayed)
                        {
                            columnsIndex = gv.Columns.IndexOf(_allColumns[i].Column)+1;
                            break;
                        }
                    }
                }
                gv.Columns.Insert(columnsIndex,  column.Column);
            }
            else
            {
                gv.Columns.Remove(column.Column);
            }
            // A grid left without columns gets a 1-pixel placeholder, so that the view still has a
            // column to lay out.
            if (gv.Columns.Count ==0)
            {
                gv.Columns.Add(_fakeColumn);
            }
            ResizeColumnsInProportion(_listViewToBeManaged);

        }

        /// <summary>
        /// Resize the columns of the ListView and update original size properties
        /// </summary>
        /// <param name="lv">ListView Events are being handled for</param>
        void ResizeColumnsInProportion(ListView lv)
        {
            var gridView = lv.View as GridView;
            if (gridView == null)
            {
                return;
            }

            var totalSize = gridView.Columns.Sum(column => column.ActualWidth);

            // Proportions are taken from the current actual widths, so the layout the user has
            // reached is kept. With widths of 100 and 300 and a usable width of 600, the delta is
            // 200 and the widths become 150 and 450.
            var propColInfo = (from column in gridView.Columns
                               select new ColumnInformation(column) { OriginalSize = column.ActualWidth, ProportionOfTotalWidth = column.ActualWidth / totalSize }).ToList();

            // we get usable the width of the listview other than scrollbar
            // so we can resize columns to fit the screen according to the proportion
            // of the width
            var usableWidth = GetUsableWidthOfListView();
            // This value is positive when the list has grown and negative when it has shrunk. When
            // it is negative, ResizeColumns keeps every column at MinSizeOfColumn or wider. The
            // overflow from that is discarded here, so the columns can end up wider than the list.
            var deltaWidth = usableWidth - totalSize;


            ResizeColumns(propColInfo, deltaWidth);
        }

        static double ResizeColumns(IEnumerable<ColumnInformation> columnToResize, double changeInSize)
        {
            var overflow = (double)0;
            foreach (var column in columnToResize)
            {
                // Each column takes a share of the change that matches its share of the original
                // total width. With columns of 100 and 300 and a change of -200, the new widths
                // are 100 - 50 = 50 and 300 - 150 = 150. A width that would fall below
                // MinSizeOfColumn is clamped to it, and the shortfall is added to the returned
                // overflow. For example, a computed width of 10 becomes 18 and adds 8 to the
                // overflow.
                var newWidth = column.OriginalSize + changeInSize * column.ProportionOfTotalWidth;
                if (newWidth < MinSizeOfColumn)
                {
                    overflow += MinSizeOfColumn - newWidth;
                    newWidth = MinSizeOfColumn;
                }

                column.Column.Width = newWidth;
            }

            // The overflow is the width the clamped columns could not give up. During a drag, the
            // caller takes this amount back from the column being dragged, so the total width
            // stays the same.
            return overflow;
        }

    }

    /// <summary>
    /// Provide attached properties that can be used on a GridView
    /// </summary>
    public static class GridViewExtensions
    {
        #region Dependency Properties
        /// <summary>
        /// A thickness made of NaN values means that no cell margin has been set.
        /// </summary>
        private static readonly Thickness _nullThickness = new Thickness(Double.NaN);

        /// <summary>
        /// CellMargins
        ///     When using the GridView, margins are added to the left and the right
        /// of the cell template.  This value indicates how much margin was added to the
        /// left and right.  So if you add a 10 on this property, your cells should look
        /// 10 on each side wider
        /// </summary>
        public static readonly DependencyProperty CellMarginsProperty = DependencyProperty.RegisterAttached("CellMargins", typeof(Thickness), typeof(GridViewExtensions), new UIPropertyMetadata(_nullThickness));

        /// <summary>
        /// Get the CellMargins attached property
        /// </summary>
        /// <param name="obj">Headermargin on object</param>
        /// <returns>Margins</returns>
        public static Thickness GetCellMargins(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(CellMarginsProperty);
        }

        /// <summary>
        /// Set the HeaderMargin on the object
        /// </summary>
        /// <param name="obj">Object being set</param>
        /// <param name="value">Key</param>
        public static void SetCellMargins(DependencyObject obj, Thickness value)
        {
            obj.SetValue(CellMarginsProperty, value);
        }

        /// <summary>
        /// Easy way to get a Thickness that has NaN values
        /// </summary>
        public static Thickness NullThickness
        {
            get
            {
                return _nullThickness;
            }
        }
        /// <summary>
        /// Set the TextAlignment attached property on the TextBlock
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.RegisterAttached("TextAlignment", typeof(TextAlignment), typeof(GridViewExtensions), new UIPropertyMetadata(TextAlignment.Left));
        /// <summary>
        /// Set the TextTrimming attached property on the TextBlock
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.RegisterAttached("TextTrimming", typeof(TextTrimming), typeof(GridViewExtensions), new UIPropertyMetadata(TextTrimming.CharacterEllipsis));
        /// <summary>
        /// Set the TextWrapping attached property on the TextBlock
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.RegisterAttached("TextWrapping", typeof(TextWrapping), typeof(GridViewExtensions), new UIPropertyMetadata(TextWrapping.NoWrap));
        #endregion

        /// <summary>
        /// Gets the text alignment.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static TextAlignment GetTextAlignment(DependencyObject obj)
        {
            return (TextAlignment)obj.GetValue(TextAlignmentProperty);
        }
        /// <summary>
        /// Sets the text alignment.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetTextAlignment(DependencyObject obj, TextAlignment value)
        {
            obj.SetValue(TextAlignmentProperty, value);
        }
        /// <summary>
        /// Gets the text trimming.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static TextTrimming GetTextTrimming(DependencyObject obj)
        {
            return (TextTrimming)obj.GetValue(TextTrimmingProperty);
        }
        /// <summary>
        /// Sets the text trimming.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetTextTrimming(DependencyObject obj, TextTrimming value)
        {
            obj.SetValue(TextTrimmingProperty, value);
        }
        /// <summary>
        /// Gets the text wrapping.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public static TextWrapping GetTextWrapping(DependencyObject obj)
        {
            return (TextWrapping)obj.GetValue(TextWrappingProperty);
        }
        /// <summary>
        /// Sets the text wrapping.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetTextWrapping(DependencyObject obj, TextWrapping value)
        {
            obj.SetValue(TextWrappingProperty, value);
        }
    }
}
