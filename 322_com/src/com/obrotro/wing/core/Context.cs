using System.Collections.Concurrent;
using System.Security.Principal;

namespace com.obrotro.wing.core {
	using types;
	using config;
	using authentication.tokens;
	using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    /// A Context represents an aggregator instance lifecycle and a "hook" on which information
    /// gathered by various providers can be hung for other providers to then use.
    public interface Context {

		/// <summary>
		/// The token used when no per-source token applies.
		/// </summary>
		AccessToken getDefaultAccessToken();

		/// <summary>
		/// Gives the access token to use for the named source.
		/// </summary>
		AccessToken getAccessToken(string sourceName);

		string GetAggregationGroup(string sourceName);

	    /// <summary>
	    /// Tells whether the named source is a backup farm.
	    /// </summary>
	    bool IsBackupFarm(string sourceName);

		AccessConditions AccessConditions{get;set;}

		GenericIdentity UserIdentity{get;}

		/// <summary>
		/// The signed-in user's claims.
		/// </summary>
		IClaimsPrincipal ClaimsPrincipal { get; }

		DeviceInfo ClientDeviceInfo{get;set;}

		AccessPrefs AccessPrefs{get;}

		UserEnvironmentAdaptor UserEnvironment{get;}
	
        /// Returns one of the global caches available with the context
        /// This cache will remain with the context for the user's session for store controllers
        /// or for the instance of the controller on launch (which may be a minute or so or during
        /// which a user may see multiple icons but then not see any icons)
        /// @since 3.7.0
        /// @param type
        /// @return
        ConcurrentDictionary<string, object> getCache(CacheType type);
        /// <summary>
        /// A cache for the current operation only.
        /// </summary>
        ConcurrentDictionary<string, object> OperationCache{get;}

        /// A cache created by each screen based on currently implemented caching design within mobile fetchapp or
        /// on basis of each source type in store client based on multi-farm-ness for static icon caching
        /// Descendent Of Session Cache which is global wrt lifetime OperationCache and scopped
        /// to a single front end controller...
        /// @since 3.7.0

        ConcurrentDictionary<string, object> ScreenCache{get;}

        /// This is used to store temperary information during an aggregation call, AbstractAggregator or
        /// AggregatorDelegate will read the Context.ScopeInfo at the start and push information
        /// using this property for each service or folder based on AggregationGroup
        /// @since 3.10.0
        /// @param type
        /// @return
        string ScopeInfo {get;set;}

        /// <summary>
        /// Gives an independent copy of the context.
        /// </summary>
        Context Copy();
	}
}
