using System;
using System.Collections.Generic;
using System.Threading;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Simple thread-safe dictionary implementation that can be used in conjunction
    /// with DotNet 3.5.  Is based on the System.Collections.Concurrent.ConcurrentDictionary,
    /// methods like AddOrUpdate and <see cref="TryRemove"/> are specific to .NET 4.0
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class ConcurrentDictionary35<TKey, TValue> where TValue : class
    {
        private readonly Dictionary<TKey,TValue> dictionary;
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();

        public ConcurrentDictionary35()
            : this(new Dictionary<TKey, TValue>())
        {
        }

        public ConcurrentDictionary35(Dictionary<TKey, TValue> dictionary)
        {
            this.dictionary = dictionary;
        }

        #region Try methods

        /// <summary>
        /// Determines if a key is present inside the dictionary
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool ContainsKey(TKey key)
        {
            if(object.Equals(key, null)) 
                throw new ArgumentNullException("key");

            bool keyExists = PerformWithinReadLock(()=>dictionary.ContainsKey(key));
            return keyExists;
        }
        
        /// <summary>
        /// Attempts to retrieve the value for a given key in the dictionary
        /// </summary>
        /// <param name="key">the key to look-up</param>
        /// <param name="value">output paramater populated with the value held by the dictionary at the given key</param>
        /// <returns>true if the key was found and values was populated</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if(object.Equals(key, null)) 
                throw new ArgumentNullException("key");

            using (var readLocker = new LockingHelpers.ReadLocker(cacheLock))
            {
                readLocker.EnterReadLock();
                bool success = dictionary.TryGetValue(key, out value);
                return success;
            }
        }

        #endregion
        
        #region Indexers

        public TValue this[TKey key]
        {
            get
            {
                if(object.Equals(key, null)) 
                    throw new ArgumentNullException("key");

                TValue value;
                if(!TryGetValue(key, out value))
                    throw new KeyNotFoundException(key.ToString());
                
                return value;
            }
            set
            {
                if (object.Equals(key, null))
                    throw new ArgumentNullException("key");

                PerformWithinWriteLock(
                    () =>
                        {
                            TValue newValue;
                            dictionary[key] = newValue = value;
                            return newValue;
                        });
            }
        }

        #endregion

        #region Add methods

        public TValue GetOrAdd(TKey key, TValue value)
        {
            return GetOrAdd(key, _ => value);
        }

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> creator)
        {
            if (creator == null)
                throw new ArgumentNullException("creator");

            TValue value;
            if (TryGetValue(key, out value)) return value;

            var newValue = creator(key);
            return PerformWithinWriteLock(() => _GetOrAdd(key, newValue));
        }

        /// <summary>
        /// Adds a key and value to the bottom of the dictionary
        /// - will propogate any exceptions raised by the internal dictionary if the key already exists
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(TKey key, TValue value)
        {
            if (object.Equals(key, null)) 
                throw new ArgumentNullException("key");

            PerformWithinWriteLock(() => _Add(key, value));
        }

        /// <summary>
        /// Adds a key and value to the bottom of the dictionary
        /// - will fail if the key exists
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryAdd(TKey key ,TValue value)
        {
            bool success = !ContainsKey(key) && PerformWithinWriteLock(() => _TryAdd(key, value));

            return success;
        }

        #endregion

        #region Update methods

        public bool TryUpdate(TKey key, TValue value, TValue comparisonValue)
        {
            if (object.Equals(key, null)) 
                throw new ArgumentNullException("key");

            TValue currentValue;
            if(!TryGetValue(key, out currentValue) || !currentValue.Equals(comparisonValue))
                return false;

            bool success = PerformWithinWriteLock(() => _TryUpdate(key, value, comparisonValue));

            return success;
        }
        #endregion

        #region Remove methods

        public bool Remove(TKey key)
        {
            if(object.Equals(key, null)) 
                throw new ArgumentNullException("key");
            
            bool success = PerformWithinWriteLock(() => dictionary.Remove(key));
            
            return success;
        }

        public bool TryRemove(TKey key) 
        {
            if(object.Equals(key, null)) 
                throw new ArgumentNullException("key");

            bool success = ContainsKey(key) && Remove(key);
            
            return success;
        }

        #endregion

        #region Core inner methods (private)

        private TValue _GetOrAdd(TKey key, TValue newValue)
        {
            TValue value;
            if(!dictionary.TryGetValue(key, out value))
            {
                value = newValue;
                dictionary[key] = value;
            }
            return value;
        }

        /// <summary>
        /// Internal 'Add' method - incapsulates the inner dictionary method
        /// and allows us to perform this write within a write-lock
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void _Add(TKey key, TValue value)
        {
            dictionary.Add(key, value);
        }

        /// <summary>
        /// Internal 'TryAdd' method - incapsulates the inner dictionary method
        /// and allows us to perform this write within a write-lock.
        /// Will not throw an exception if the key exists
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        bool _TryAdd(TKey key, TValue value)
        {
            if(dictionary.ContainsKey(key))
                return false;

            dictionary.Add(key, value);

            return true;
        }

        /// <summary>
        /// Internal 'TryUpdate' method - incapsulates the inner dictionary method
        /// and allows us to perform this write within a write-lock.
        /// Will fail if the comparison value does not equal the existing value
        /// at the given key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="comparisonValue"></param>
        /// <returns></returns>
        bool _TryUpdate(TKey key, TValue value, TValue comparisonValue)
        {
            TValue currentValue;
            if(!dictionary.TryGetValue(key, out currentValue) || !currentValue.Equals(comparisonValue))
                return false;

            dictionary[key] = value;

            return true;
        }

        #endregion

        #region Helpers

        private T PerformWithinReadLock<T>(Func<T> action)
        {
            using (var readLocker = new LockingHelpers.ReadLocker(cacheLock))
            {
                readLocker.EnterReadLock();
                return action();
            }
        }
        
        private T PerformWithinWriteLock<T>(Func<T> action)
        {
            using (var writeLocker = new LockingHelpers.WriteLocker(cacheLock))
            {
                writeLocker.EnterWriteLock();
                return action();
            }
        }

        private void PerformWithinWriteLock(Action action)
        {
            using (var writeLocker = new LockingHelpers.WriteLocker(cacheLock))
            {
                writeLocker.EnterWriteLock();
                action();
            }
        }

        #endregion
    }
}
