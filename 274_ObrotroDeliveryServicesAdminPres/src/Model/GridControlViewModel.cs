/*
 * Binding-facing view model that turns a GridViewModel's columns into rows for display and tracks
 * the selected row. SetGrid stores the grid and assigns its column list to Items, whose setter
 * rebuilds ColumnHeaders and DisplayItems and then raises change notifications for all three. Each
 * display row is a GridItemsViewModel built from GridViewModel.GetRowData, so a row's values line
 * up by position with ColumnHeaders. Selection can be set directly or by column name and value
 * through SetSelectedItem, and GetSelectedItemValue reads one cell of the selected row by its
 * header name.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Threading;

    public class GridControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Information of selected item
        /// </summary>
        private GridItemsViewModel selectedItem;
        /// <summary>
        /// After SetGrid this holds the same list object as the grid's Columns, not a copy.
        /// </summary>
        private IList<GridColumnViewModel> items = new List<GridColumnViewModel>();
        private List<GridItemsViewModel> displayItems = new List<GridItemsViewModel>();
        /// <summary>
        /// Readonly and cleared in place by SetDisplayItems, so anything bound to this list keeps
        /// the same instance across rebuilds.
        /// </summary>
        private readonly List<string> columnHeaders = new List<string>();
        private double minimumWidthForColumns;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridControlViewModel" /> class.
        /// </summary>
        /// <param name="minimumWidthForColumns">The minmum width for each columns.</param>
        public GridControlViewModel(double minimumWidthForColumns)
        {
            this.MinimumWidthForColumns = minimumWidthForColumns;
        }

        /// <summary>
        /// Gets the minimum width for each of the columns.
        /// </summary>        
        public double MinimumWidthForColumns
        {
            get
            {
                return this.minimumWidthForColumns;
            }

            private set
            {
                this.minimumWidthForColumns = value;
                this.InvokePropertyChanged("MinimumWidthForColumns");
            }
        }

        public string GetSelectedItemValue(string columnName)
        {
            if (this.SelectedDisplayItem == null)
            {
                return string.Empty;
            }

            int columnIndex = -1;
            // Headers and row values share positions, so the header's index is also the cell
            // index; when names repeat, the first header equal to columnName wins.
            for (int ctr = 0; ctr < ColumnHeaders.Count; ctr++)
            {
                if (columnName.Equals(ColumnHeaders[ctr]))
                {
                    columnIndex = ctr;
                    break;
                }
            }

            // Returns empty both when the header is unknown and when the selected row holds fewer
            // values than the header's position.
            if (columnIndex < 0 || this.SelectedDisplayItem.DisplayPropertyValues.Count <= columnIndex)
            {
                return string.Empty;
            }

            return this.SelectedDisplayItem.DisplayPropertyValues[columnIndex];
        }

        public IList<GridColumnViewModel> Items
        {
            get
            {
                return this.items;
            }

            private set
            {
                this.items = value;
                // The rebuild happens before the notifications so that bound views read the new
                // headers and rows when they respond.
                this.SetDisplayItems();
                InvokePropertyChanged("ColumnHeaders");
                InvokePropertyChanged("DisplayItems");
                InvokePropertyChanged("Items");
            }
        }

        public GridItemsViewModel SelectedDisplayItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // This is a reference comparison, so assigning the same row again raises no
                // notification.
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    InvokePropertyChanged("SelectedDisplayItem");
                }
            }
        }

        public List<string> ColumnHeaders
        {
            get
            {
                return this.columnHeaders;
            }
        }

        public List<GridItemsViewModel> DisplayItems
        {
            get
            {
                return this.displayItems;
            }

            // Setting this raises no PropertyChanged itself; the Items setter announces
            // DisplayItems after SetDisplayItems has swapped the list.
            set
            {
                this.displayItems = value;
            }
        }

        public Dispatcher Dispatcher { get; set; }

        private GridViewModel Grid { get; set; }

        public void SetGrid(GridViewModel grid)
        {
            // A null grid, or a grid without a column list, is ignored and the previous grid and
            // rows stay in place.
            if (grid == null || grid.Columns == null)
            {
                return;
            }

            this.Grid = grid;
            this.Items = this.Grid.Columns;
        }

        private void SetDisplayItems()
        {
            this.columnHeaders.Clear();
            this.displayItems.Clear();
            // With no columns, both lists are left empty and Grid.GetRowData is never called.
            if (this.Items.Count == 0)
            {
                return;
            }

            var newDisplayItems = new List<GridItemsViewModel>();

            foreach (var column in this.Items)
            {
                this.columnHeaders.Add(column.Name);
            }

            // The row count comes from the first column alone: extra values in longer columns are
            // not shown, and shorter columns yield empty strings from GetRowData. Example: columns
            // with 3 and 5 values give 3 rows.
            int windowCollectionTotalTemp = this.Items[0].ValuesCount;

            for (int rowIndex = 0; rowIndex < windowCollectionTotalTemp; rowIndex++)
            {
                var item = new GridItemsViewModel(this.Grid.GetRowData(rowIndex));
                newDisplayItems.Add(item);
            }

            // A new list replaces the old one rather than refilling it, so bindings see a
            // different instance after the DisplayItems notification.
            this.DisplayItems = newDisplayItems;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void InvokePropertyChanged(string propertyName)
        {
            // Copies the delegate to a local so that a handler removed between the null check and
            // the call cannot make the invocation null.
            PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void SetSelectedItem(string columnName, string columnValue)
        {
            if (string.IsNullOrEmpty(columnName) || string.IsNullOrEmpty(columnValue))
            {
                return;
            }

            // Matches on Name, not Id, and then uses the value's position in that column as the
            // row index into DisplayItems, because rows were built from the same columns in the
            // same order. Example: a column "Name" holding ["A","B"] with the value "B" selects
            // DisplayItems[1].
            var columnIndex = this.Grid.Columns.FindIndex(col => col.Name.Equals(columnName));
            int valueIndex = -1;

            if (columnIndex >= 0)
            {
                valueIndex = this.Grid.Columns[columnIndex].IndexOf(columnValue);
            }

            // If either the column or the value is not found, the current selection is left
            // unchanged.
            if (valueIndex >= 0)
            {
                this.SelectedDisplayItem = this.DisplayItems[valueIndex];
            }
        }
    }
}
