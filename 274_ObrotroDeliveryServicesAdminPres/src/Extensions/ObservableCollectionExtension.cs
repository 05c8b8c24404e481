/*
 * An ObservableCollection of INotifyPropertyChanged items that passes each item's PropertyChanged
 * on through the collection's own PropertyChanged event. The event arguments are a
 * PropertyChangedEventArgsExtension that carries the item that changed, so listeners know which
 * element raised it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    public class ObservableCollectionExtension<T> : ObservableCollection<T> where T: INotifyPropertyChanged
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A replace carries both old and new items, so handlers are moved in one step.
            Unsubscribe(e.OldItems);
            Subscribe(e.NewItems);
            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            // A reset notification carries no old items, so handlers are detached here before the
            // base class empties the list.
            foreach (T element in this)
            {
                element.PropertyChanged -= ContainedElementChanged;
            }
            base.ClearItems();
        }

        private void Subscribe(IEnumerable items)
        {
            if (items != null)
            {
                foreach (T element in items)
                {
                    element.PropertyChanged += ContainedElementChanged;
                }
            }
        }

        private void Unsubscribe(IEnumerable items)
        {
            if (items != null)
            {
                foreach (T element in items)
                {
                    element.PropertyChanged -= ContainedElementChanged;
                }
            }
        }

        private void ContainedElementChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is cast to T; it is this handler's subscription on collection items that
            // makes it an element.
            var extendedArg = new PropertyChangedEventArgsExtension<T>((T) sender, e);
            OnPropertyChanged(extendedArg);
        }
    }

    public class PropertyChangedEventArgsExtension<T> : PropertyChangedEventArgs where T: INotifyPropertyChanged
    {
        /// <summary>
        /// Keeps the original property name and adds the item that raised it.
        /// </summary>
        public PropertyChangedEventArgsExtension(T eventSource, PropertyChangedEventArgs eventArgs) : base(eventArgs.PropertyName)
        {
            EventSource = eventSource;
        }
        
        public T EventSource { get; private set; }
    }
}
