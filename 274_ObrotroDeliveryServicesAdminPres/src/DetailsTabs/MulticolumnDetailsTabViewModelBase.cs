/*
 * Base class for detail tabs laid out in columns. Derived classes add columns through a
 * null-checked method, and bindings see those columns through a read-only view of the same
 * collection.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels;

    public abstract class MulticolumnDetailsTabViewModelBase<TNode> : DetailsTabBaseViewModel<TNode> where TNode : class
    {
        protected MulticolumnDetailsTabViewModelBase([Localizable(true)] string header, TNode selectedNodeItem)
            : base(header, selectedNodeItem)
        {
            this.WritableColumns = new ObservableCollection<DetailsColumnViewModel>();
            // The read-only wrapper reads through to WritableColumns, so columns added later
            // appear in Columns without rebuilding it.
            this.Columns = new ReadOnlyObservableCollection<DetailsColumnViewModel>(this.WritableColumns);
        }

        /// <summary>
        /// Allow derived classes to add columns.
        /// </summary>
        /// <param name="column">The column.</param>
        protected void AddColumn(DetailsColumnViewModel column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            this.WritableColumns.Add(column);
            // Also raises a change notice for Columns itself, in addition to the collection's own
            // change event.
            this.OnPropertyChanged(() => Columns);
        }

        protected ObservableCollection<DetailsColumnViewModel> WritableColumns { get; private set; }
        public ReadOnlyObservableCollection<DetailsColumnViewModel> Columns { get; private set; }
    }
}
