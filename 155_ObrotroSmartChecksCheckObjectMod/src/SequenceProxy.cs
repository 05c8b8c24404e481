/*
 * Wraps a SequencePropertyContainer so that callers can add, remove and clear items without
 * handling the container. The constructor replaces the container's value with an empty Sequence.
 * Every later change is made in place on that value and then followed by a RefreshValue call, so
 * the proxy keeps no copy of its own.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class SequenceProxy<T> : IEnumerable<T>
    {
        private SequencePropertyContainer<T> mPropertyContainer;

        public
            SequenceProxy(SequencePropertyContainer<T> propertyContainer)
        {
            mPropertyContainer = propertyContainer;
            mPropertyContainer.Value = new Sequence<T>();
        }

        public IEnumerator<T>
        GetEnumerator()
        {
            return ((IEnumerable<T>)mPropertyContainer.Value).GetEnumerator();
        }

        IEnumerator
        IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)mPropertyContainer.Value).GetEnumerator();
        }

        public void
        Add(T item)
        {
            // Nulls and items already present are skipped by the underlying sequence.
            mPropertyContainer.Value.Add(item);
            mPropertyContainer.RefreshValue();
        }

        public void
        Remove(T item)
        {
            mPropertyContainer.Value.Remove(item);
            mPropertyContainer.RefreshValue();
        }

        public void
        Clear()
        {
            mPropertyContainer.Value.Clear();
            mPropertyContainer.RefreshValue();
        }
    }
}
