using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public class TimedSet<T>
    {
        private readonly TimeSpan validityPeriod;
        private readonly Dictionary<T, DateTime> map = new Dictionary<T, DateTime>(); 
        
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        public TimedSet(TimeSpan validityPeriod)
        {
            if(validityPeriod <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("validityPeriod");
            }
            this.validityPeriod = validityPeriod;
        }

        public bool Contains(T item)
        {
            DateTime now = SystemTime.Now;
            using (var readLocker = new LockingHelpers.ReadLocker(readerWriterLock))
            {
                // Not contained if it's not there, or it's there and expired
                readLocker.EnterReadLock();
                DateTime expiry;
                bool contains = map.TryGetValue(item, out expiry) && expiry > now;
                return contains;
            }
        }

        public void Add(T item)
        {
            DateTime now = SystemTime.Now;
            using (var writeLocker = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                Purge(now);
                map[item] = now + validityPeriod;
            }
        }

        public void Remove(T item)
        {
            DateTime now = SystemTime.Now;
            using (var writeLocker = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                Purge(now);
                map.Remove(item);
            }
        }

        public void ReduceTimeout(TimeSpan delay)
        {
            DateTime now = SystemTime.Now;
            DateTime maxExpiry = now + delay;

            using (var writeLocker = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                writeLocker.EnterWriteLock();
                var affected = map.Where(pair => pair.Value > maxExpiry).Select(p => p.Key).ToArray();
                foreach (T key in affected)
                {
                    map[key] = maxExpiry;
                }
                Purge(now);
            }
        }

        private void Purge(DateTime now)
        {
            // For simplicity, we purge expired items on each call, which is not efficient for very large numbers of items
            // in the set. If we wanted to use this class for large numbers of items, we could aggregate expiry
            // times into time buckets, and then purge each bucket once per period.
            var itemsToRemove = map.Where(pair => pair.Value <= now).Select(p => p.Key).ToArray();
            foreach (T item in itemsToRemove)
            {
                map.Remove(item);
            }
        }
	}
}
