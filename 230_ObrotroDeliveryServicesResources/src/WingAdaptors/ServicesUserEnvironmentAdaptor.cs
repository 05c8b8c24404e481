/*
 * Adapts the WING user environment to hold only a session cache. The session, client, user and
 * device state getters all return null. Committing is not supported, and IsCommitted always
 * reports false. Copies share one session cache dictionary, so an entry written through any copy
 * is visible through all of them.
 */
using System;
using System.Collections.Concurrent;

using com.obrotro.wing;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ServicesUserEnvironmentAdaptor : UserEnvironmentAdaptor
    {
        private readonly ConcurrentDictionary<string, object> sessionCache;

        public ServicesUserEnvironmentAdaptor()
        {
            this.sessionCache = new ConcurrentDictionary<string, object>();
        }

        /// <summary>
        /// Used only by Copy, so the new adaptor uses the same dictionary instance rather than a
        /// copy.
        /// </summary>
        private ServicesUserEnvironmentAdaptor(ConcurrentDictionary<string, object> sessionCache)
        {
            this.sessionCache = sessionCache;
        }

        public ConcurrentDictionary<string, object> getSessionCache()
        {
            return this.sessionCache;
        }

        public ConcurrentDictionary<string, object> getSessionState()
        {
            return null;
        }

        public ConcurrentDictionary<string, object> getClientSessionState()
        {
            return null;
        }

        public ConcurrentDictionary<string, object> getUserState()
        {
            return null;
        }

        public ConcurrentDictionary<string, object> getDeviceState()
        {
            return null;
        }

        public void CommitState()
        {
            // Always throws InvalidOperationException, so callers must not commit state through
            // this adaptor.
            throw new InvalidOperationException("ServicesUserEnvironmentAdaptor commitState not supported");
        }

        public bool IsCommitted()
        {
            return false;
        }

        public void Destroy()
        {
        }

        public UserEnvironmentAdaptor Copy()
        {
            return new ServicesUserEnvironmentAdaptor(this.sessionCache);
        }
    }
}
