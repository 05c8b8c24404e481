/*
 * Holds the numeric Refs of Reference objects as an ordered set, so an activate or deactivate list
 * records links by number rather than by object. Null references are ignored, and a Ref already
 * present is not added twice.
 */
using System.Collections.Generic;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class RefSequence : SequenceBase<int>
    {

        public void 
        Add(Reference reference)
        {
            if (reference != null)
            {
                mSequence.Add(reference.Ref);
            }
        }

        public void 
        Remove(Reference reference)
        {
            if (reference != null)
            {
                mSequence.Remove(reference.Ref);
            }
        }

        public void 
        Clear()
        {
            mSequence.Clear();
        }
    }
}
