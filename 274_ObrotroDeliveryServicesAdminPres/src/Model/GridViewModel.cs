/*
 * Holds the columns of a grid and reads rows across them by position. AddUpdateColumn either adds
 * a column or replaces the values of the existing one with the same Name, and then reorders the
 * list through OrderedListHelper. GetRowData collects the value at one row index from every
 * column. SetIdentityColumn flags at most one column, whose AddValue then refuses duplicate
 * values.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Presentation.Utils;

    public class GridViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewModel" /> class.
        /// </summary>
        public GridViewModel()
        {
            this.Columns = new List<GridColumnViewModel>();
        }

        public List<GridColumnViewModel> Columns { get; private set; }

        public void AddUpdateColumn(GridColumnViewModel columnViewModel)
        {
            if (columnViewModel == null)
            {
                return;
            }

            // Matching here is by Name, while FindColumn and FindColumnIndex match by Id.
            var index = this.Columns.FindIndex(col => col.Name.Equals(columnViewModel.Name));
            if (index < 0)
            {
                this.Columns.Add(columnViewModel);
            }
            else
            {
                // An existing column keeps its own Id and placement settings; only its values are
                // replaced with the incoming column's values.
                this.Columns[index].AddValues(columnViewModel.GetValues());
            }

            // Reordering runs after every add or update, so Columns stays in placement order.
            this.Columns = OrderedListHelper.OrderList(this.Columns);
        }

        /// <summary>
        /// Obtains the row data relative to the column it belongs to.
        /// </summary>
        /// <param name="index">The location of the row.</param>
        /// <returns></returns>
        public List<string> GetRowData(int index)
        {
            if (index < 0)
            {
                return null;
            }

            // Every column contributes one entry, so the result always has Columns.Count items,
            // and a column shorter than the index gives an empty string. Example: columns with 3
            // and 1 values at index 2 give [the first column's third value, ""].
            return this.Columns.Select(column => index < column.ValuesCount ? column.GetValueAt(index) : string.Empty).ToList();
        }

        /// <summary>
        /// Resets the columns.
        /// </summary>
        public void ResetColumns()
        {
            this.Columns.Clear();
        }

        public void SetIdentityColumn(string columnId)
        {
            var index = this.FindColumnIndex(columnId);
            if (index < 0)
            {
                return;
            }

            // Clearing every flag first leaves at most one identifier column, and an unknown id
            // returns above without touching the current flags. Values already in the newly
            // flagged column are not rechecked for duplicates; only values added afterwards are.
            foreach (var column in this.Columns)
            {
                column.IsIdentifier = false;
            }

            this.Columns[index].IsIdentifier = true;
        }

        public GridColumnViewModel GetIdentityColumn()
        {
            return this.Columns.FirstOrDefault(column => column.IsIdentifier);
        }

        public GridColumnViewModel FindColumn(string columnId)
        {
            if (string.IsNullOrEmpty(columnId))
            {
                return null;
            }

            return this.Columns.Find(col => col.Id.Equals(columnId));
        }

        public int FindColumnIndex(string columnId)
        {
            if (string.IsNullOrEmpty(columnId))
            {
                return -1;
            }

            return this.Columns.FindIndex(col => col.Id.Equals(columnId));
        }
    }
}
