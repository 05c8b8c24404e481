using System;
using System.Collections.Concurrent;
using com.obrotro.wing.util;

namespace PublicAPI.Utilities
{
    /// <summary>
    /// The generic base class that is based on the ConcurrentDictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TTag">The type of the tag (i.e. validity object).</typeparam>
    /// <typeparam name="TData">The type of the data.</typeparam>
    public class WeakSynchronizedValidityCache<TKey, TTag, TData> : SynchronizedValidityCache<TKey, TTag, TData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WeakSynchronizedValidityCache{TKey, TTag, TData}"/> class.
        /// </summary>
        public WeakSynchronizedValidityCache()
        {
        }
    }

    /// <summary>
    /// The generic base class that is based on the ConcurrentDictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TTag">The type of the tag (i.e. validity object).</typeparam>
    /// <typeparam name="TData">The type of the data.</typeparam>
    public class SynchronizedValidityCache<TKey, TTag, TData> : IValidityCache<TKey, TTag, TData>
    {
        /// <summary>
        /// The wrapped store.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, Entry<TTag, TData>> wrapped;

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizedValidityCache{TKey, TTag, TData}"/> class.
        /// </summary>
        public SynchronizedValidityCache()
        {
            // One entry per key, pairing a tag with its data; storing a new tag for a key replaces
            // the old entry rather than keeping both.
            this.wrapped = new ConcurrentDictionary<TKey, Entry<TTag, TData>>();
        }

        /// <summary>
        /// Sets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The Key</param>
        /// <param name="tag">The tag (i.e. validity object) of the object store for the given key</param>
        /// <returns>The Data</returns>
        public TData this[TKey key, TTag tag]
        {
            get
            {
                TData data;
                // A missing key and a tag mismatch both give default(TData), which cannot be told
                // apart from a stored default.
                TryGet(key, tag, out data);
                return data;
            }

            set
            {
                // Stores unconditionally, replacing any entry for the key whatever its tag.
                this.wrapped[key] = new Entry<TTag, TData>(tag, value);
            }
        }

        /// <summary>
        /// Gets the Data for the key and tag if present, or otherwise caculates
        /// the data using the factory, and stores the calculated value.
        /// </summary>
        /// <param name="key">The Key</param>
        /// <param name="validityTag">The VObject</param>
        /// <param name="factory">A function that will generate the data</param>
        /// <returns>The Data</returns>
        public TData GetOrAdd(TKey key, TTag validityTag, Func<TData> factory)
        {
            TData data;

            // Check in the cache first
            // Don't use literal  lock {} here, because we need early abort, but 
            // want it scoped to the cache not the surrounding hashmap!
            if (!TryGet(key, validityTag, out data))
            {
                // Lookup and store are not one atomic step: two callers that miss together both
                // run the factory and the later write wins, so the factory must tolerate running
                // more than once.
                data = factory();
                // A default result is cached like any other; if the factory throws, nothing is
                // stored and the previous entry stays.
                this.wrapped[key] = new Entry<TTag, TData>(validityTag, data);
            }

            return data;
        }

        /// <summary>
        /// Gets the Data for the key and tag if present, or otherwise caculates
        /// the data using the factory, and stores the calculated value.
        /// </summary>
        /// <param name="key">The Key</param>
        /// <param name="validityTag">The VObject</param>
        /// <param name="factory">A function which creates a task, which will generate the data. Only generated if the data is not in the cache.</param>
        /// <returns>A task which will complete with the Data</returns>
        public async System.Threading.Tasks.Task<TData> GetOrAdd(TKey key, TTag validityTag, Func<System.Threading.Tasks.Task<TData>> factory)
        {
            TData data;

            // Check in the cache first
            // Don't use literal  lock {} here, because we need early abort, but 
            // want it scoped to the cache not the surrounding hashmap!
            if (!TryGet(key, validityTag, out data))
            {
                // While awaiting, another caller may store a newer tag for this key; the write
                // below then overwrites it with the tag this call was given.
                data = await factory();
                this.wrapped[key] = new Entry<TTag, TData>(validityTag, data);
            }

            return data;
        }

        /// <summary>
        /// Attempts to fetch a value from the wrapped cache and checks whether it is still valid
        /// </summary>
        /// <param name="key">The Key</param>
        /// <param name="validityTag">The VObject</param>
        /// <param name="data">On return, the Data object if the key was in the cache and is still valid</param>
        /// <returns>True if the key was in the cache and valid</returns>
        private bool TryGet(TKey key, TTag validityTag, out TData data)
        {
            Entry<TTag, TData> foundEntry;
            // Static Equals: two null tags match, null never matches non-null, and otherwise the
            // tag's own Equals decides, e.g. version 3 matches only 3.
            var isFound = this.wrapped.TryGetValue(key, out foundEntry) &&
                    Equals(validityTag, foundEntry.ValidityTag);

            // A stale entry is left in the store until the next write for the key replaces it.
            data = isFound ? foundEntry.Data : default(TData);
            
            return isFound;
        }

        /// <summary>
        /// Attempts to fetch a value from the wrapped cache without checking against the validity tag
        /// </summary>
        /// <param name="key">The key to use</param>
        /// <returns>On return, the data object associated with the key</returns>
        public TData TryGetWithoutTag(TKey key)
        {
            Entry<TTag, TData> foundEntry;
            // Returns the data even when its tag is stale; only a missing key gives default.
            var isFound = this.wrapped.TryGetValue(key, out foundEntry);

            return isFound ? foundEntry.Data : default(TData);
        }
    }
}
