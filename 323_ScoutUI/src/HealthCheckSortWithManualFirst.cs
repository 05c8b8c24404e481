using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Reflection;
using ScoutUtil.Models;

namespace ScoutUI
{
    /// <summary>
    /// This Comparer is used when the user sorts the "Health Check" tab
    /// In this comparer we want to sort the manually added machines first
    /// </summary>
    public class HealthCheckSortWithManualFirst : IComparer<RowHealthCheckReviewData>, IComparer
    {
        /// <summary>
        /// Read on every comparison: it picks the sign for mixed pairs and whether the final result
        /// is negated.
        /// </summary>
        private readonly ListSortDirection direction;
        private readonly DataGridColumn column;

        public HealthCheckSortWithManualFirst(ListSortDirection sortDirection, DataGridColumn column)
        {
            direction = sortDirection;
            this.column = column;
        }

        /// <summary>
        /// Manually added rows always sort above the rest in both directions; within each group
        /// rows sort case-insensitively by the column's SortMemberPath value.
        /// </summary>
        public int Compare(RowHealthCheckReviewData x, RowHealthCheckReviewData y)
        {
            // Initialize the variable to zero which will be used to compare values
            int result=0;

            // Extract the data from the two objects based on the value from the SortMemberPath
            string xProp = column.SortMemberPath;
            // The property is looked up by name on every call; a SortMemberPath that names no
            // property on RowHealthCheckReviewData makes GetProperty return null and the call throws.
            // Non-string values become null here.
            string xvalue = typeof(RowHealthCheckReviewData).GetProperty(xProp).GetValue(x, null) as string;

            string yProp = column.SortMemberPath;
            string yvalue = typeof(RowHealthCheckReviewData).GetProperty(yProp).GetValue(y, null) as string;

            // Now let's define our compare logic
            if (x.IsManuallyAdded && y.IsManuallyAdded)
            {
                // both entries are manually added, sort based on the data highlighted by the user
                result = String.Compare(xvalue, yvalue, true);
            }
            else if (x.IsManuallyAdded)
            {
                // X is Manually added, y is not...
                if(direction == ListSortDirection.Ascending)
                {
                    // since we want ascending, return -1 (put the manually added machine on top)
                    result = -1;
                }
                else
                {
                    // since we want descending, return 1 (negated below, so the manually added machine stays on top)
                    result = 1;
                }
            }
            else if (y.IsManuallyAdded)
            {
                // Y is Manually added, x is not...
                if (direction == ListSortDirection.Ascending)
                {
                    // since we want ascending, return 1 (put the not manually added machine on bottom)
                    result = 1;
                }
                else
                {
                    // since we want descending, return -1 (negated below, so the not manually added machine stays on bottom)
                    result = -1;
                }
            }
            else
            {
                // both entries are not a manually added item, sort based on the data highlighted by the user
                result = String.Compare(xvalue, yvalue, true);
            }

            // adjust the result based on the sorting direction, default is ascending, negate the result if direction is descending
            if (direction == ListSortDirection.Ascending)
            {
                // In ascending order a mixed pair gives -1 when x is manual, so x comes first.
                return result;
            }
            else
            {
                // The mixed-pair results were pre-inverted for descending, so this negation turns
                // them back: x manual gives 1, negated to -1, and the manual row stays on top
                // while the value comparison is reversed.
                return -result;
            }
        }

        public int Compare(object x, object y)
        {
            // Non-generic entry point for list sorting; any item that is not a RowHealthCheckReviewData
            // throws InvalidCastException here.
            return Compare((RowHealthCheckReviewData)x, (RowHealthCheckReviewData)y);
        }
    }
}
