/*
 * Wraps a RefSequencePropertyContainer so that callers can add, remove and clear references
 * without handling the container. The constructor replaces the container's value with an empty
 * RefSequence. Every later change is made in place on that value and is followed by a RefreshValue
 * call on the container.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class RefSequenceProxy : IEnumerable<Reference>
    {
        private RefSequencePropertyContainer mPropertyContainer;

        public 
        RefSequenceProxy(RefSequencePropertyContainer propertyContainer)
        { 
            mPropertyContainer = propertyContainer;
            mPropertyContainer.Value = new RefSequence();
        }

        public IEnumerator<Reference>
        GetEnumerator()
        {
            return ((IEnumerable<Reference>)mPropertyContainer.Value).GetEnumerator();
        }

        IEnumerator
        IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<Reference>)mPropertyContainer.Value).GetEnumerator();
        }

        public void
        Add(Reference item)
        {
            mPropertyContainer.Value.Add(item);
            // Add goes through RefSequence, so only the reference's Ref is stored, and a null
            // reference changes nothing.
            mPropertyContainer.RefreshValue();
        }

        public void
        Remove(Reference item)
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
