using System.Collections;
using System.Collections.Generic;
using System.Web;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.StoreProxy.Models
{
    /// <summary>
    /// Cache of resources goes in the State object so that it can be updated later.
    /// </summary>
    [System.Serializable()]
    public class StoreProxyState
    {
        /// <summary>
        /// Keyed and valued by whatever callers store; Hashtable is not thread-safe, so concurrent
        /// writes within one session need outside locking.
        /// </summary>
        public Hashtable SessionsMap;

        /// <summary>
        /// Session specific state to be shared between User facing views and receiver controller.
        /// </summary>
        public Dictionary<string, CachedResourceInfo> ResourcesCache { get; set; }

        public bool IsSubscriptionEnabled { get; set; }

        public List<string> IcaLogonTickets { get; set; }

        /// <summary>
        /// Returns the same instance for the whole session, creating it on first use with an empty
        /// ticket list so callers can add without a null check.
        /// </summary>
        public static StoreProxyState GetResourcesProxyState(HttpContextBase HttpContext)
        {
            if (HttpContext.Session[CTXS_RESOURCES_PROXY_STATE] == null)
            {
                // Only IcaLogonTickets is initialised here; SessionsMap and ResourcesCache stay
                // null until a caller assigns them.
                StoreProxyState state = new StoreProxyState() { IcaLogonTickets = new List<string>() };
                HttpContext.Session[CTXS_RESOURCES_PROXY_STATE] = state;
            }

            return (StoreProxyState)HttpContext.Session[CTXS_RESOURCES_PROXY_STATE];
        }

        public Dictionary<string, IcaFileCacheEntry> IcaFileCache = new Dictionary<string, IcaFileCacheEntry>();

        public const string IcaFileExtension = ".ica";
        /// <summary>
        /// Changing this key orphans state already stored in live sessions under the old name.
        /// </summary>
        private static readonly string CTXS_RESOURCES_PROXY_STATE = "CtxsResourcesProxyState";
    }
}
