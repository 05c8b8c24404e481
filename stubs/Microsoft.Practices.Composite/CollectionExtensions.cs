// Stand-in for the composite framework's collection helpers (no registry serves it): adds a sequence's
// items to a collection, one by one, so an observable collection announces each.
using System.Collections.Generic;

namespace Microsoft.Practices.Composite
{
    public static class CollectionExtensions
    {
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }

            return collection;
        }
    }
}
