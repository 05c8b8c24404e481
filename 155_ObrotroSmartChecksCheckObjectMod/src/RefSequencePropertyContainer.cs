/*
 * Converts between a RefSequence and its stored form. When storing, a single reference is
 * unwrapped to that one Reference and a longer sequence is kept whole. When reading, a new
 * RefSequence is built from a sequence of more than one Reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class RefSequencePropertyContainer : CISObject.PropertyContainer<RefSequence>
    {
        protected override object ValidateAndConvertToRawValue(ref RefSequence value)
        {
            if (value != null)
            {
                if (1 == value.Count())
                {
                    return value.First();
                }
                if (1 < value.Count())
                {
                    return value;
                }
            }
            // A null or empty sequence is stored as null.
            return null;
        }

        protected override RefSequence ValidateAndConvertToValue(object value)
        {
            if (value != null && typeof(IEnumerable<Reference>).IsAssignableFrom(value.GetType()) && 0 < ((IEnumerable<Reference>)value).Count())
            {
                // Elements are copied into a fresh RefSequence, so later changes to the membership
                // of the caller's sequence don't reach the result.
                var result = new RefSequence();
                foreach (var v in (IEnumerable<Reference>)value)
                {
                    result.Add(v);
                }
                if (1 < result.Count())
                {
                    return result;
                }
            }
            return null;
        }
    }
}
