using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Thread-safe cache whose entries expire after a period; expired entries read as absent.
    /// </summary>
    public class TimedCache<TKey, TValue>
    {
        private readonly TimeSpan defaultValidityPeriod;
        private readonly Dictionary<TKey, KeyValuePair<TValue, DateTime>> map = new Dictionary<TKey, KeyValuePair<TValue, DateTime>>();
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        public TimedCache(TimeSpan defaultValidityPeriod)
        {
            if (defaultValidityPeriod <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("defaultValidityPeriod");
            }
            this.defaultValidityPeriod = defaultValidityPeriod;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            DateTime now = SystemTime.Now;
            using (var readLocker = new LockingHelpers.ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                KeyValuePair<TValue, DateTime> entry;
                bool found = map.TryGetValue(key, out entry) && entry.Value > now;
                value = found ? entry.Key : default(TValue);
                return found;
            }
        }

        public void Set(TKey key, TValue value)
        {
            Set(key, value, defaultValidityPeriod);
        }

        public void Set(TKey key, TValue value, TimeSpan validityPeriod)
        {
            DateTime now = SystemTime.Now;
            using (var writeLocker = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                Purge(now);
                map[key] = new KeyValuePair<TValue, DateTime>(value, now + validityPeriod);
            }
        }

        public void Remove(TKey key)
        {
            DateTime now = SystemTime.Now;
            using (var writeLocker = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                Purge(now);
                map.Remove(key);
            }
        }

        /// <summary>
        /// Describes for traces when the key's entry expires, or that there is no live entry.
        /// </summary>
        public string GetExpiryTraceDescription(TKey key)
        {
            DateTime now = SystemTime.Now;
            using (var readLocker = new LockingHelpers.ReadLocker(readerWriterLock))
            {
                readLocker.EnterReadLock();
                KeyValuePair<TValue, DateTime> entry;
                return map.TryGetValue(key, out entry) && entry.Value > now
                    ? string.Format(CultureInfo.InvariantCulture, "expires {0:u}", entry.Value)
                    : "not cached";
            }
        }

        private void Purge(DateTime now)
        {
            foreach (TKey key in map.Where(pair => pair.Value.Value <= now).Select(pair => pair.Key).ToArray())
            {
                map.Remove(key);
            }
        }
    }
}
