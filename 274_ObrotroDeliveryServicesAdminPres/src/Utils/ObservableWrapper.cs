/*
 * Wraps an existing list so that changes made through the wrapper raise CollectionChanged, which
 * lets bound views follow them. Each overridden mutator calls the base operation first and only
 * then raises the matching event. Changes made directly to the wrapped list bypass these overrides
 * and raise nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
    public class ObservableWrapper<T> : Collection<T>, INotifyCollectionChanged where T : class
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Collection&lt;T&gt; wraps the given list rather than copying it, so the wrapper and the
        /// caller share the same items.
        /// </summary>
        public ObservableWrapper(IList<T> toWrap)
            : base(toWrap)
        {
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is read before the replace, because afterwards only the new one is left
            // at that index.
            T oldItem = this.Items[index];
            base.SetItem(index, item);
            // This Replace event carries the new and old items but no index.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            // The item is captured before removal so that the event can report it along with its
            // former index.
            T removedItem = this.Items[index];
            base.RemoveItem(index);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Clearing is reported as Reset, so listeners must reread the whole collection.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the check and the
            // call still cannot leave a null to invoke.
            var eh = this.CollectionChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }
    }
}
