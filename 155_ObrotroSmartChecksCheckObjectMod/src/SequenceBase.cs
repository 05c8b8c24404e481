/*
 * Keeps items in insertion order with no duplicates and lets callers enumerate them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public abstract class SequenceBase<T> : IEnumerable<T>
    {


        protected KeyedCollectionImpl mSequence = new KeyedCollectionImpl();

        /// <summary>
        /// Each item is its own key, so the collection works as an ordered set with lookup by
        /// value.
        /// </summary>
        protected class KeyedCollectionImpl : KeyedCollection<T, T>
        {
            public 
            void 
            Add(T item)
            {
                // Skipping nulls and existing items matters, because KeyedCollection throws on a
                // duplicate key.
                if ((object)item != null && !(base.Contains(item)))
                {
                    base.Add(item);
                }
            }

            protected override T 
            GetKeyForItem(T item)
            {
                return item;
            }
        }


        IEnumerator<T>
        IEnumerable<T>.GetEnumerator()
        {
            return mSequence.GetEnumerator();
        }

        System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        {
            return (mSequence.GetEnumerator());
        }
    }
}
