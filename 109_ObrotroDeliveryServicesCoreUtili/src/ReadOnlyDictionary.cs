using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// A read-only dictionary holding its own copy of the entries it is built from (keeping the
    /// source's key comparer), so later changes to the source do not show through.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary()
            : base(new Dictionary<TKey, TValue>())
        {
        }

        /// <summary>
        /// A null source gives an empty dictionary, as for a stored instance with no items.
        /// </summary>
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary == null ? new Dictionary<TKey, TValue>() : new Dictionary<TKey, TValue>(dictionary, ComparerOf(dictionary)))
        {
        }

        private static IEqualityComparer<TKey> ComparerOf(IDictionary<TKey, TValue> dictionary)
        {
            var own = dictionary as ReadOnlyDictionary<TKey, TValue>;
            var plain = (own != null ? own.Dictionary : dictionary) as Dictionary<TKey, TValue>;
            return plain != null ? plain.Comparer : null;
        }
    }
}
