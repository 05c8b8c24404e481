/*
 * Holds one grid column: a display name, an Id, the InsertRelativeToId and InsertBefore placement
 * settings, and the column's cell values as strings in row order. AddValue adds values one at a
 * time, and AddValues replaces them all by routing each item back through AddValue, so the
 * identifier rule applies to both paths. When IsIdentifier is set, the column refuses a value
 * equal to one it already holds, so IndexOf finds at most one row for a value. A value's position
 * in the list is its row index, which GetValueAt and IndexOf use to read or locate a row.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class GridColumnViewModel : IOrderedListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnViewModel" /> class.
        /// </summary>
        /// <param name="columnID">The column identifier.</param>
        public GridColumnViewModel(string columnID)
        {
            // An empty id is only logged and the instance is still built with it, but
            // GridViewModel.FindColumn and FindColumnIndex return early on an empty id and so can
            // never find this column by it.
            if (string.IsNullOrEmpty(columnID))
            {
                Logger.TraceInfo("GridColumnViewModel: ColumnId was not specified. Cannot do the ordering");
            }

            this.Id = columnID;
            this.Values = new List<string>();
            // Columns start as non-identifier; GridViewModel.SetIdentityColumn is what flags one.
            this.IsIdentifier = false;
        }

        internal bool IsIdentifier { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Kept private so outside code goes through the methods below, though GetValues still
        /// hands out this same list instance.
        /// </summary>
        private List<string> Values { get; set; }

        public string Id { get; private set; }

        public string InsertRelativeToId { get; set; }

        public bool InsertBefore { get; set; }

        /// <summary>
        /// Gets the number of values the column has.
        /// </summary>
        public int ValuesCount
        {
            get
            {
                return this.Values.Count;
            }
        }

        /// <summary>
        /// Adds the value to the corresponding column.
        /// </summary>
        /// <param name="columnValue">The column value.</param>
        public void AddValue(string columnValue)
        {
            Logger.TraceInfo("AddValue called: {0}", columnValue);
            bool insertValue = true;
            if (this.IsIdentifier)
            {
                // This is a linear search using string equality, so each add to an identifier
                // column costs time in proportion to its length, while a non-identifier column
                // accepts duplicates freely. Example: an identifier column holding ["A","B"]
                // rejects "B" and its count stays 2.
                var index = Values.FindIndex(colValue => colValue.Equals(columnValue));
                if (index >= 0)
                {
                    Logger.TraceInfo("Cannot insert duplicate value in identifier column. Item already found at '{0}'", index);
                    insertValue = false;
                }
            }

            if (insertValue)
            {
                this.Values.Add(columnValue);
            }
        }

        public void AddValues(List<string> values)
        {
            if (values == null)
            {
                return;
            }

            // Existing values are dropped before the copy, so this replaces rather than appends,
            // and a null list returns above with the current values untouched. When IsIdentifier
            // is set, duplicates inside the incoming list are filtered, e.g. ["x","x","y"] becomes
            // ["x","y"].
            this.Values.Clear();
            foreach (string columnValue in values)
            {
                this.AddValue(columnValue);
            }
        }

        /// <summary>
        /// Clears the values.
        /// </summary>
        public void ClearValues()
        {
            this.Values.Clear();
        }

        /// <summary>
        /// Gets the value at.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetValueAt(int index)
        {
            // Only the upper bound is checked: an index at or past Count is logged and returns
            // null instead of throwing.
            if (index >= this.Values.Count)
            {
                Logger.TraceInfo("Count of Column values is '{0}', Invalid index provided '{1}'.", this.Values.Count, index);
                return null;
            }

            return this.Values[index];
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <returns></returns>
        public List<string> GetValues()
        {
            // Returns the live list, not a copy, so changes made through it skip the duplicate
            // check in AddValue.
            return this.Values;
        }

        /// <summary>
        /// index of.
        /// </summary>
        /// <param name="columnValue">The column value.</param>
        /// <returns></returns>
        public int IndexOf(string columnValue)
        {
            // Null or empty input is treated as absent and yields -1 without searching; otherwise
            // the result is the first matching position, which is also the row index that
            // GridViewModel.GetRowData reads.
            if (string.IsNullOrEmpty(columnValue))
            {
                return -1;
            }

            Logger.TraceInfo("IndexOf called: {0}", columnValue);
            return this.Values.FindIndex(colValue => colValue.Equals(columnValue));
        }
    }
}
