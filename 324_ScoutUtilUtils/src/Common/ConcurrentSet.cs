using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ScoutUtil.Utils.Common
{
    /// <summary>
    /// A thread-safe implementation of set.
    /// </summary>
    /// <typeparam name="TKey">The type of the elements in the set.</typeparam>
    public class ConcurrentSet<TKey>
    {
        /// <summary>
        /// Contains all the keys in the set. True value is used only as a placeholder.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, bool> dict;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public ConcurrentSet()
        {
            // Uses the default equality comparer for TKey.
            this.dict = new ConcurrentDictionary<TKey, bool>();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="comparer">Comparer to use for detecting equality.</param>
        public ConcurrentSet(IEqualityComparer<TKey> comparer)
        {
            // Supply a comparer such as StringComparer.OrdinalIgnoreCase to merge keys that differ
            // only in case.
            this.dict = new ConcurrentDictionary<TKey, bool>(comparer);
        }

        /// <summary>
        /// Adds an item to the set.
        /// </summary>
        /// <param name="key">The item to add to the set.</param>
        /// <returns>Returns false if the item already exists in the set; else true.</returns>
        public bool Add(TKey key)
        {
            // Atomic, so when threads race to add the same key only one of them gets true.
            return this.dict.TryAdd(key, true);
        }

        /// <summary>
        /// Checks if an item exists in the set.
        /// </summary>
        /// <param name="key">The item to check for existence.</param>
        /// <returns>True if the item exists, else false.</returns>
        public bool Contains(TKey key)
        {
            return this.dict.ContainsKey(key);
        }

        /// <summary>
        /// Removes the given item from the set.
        /// </summary>
        /// <param name="key">The item to remove.</param>
        /// <returns>True if the removal is successful, else false.</returns>
        public bool TryRemove(TKey key)
        {
            bool temp;
            return this.dict.TryRemove(key, out temp);
        }

        /// <summary>
        /// Returns an IEnumerable that contains all the keys in the set.
        /// </summary>
        /// <returns>A list containing all the keys in the set.</returns>
        public List<TKey> ToList()
        {
            // A snapshot copy: later changes to the set do not affect the list that is returned.
            return dict.Keys.ToList();
        }
    }
}
