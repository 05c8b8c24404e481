using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Collections;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// This class is used for handling grid column reordering
    /// </summary>
    public class ObrotroGridViewHeaderRowPresenter : GridViewHeaderRowPresenter
    {
        #region Variables

        /// <summary>
        /// Holds the ColumnIndex field definition.
        /// </summary>
        public static readonly DependencyProperty ColumnIndexProperty =
            DependencyProperty.RegisterAttached("ColumnIndex", typeof(int), typeof(ObrotroGridViewHeaderRowPresenter), 
            new UIPropertyMetadata(0));

        #endregion

        #region Function Overrides

        /// <summary>
        /// Perform additional processing when the visual child changes.
        /// </summary>
        /// <param name="visualAdded">The visual child added.</param>
        /// <param name="visualRemoved">The visual child recently removed.</param>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Every header is renumbered, not only visualAdded, because adding or removing one
            // column shifts the positions of the others. The base call runs after the indexes are
            // set.
            UpdateAllColumns();
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Updates the columns indexes.
        /// </summary>
        private void UpdateAllColumns()
        {
            // This walks the logical children. Entries that are not DependencyObjects are skipped.
            IEnumerator enumerator = LogicalChildren;

            if (enumerator != null)
            {
                while (enumerator.MoveNext())
                {
                    object child = enumerator.Current;
                    DependencyObject d = child as DependencyObject;

                    if (d != null)
                    {
                        UpdateColumnIndex(d);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the index of the column based on the visual added.
        /// </summary>
        /// <param name="visualAdded">The visual child added.</param>
        private void UpdateColumnIndex(DependencyObject visualAdded)
        {
            GridViewColumnHeader header = visualAdded as GridViewColumnHeader;

            // Padding and floating headers are not in Columns, so only Normal headers receive an
            // index.
            if ((header != null) && (header.Role == GridViewColumnHeaderRole.Normal))
            {
                SetColumnIndex(header, GetColumnIndex(header.Column));
            }
        }

        /// <summary>
        /// Gets the index of the column.
        /// </summary>
        /// <param name="column">The column.</param>
        private int GetColumnIndex(GridViewColumn column)
        {
            // This is the zero-based position in Columns, or -1 when the column is not in the
            // collection.
            return Columns.IndexOf(column);
        }

        /// <summary>
        /// Attached Property Getter for the ColumnIndexProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        public static int GetColumnIndex(DependencyObject obj)
        {
            // An element that was never numbered returns the default 0, which looks the same as
            // the first column.
            return (int)obj.GetValue(ColumnIndexProperty);
        }

        /// <summary>
        /// Attached Property Setter for the ColumnIndexProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        public static void SetColumnIndex(DependencyObject obj, int value)
        {
            obj.SetValue(ColumnIndexProperty, value);
        }

        #endregion
    }
}
