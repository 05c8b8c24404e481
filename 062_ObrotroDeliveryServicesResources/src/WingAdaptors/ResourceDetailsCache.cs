/*
 * Stores one derived value per resource id and recomputes it when the resource's sequence number
 * changes. GetOrCreateDetail looks up the id and creates the entry on first sight. If the stored
 * version differs from the current one, the creator runs again and the new entry replaces the old
 * one.
 */
using System;
using System.Collections.Concurrent;
using com.obrotro.wing.core;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class ResourceDetailsCache<TValue> : IResourceDetailsCache<TValue>
    {
        public TValue GetOrCreateDetail(Resource resource, Func<Resource, TValue> valueCreator)
        {
            var iconUri = resource.GetId();
            // Resources without a sequence number all get the version long.MinValue, so their
            // value is computed once and reused until a numbered version appears.
            var version = resource.GetSequenceNumber() ?? long.MinValue;
            var cacheEntry = cacheEntries.GetOrAdd(
                iconUri,
                _ => new CacheEntry(version, valueCreator(resource)));

            if (cacheEntry.Version != version)
            {
                cacheEntry = new CacheEntry(version, valueCreator(resource));
                cacheEntries[iconUri] = cacheEntry;
            }

            return cacheEntry.Value;
        }

        private readonly ConcurrentDictionary<string, CacheEntry> cacheEntries =
            new ConcurrentDictionary<string, CacheEntry>();

        /// <summary>
        /// Immutable pair, so replacing an entry swaps version and value together.
        /// </summary>
        private class CacheEntry
        {
            internal CacheEntry(long version, TValue value)
            {
                this.version = version;
                this.value = value;
            }

            internal long Version
            {
                get { return version; }
            }

            internal TValue Value
            {
                get { return value; }
            }

            private readonly long version;
            private readonly TValue value;
        }
    }
}
