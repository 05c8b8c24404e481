/*
 * Links a group of entities, and possibly other references, under one number. The list starts with
 * the reference's own Ref from RefGenerator, followed by the Ref of the entity or reference it was
 * created from. More members can be added and removed, but Remove refuses to go below two
 * elements, so the initial link cannot be emptied out.
 */
using System;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class Reference : SequenceBase<int>
    {
        /// <summary>
        /// Two elements are the reference's own Ref plus one member.
        /// </summary>
        private const int MIN_ALLOWED_NUMBER_ELEMENTS = 2;


        public static Reference 
        CreateWithReference(Reference reference)
        {
            return (new Reference(reference));
        }

        public static Reference
        CreateWithEntity(Entity entity)
        {
            return (new Reference(entity));
        }

        private Reference(Entity entity) : base()
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // A new number is drawn for the reference itself and placed first, so the head of the
            // list names the link.
            Ref = RefGenerator.GetNextRef();
            mSequence.Add(Ref);
            mSequence.Add(entity.Ref);
        }

        private Reference(Reference reference) : base()
        {
            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }

            Ref = RefGenerator.GetNextRef();
            mSequence.Add(Ref);
            mSequence.Add(reference.Ref);
        }
   
        public void 
        Add(Entity entity)
        {
            if (entity != null) 
            {
                mSequence.Add(entity.Ref); 
            }
        }

        public void 
        Add(Reference reference)
        {
            // Passing the reference itself is ignored, since its own Ref already heads the list.
            if (reference != null && reference != this)
            {
                mSequence.Add(reference.Ref);
            }
        }

        public void 
        Remove(Entity entity)
        {
            if (entity != null)
            {
                int iREmoveRefIndex = mSequence.IndexOf(entity.Ref);
                if (0 <= iREmoveRefIndex)
                {
                    // Example: with [12, 5], removing entity 5 throws, while with [12, 5, 7] it
                    // leaves [12, 7]; an entity not in the list is silently ignored.
                    if (mSequence.Count == MIN_ALLOWED_NUMBER_ELEMENTS) 
                    { 
                        throw new InvalidOperationException(string.Format("Cannot remove a single remaining element '{0}'", entity.Ref));            
                    }
                    mSequence.RemoveAt(iREmoveRefIndex);
                }
            }
        }

        public void 
        Remove(Reference reference)
        {
            if (reference != null && reference != this)
            {
                int iREmoveRefIndex = mSequence.IndexOf(reference.Ref);
                if (0 <= iREmoveRefIndex)
                {
                    if (mSequence.Count == MIN_ALLOWED_NUMBER_ELEMENTS)
                    {
                        throw new InvalidOperationException(string.Format("Cannot remove a single remaining element '{0}'", reference.Ref));
                    }
                    mSequence.RemoveAt(iREmoveRefIndex);
                }
            }
        }

        internal int Ref { get; }
    }
}
