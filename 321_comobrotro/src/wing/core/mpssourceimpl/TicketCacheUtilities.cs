using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using PublicAPI.Utilities;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.mpssourceimpl {

    /// <summary>
    /// Utilities for deriving (creating or reusing) a ticket cache for a MPSSourceImpl instance.
    /// </summary>
    public class TicketCacheUtilities {

        /// <summary>
        /// Returns null when there is no session state. Otherwise it returns one ticket cache per
        /// farm per access token, which lives as long as the session.
        /// </summary>
        public static TicketCache GetTicketCacheForSession(UserEnvironmentAdaptor userEnvAdaptor, string farmName, AccessToken accessToken) {
	        // Create a session cache key for this farm's ticket cache
	        string sessionKey = "Obrotro.MPSSource." + farmName + ".UserTicketCache";

	        ConcurrentDictionary<string, object> sessionCache = null;
	        try {
		        // Reading session state can throw InvalidOperationException when there is no
		        // session; that is handled the same as having none.
		        sessionCache = userEnvAdaptor.getSessionState();
	        } catch (InvalidOperationException) {
	        }
	        if (sessionCache == null) {
		        // No session, so no cache
		        return null;
	        }
	        IValidityCache<AccessToken, object, TicketCache> farmCache = null;
	        // The lock makes get-or-create of the per-farm cache atomic, so two requests in one
	        // session share a single farm cache.
	        lock (sessionCache) {
		        farmCache = sessionCache.GetOrDefault(sessionKey) as IValidityCache<AccessToken, object, TicketCache>;
		        if (farmCache == null) {
			        // Entries are weakly keyed by access token, so a token that is dropped doesn't
			        // keep its tickets alive.
			        farmCache = new WeakSynchronizedValidityCache<AccessToken, object, TicketCache>();
			        sessionCache[sessionKey] = farmCache;
		        }
	        }

	        // Now in this farm's cache, look for the cache associated to the access token
	        TicketCache cache = farmCache.GetOrAdd(accessToken, null, () => { return new TicketCache(); });

	        return cache;
        }

        public static TicketCache GetTicketCacheForOperation(Context context) {
	        // Simply create one per operation context, we can't cache any longer than this as the tickets could expire.
	        ConcurrentDictionary<string, object> contextCache = context.OperationCache;
	        if (contextCache == null) {
		        // No session, so no cache
		        return null;
	        }
	        object cacheObject;

	        // A stored entry that is not a TicketCache yields null here instead of a new cache.
	        if (contextCache.TryGetValue("TicketCacheForOperationKey", out cacheObject)) {
		        return cacheObject as TicketCache;
	        }

	        // Add a cache to the context for this operation
	        TicketCache cache = new TicketCache();
	        contextCache["TicketCacheForOperationKey"] = cache;
	        return cache;
        }
        

        /// <summary>
        /// Convert a list of tickets from the core met XMLClient format to the source framework format
        /// </summary>
        public static List<Ticket> ConvertToTicketsList(List<TicketData> tickets) {
            if (tickets == null) {
	            return new List<Ticket>();
            }
	        // A null input gives an empty list, never null.
	        return tickets.Select(ticketData => new Ticket {Tag = ticketData.Tag, Value = ticketData.Ticket, FarmName = ticketData.FarmName}).ToList();
        }

        /// <summary>
        /// Convert a list of tickets from the core met XMLClient format to NFuse protocol format
        /// </summary>
        public static NFuseProtocol.TTickets ConvertToNFuseTickets(List<TicketData> tickets) {
            // Unlike ConvertToTicketsList, this returns null for both null and empty input.
            if (tickets == null || tickets.Count == 0) {
                return null;
            }
	        var ticketarray = tickets.Select(t => new NFuseProtocol.TTicket {tag = t.Tag, Ticket = t.Ticket}).ToArray();
            var tickettype = new NFuseProtocol.TTickets {Ticket = ticketarray};
            return tickettype;
        }
    }
}
