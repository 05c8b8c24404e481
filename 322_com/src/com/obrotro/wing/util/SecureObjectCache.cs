using System;
using System.Collections.Generic;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// The secure object cache maps between random string identifiers and .Net objects that can not be
    /// exposed outside the server - for example X509Certificate objects.
    /// All methods are threadsafe.
    /// </summary>
    public sealed class SecureObjectCache
    {
        /// <summary>
        /// Creates a new SecureObjectCache.
        /// </summary>
        /// <param name="idByteLength">The number of random bytes used to build the IDs for objects.</param>
        public SecureObjectCache(int idByteLength)
        {
            // Longer ids give more random bytes, making guessing harder and collisions in
            // GenerateId rarer.
            this.idByteLength = idByteLength;
        }

        /// <summary>
        /// Store an object in the cache and assign it an identifier,
        /// or if already stored, retrieve the existing identifier that refers to it.
        /// <para/>
        /// You may want to associate the identifier with session state, or only release it to IDs that have been
        /// authenticated. This class treats the IDs as random garbage, <em>please</em> use as
        /// much care when handling as you would a session cookie.
        /// <para/>
        /// Also, make sure to remove objects when you are done!
        /// </summary>
        /// <param name="obj">The object to store in the cache - must not be null</param>
        /// <returns>An ID for the object just stored</returns>
        /// <exception cref="ArgumentNullException">If <code>obj</code> is null</exception>
        public string put(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // One write lock covers lookup and insert so two callers storing the same object both
            // get the same id.
            using (LockingHelpers.WriteLocker locker = new LockingHelpers.WriteLocker(cacheLock))
            {
                locker.EnterWriteLock();
                // Keyed by the object's own Equals and GetHashCode, so equal objects share one id.
                string id = objectToId.GetOrDefault(obj);
                if (id == null)
                {
                    id = GenerateId();
                    objectToId[obj] = id;
                    idToObject[id] = obj;
                }
                return id;
            }
        }

        /// <summary>
        /// Lookup an object in the cache.
        /// </summary>
        /// <param name="id">The ID of an object previously stored here - not null</param>
        /// <returns>The stored object for that ID, or null if the ID is invalid</returns>
        public object get(string id)
        {
            using (LockingHelpers.ReadLocker locker = new LockingHelpers.ReadLocker(cacheLock))
            {
                locker.EnterReadLock();
                // An unknown id yields null rather than throwing.
                object obj = idToObject.GetOrDefault(id);
                return obj;
            }
        }

        private string GenerateId()
        {
            string id;

            // keep trying random values until we find one that has not been used
            do
            {
                // Called only under the write lock in put, so no other thread can claim the same
                // id between the check and the insert.
                id = ObrotroCodec.encodeAtoP(RandomNumberGenerator.GetRandomBytes(idByteLength, false));
            } while (idToObject.ContainsKey(id));

            return id;
        }

        /// <summary>
        /// Both maps are updated together inside put; nothing here removes entries, so stored
        /// objects stay referenced for the cache's lifetime.
        /// </summary>
        private readonly Dictionary<object, string> objectToId = new Dictionary<object, string>();
        private readonly Dictionary<string, object> idToObject = new Dictionary<string, object>();
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        private readonly int idByteLength;
    }
}
