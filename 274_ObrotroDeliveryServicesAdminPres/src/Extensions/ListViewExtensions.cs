using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Converters;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Globalization;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    /// <summary>
    /// Attached properties that auto-size GridView columns and stretch the last column. One set of
    /// event handlers per ListView serves both properties. State lives in static dictionaries keyed
    /// by ListView.
    /// </summary>
    public class ListViewExtensions: DependencyObject
    {
        // References to ListViews, which has been extended, with IsVisible Property
        private static readonly Dictionary<ListView, bool> ExtendedListViews = new Dictionary<ListView, bool>();
        // ListViews which needs layout updates, because of ListViewItem or ListView size changes
        private static readonly Dictionary<ListView, bool> LayoutNeededListViews = new Dictionary<ListView, bool>();

        // References to ListViews, where AutoSizeColumns is set
        private static readonly Dictionary<ListView, bool> AutoSizeListViews = new Dictionary<ListView, bool>();
        // References to ListViews, where ExpandLastColumn is set
        private static readonly Dictionary<ListView, bool> ExpandLastColumnListViews = new Dictionary<ListView, bool>();

        private const string AutoSizeColumnsPropertyName = "AutoSizeColumns";
        public static readonly DependencyProperty AutoSizeColumnsProperty =
            DependencyProperty.RegisterAttached(
                AutoSizeColumnsPropertyName,
                typeof(bool),
                typeof(ListViewExtensions), new UIPropertyMetadata(false, OnAutoSizeColumnsPropertyChanged));



        private const string ExpandLastColumnPropertyName = "ExpandLastColumn";
        public static readonly DependencyProperty ExpandLastColumnProperty = 
            DependencyProperty.RegisterAttached(
                ExpandLastColumnPropertyName,
                typeof(bool),
                typeof(ListViewExtensions), new UIPropertyMetadata(false, OnExpandLastColumnPropertyChanged));
        
        /// <summary>
        /// A single static value, so it holds the width last seen by whichever list view ran
        /// ExpandLastColumn most recently.
        /// </summary>
        static double previousLastColumnWidth;

        #region Auto Size of Columns

        public static bool GetAutoSizeColumns(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoSizeColumnsProperty);
        }

        public static void SetAutoSizeColumns(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoSizeColumnsProperty, value);
        }

        public static void OnAutoSizeColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Try to convert the source to ListView
            ListView listView = GetDependencyObjectAsListView(source, AutoSizeColumnsPropertyName);
            // Subscribing first is harmless when the other property already subscribed, because it
            // returns early.
            SubscribeToListViewEvents(listView);

            bool newValue = (bool)args.NewValue;
            ListViewExtensions.AutoSizeListViews.Add(listView, newValue);

            // Turning the property off leaves the current column widths as they are.
            if (newValue)
                AutoSizeColumns(listView);
        }

        #endregion

        #region Expand last column of ListView

        public static bool GetExpandLastColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(ExpandLastColumnProperty);
        }

        public static void SetExpandLastColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(ExpandLastColumnProperty, value);
        }

        public static void OnExpandLastColumnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Try to convert the source to ListView
            ListView listView = GetDependencyObjectAsListView(source, ExpandLastColumnPropertyName);
            SubscribeToListViewEvents(listView);

            bool newValue = (bool)args.NewValue;
			ListViewExtensions.ExpandLastColumnListViews.Add(listView, newValue);

            if (newValue)
                ExpandLastColumn(listView);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Throws ArgumentException for anything that is not a ListView.
        /// </summary>
        static ListView GetDependencyObjectAsListView(DependencyObject source, string propertyName)
        {
            ListView listView = source as ListView;
            if (listView == null)
            {
                throw new ArgumentException(string.Format(Resources.ControlExtensions_Error_PropertyCanOnlyBeUsedWithControlInstancesOfType,
                                                          propertyName,
                                                          typeof(ListView).FullName));
            }

            return listView;
        }

        /// <summary>
        /// False for list views that never had the property set.
        /// </summary>
        static bool GetAutoSizeColumnsForListView(ListView listView)
        {
            return AutoSizeListViews.ContainsKey(listView) && AutoSizeListViews[listView];
        }

        static bool GetExpandLastColumnForListView(ListView listView)
        {
            return ExpandLastColumnListViews.ContainsKey(listView) && ExpandLastColumnListViews[listView];
        }

        /// <summary>
        /// Subscribe to the current ListView events
        /// </summary>
        /// <param name="listView"></param>
        static void SubscribeToListViewEvents(ListView listView)
        {
            // Membership in ExtendedListViews is the subscription guard, so each list view is
            // hooked once.
            if (ExtendedListViews.ContainsKey(listView))
                return; // Events for this ListView has alreay been subscribed

            // Subscribe to LayoutUpdated event
            listView.LayoutUpdated += OnListViewLayoutUpdated;
            // Subscribe to IsVisibleChanged event
            listView.IsVisibleChanged += OnListViewIsVisibleChanged;
            // Subscribe to Unloaded event
            listView.Unloaded += OnListViewUnloaded;
            // Add ListView to the extended ListView list to prevent new subscriptions
            ExtendedListViews.Add(listView, listView.IsVisible);
            // Add ListView to the LayoutNeededListViews to fix the new column width after ListView width change
            LayoutNeededListViews.Add(listView, true);
        }

        static void OnListViewIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView == null)
                return;

            // Check if ListViewExtensions for ExpandLastColumn or AutoSizeColumns is still available
            if (ExtendedListViews.ContainsKey(listView))
            {
                ExtendedListViews[listView] = (bool)e.NewValue; // Update IsVisible in ListView list
            }
        }

        /// <summary>
        /// Analyze if a layout update is needed for ListView
        /// </summary>
        static void OnListViewLayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated is not tied to the sender's own layout, so every registered list view
            // is checked on each pass.
            foreach (var extendedListView in ExtendedListViews)
            {
                // Check if ListView is visible and layout update is needed
                if (extendedListView.Value && LayoutNeededListViews[extendedListView.Key])
                {
                    // SetColumnWidths writes only to LayoutNeededListViews, so the enumeration of
                    // ExtendedListViews stays valid.
                    SetColumnWidths(extendedListView.Key);
                }
            }
        }

        /// <summary>
        /// Unsubscribe from current ListView events
        /// </summary>
        /// <param name="listView"></param>
        static void OnListViewUnloaded(object sender, RoutedEventArgs e)
        {
            ListView listView = sender as ListView;
            if (listView == null)
                return;

            if (ExtendedListViews.ContainsKey(listView))
            {
                listView.LayoutUpdated -= OnListViewLayoutUpdated;
                listView.IsVisibleChanged -= OnListViewIsVisibleChanged;
                listView.Unloaded -= OnListViewUnloaded;
                // Once removed, this list view is no longer visited by layout passes.
                ExtendedListViews.Remove(listView);
            }
        }


        static void SetColumnWidths(ListView listView)
        {
            // Before load, ActualWidth values mean nothing. The flag stays set, so a later layout
            // pass retries.
            if (!listView.IsLoaded)
            {
                return;
            }

			// determine if we need to run the layout by figuring out if the column widths actually changed
			bool layoutChanged = false;
			if (GetAutoSizeColumnsForListView(listView))
			{
				layoutChanged = AutoSizeColumns(listView);
			}

			if (GetExpandLastColumnForListView(listView))
			{
				layoutChanged |= ExpandLastColumn(listView);
			}
			// Changing widths causes another layout pass, which calls this again. The loop ends
			// when a pass changes nothing and the flag drops to false.
			LayoutNeededListViews[listView] = layoutChanged;
        }

        /// <summary>
        /// Auto size all ListView Columns to the MaxWidth
        /// </summary>
        /// <param name="listView"></param>
		private static bool AutoSizeColumns(ListView listView)
        {
            Logger.TraceInfo("ListViewExtensions: AutoSizeColumns");
            GridView gridView = listView.View as GridView;

            if (gridView == null || gridView.Columns.Count == 0)
			{
				return false; // Can't find any GridView
			}
			bool layoutChanged = false;
			foreach (GridViewColumn column in gridView.Columns)
            {
				double prevWidth = column.ActualWidth;
                // A column already at NaN (auto) would not re-measure if set to NaN again. Pinning
                // it to its actual width first forces the switch back to auto to size it to the
                // current content.
                if (double.IsNaN(column.Width))
                {
                    column.Width = column.ActualWidth;
                    Logger.TraceInfo("ListViewExtensions: AutoSizeColumns - column.ActualWidth = {0}", column.ActualWidth);
                }
                column.Width = double.NaN;
				// Compared in whole pixels, so 120.4 against 120.3 counts as unchanged.
				layoutChanged |= (Math.Round(prevWidth, 0) != Math.Round(column.ActualWidth, 0));
            }
			return layoutChanged;
        }

        /// <summary>
        /// Expand last column to fit its green space in the ListView.
        /// </summary>
        /// <param name="listView"></param>
		private static bool ExpandLastColumn(ListView listView)
        {
            Logger.TraceInfo("ListViewExtensions: ExpandLastColumn");
            GridView gridView = listView.View as GridView;

            if (gridView == null || gridView.Columns.Count == 0)
			{
				return false; // Can't find any GridView
			}

			// Get width of last column; abusing a converter for this, because
			// this calculation is already implemented in it.
			var columnWidthConverter = new ListViewWidthConverter();
			object lastColumnWidth = columnWidthConverter.Convert( listView, typeof(GridViewColumn), null, CultureInfo.CurrentCulture );

			GridViewColumn    lastColumn = gridView.Columns[ gridView.Columns.Count - 1 ];
			double actualWidth = lastColumn.ActualWidth;
			Logger.TraceInfo("ListViewExtensions: ExpandLastColumn - last width is {0}", actualWidth);
			// More than one pixel after rounding counts as a change, so 200 against 201 does not
			// but 200 against 202 does. This keeps one-pixel jitter from re-triggering layout.
			bool layoutChanged = (Math.Abs(Math.Round(actualWidth, 0) - Math.Round(previousLastColumnWidth, 0)) > 1);
			previousLastColumnWidth = actualWidth;
			try
			{
				double asDouble = Convert.ToDouble(lastColumnWidth);
				lastColumn.Width = asDouble;
				// A NaN (auto) width never counts as a change.
				layoutChanged |= (!double.IsNaN(asDouble) && Math.Abs(Math.Round(lastColumn.Width, 0) - Math.Round(actualWidth, 0)) > 1);
				Logger.TraceInfo("ListViewExtensions: ExpandLastColumn - last width changed {0}, width is {1}", layoutChanged, lastColumn.Width);
			}
			catch(Exception)
			{
				Logger.TraceInfo("ListViewExtensions: ExpandLastColumn - last width unchanged as {0}", lastColumn.Width);
				// Catch cast exception as easy way, to exit function, when width of last column should autoresized
			}
			return layoutChanged;
        }

        #endregion
    }
}
