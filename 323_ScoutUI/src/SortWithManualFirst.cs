/*
 * Sorts RowCDFData rows by a DataGrid column so manually added rows stay on top in both
 * directions. All other pairs compare by the column's property text, ignoring case. The untyped
 * overload casts and forwards to the typed one.
 */
using ScoutUtil.Models;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace ScoutUI
{
    public class SortWithManualFirst : IComparer<RowCDFData>, IComparer
    {
        /// <summary>
        /// Used twice: it picks the sign for mixed manual pairs and flips the final result.
        /// </summary>
        private readonly ListSortDirection direction;
        private readonly DataGridColumn column;
        public SortWithManualFirst(ListSortDirection sortDirection, DataGridColumn column)
        {
            direction = sortDirection;
            this.column = column;
        }

        public int Compare(RowCDFData x, RowCDFData y)
        {
            int result = 0;
            // SortMemberPath names a RowCDFData property that is read by reflection. A value that
            // is not a string becomes null through as, and string.Compare ranks null before any
            // string.
            string columnHeader = column.SortMemberPath;
            string xVal = typeof(RowCDFData).GetProperty(columnHeader).GetValue(x, null) as string;
            string yVal = typeof(RowCDFData).GetProperty(columnHeader).GetValue(y, null) as string;

            if (x.IsManuallyAdded && y.IsManuallyAdded)
            {
                result = string.Compare(xVal, yVal, true);
            }
            else if (x.IsManuallyAdded)
            {
                // The sign is chosen to undo the final flip. When descending, 1 is negated to -1,
                // so x still comes first.
                if (direction == ListSortDirection.Ascending)
                    result = -1;
                else
                    result = 1;
            }
            else if (y.IsManuallyAdded)
            {
                if (direction == ListSortDirection.Ascending)
                    result = 1;
                else
                    result = -1;
            }
            else
            {
                result = string.Compare(xVal, yVal, true);
            }

            // Only the text comparisons are really reversed here.
            if (direction == ListSortDirection.Ascending)
                return result;
            else
                return -result;
        }

        public int Compare(object x, object y)
        {
            // An item of another type throws InvalidCastException.
            return Compare((RowCDFData)x, (RowCDFData)y);
        }
    }
}
