/*
 * Exposes add, remove and clear on the ordered, duplicate-free list that SequenceBase keeps, for
 * any item type.
 */
using System.Collections.Generic;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class Sequence<T> : SequenceBase<T>
    {
        public void
        Add(T item)
        {
            mSequence.Add(item);
        }

        public void
        Remove(T item)
        {
            mSequence.Remove(item);
        }

        public void
        Clear()
        {
            mSequence.Clear();
        }
    }

}
