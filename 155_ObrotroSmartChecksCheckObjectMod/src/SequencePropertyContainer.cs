/*
 * Converts a Sequence property between its typed form and a raw form that depends on how many
 * items it holds.
 */
using System;
using System.Linq;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public class SequencePropertyContainer<T> : CISObject.PropertyContainer<Sequence<T>>
    {
        protected override
        object
        ValidateAndConvertToRawValue(ref Sequence<T> value)
        {
            object raw = null;

            if (value != null)
            {
                // Example: a one-item sequence becomes that item on its own, two or more items
                // stay a sequence, and an empty or null one, such as the one a new SequenceProxy
                // installs, becomes null.
                if (value.Count() == 1)
                {
                    raw = value.First();
                }
                else if (0 < value.Count())
                {
                    raw = value;
                }
            }
            return raw;
        }

        protected override
        Sequence<T>
        ValidateAndConvertToValue(object value)
        {
            Sequence<T> proposedValue = null;

            if ((value != null) && typeof(System.Collections.Generic.IEnumerable<T>).IsAssignableFrom(value.GetType()) && (0 < ((System.Collections.Generic.IEnumerable<T>)value).Count()))
            {
                Sequence<T> newValue = new Sequence<T>();
                foreach (var item in (value as System.Collections.Generic.IEnumerable<T>))
                {
                    newValue.Add(item);
                }

                // Only input with at least two distinct items is accepted; [a, a] collapses to one
                // item and gives null, as an empty or single-item input does.
                if (1 < newValue.Count())
                {
                    proposedValue = newValue;
                }
            }
            return proposedValue;
        }
    }
}
