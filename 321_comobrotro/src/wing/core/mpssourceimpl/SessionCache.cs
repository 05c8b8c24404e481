using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace com.obrotro.wing.core.mpssourceimpl
{
    // access is heavily read focused, so we use a ReaderWriterLockSlim implementation rather than a simple lock
    internal class SessionCache
    {
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Null means nothing is cached; a non-null set is returned by getSessions only when
        /// hasActiveSessions is true.
        /// </summary>
        private AppSet sessions;
        private bool hasActiveSessions = false;

        /// <summary>
        /// sessions setter
        /// </summary>
        /// <param name="newSessions"></param>
        /// <param name="includesActive"></param>
        public void setSessions(AppSet newSessions, bool includesActive)
        {
            using (var cacheLocker = new LockingHelpers.WriteLocker(cacheLock))
            {
                cacheLocker.EnterWriteLock();
                // A null set always clears the active flag, so hasSessions(true) cannot report
                // active sessions with nothing stored.
                if (newSessions == null)
                {
                    sessions = null;
                    hasActiveSessions = false;
                    return;
                }

                sessions = newSessions;
                hasActiveSessions = includesActive;
            }
        }

        /// <summary>
        /// check if this class holds any sessions
        /// </summary>
        /// <param name="active"></param>
        /// <returns></returns>
        public bool hasSessions(bool active)
        {
            using (var cacheLocker = new LockingHelpers.ReadLocker(cacheLock))
            {
                cacheLocker.EnterReadLock();
                // With active true both a stored set and the active flag are needed; with false
                // any stored set counts.
                bool result = active ? sessions != null && hasActiveSessions : sessions != null;
                return result;
            }
        }

        /// <summary>
        /// get the session data if it is available
        /// </summary>
        /// <param name="active"></param>
        /// <returns></returns>
        public AppSet getSessions(bool active)
        {
            using (var cacheLocker = new LockingHelpers.ReadLocker(cacheLock))
            {
                cacheLocker.EnterReadLock();
                // Returns null whenever active is false, even if a set is stored, so only requests
                // for active sessions get data back.
                AppSet retVal = active && hasActiveSessions ? sessions : null;
                return retVal;
            }
        }
    }
}
