/*
 * A named string-keyed dictionary of arbitrary values; its constructors forward to the base ones
 * for an empty map, a capacity hint, or a copy of another dictionary.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class ObjectDictionary : Dictionary<string, object>
    {
        public ObjectDictionary()
        {
        }

        public ObjectDictionary(int initialCapacity)
            : base(initialCapacity)
        {
        }

        public ObjectDictionary(IDictionary<string, object> dictionary)
            : base(dictionary)
        {
        }
    }
}
