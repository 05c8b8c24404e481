using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.cachingprovider
{
	/// <summary>
	/// Caches query results per context cache, keyed by this instance's id, so two providers never
	/// share an entry.
	/// </summary>
	public class CachingProvider : ITransformer
	{
		private readonly IProvider source;
		private readonly CacheType cacheType;
		private string cacheId;
		private static int instance;

		public CachingProvider(IProvider provider, CacheType cacheType)
		{
			if (provider == null)
			{
				throw new ArgumentException("CachingProvider ctor: provider cannot be null");
			}
			if (cacheType == null)
			{
				throw new ArgumentException("CachingProvider ctor: cacheType cannot be null");
			}
			this.cacheType = cacheType;
			this.cacheId = GetNextInstanceId();
			this.source = provider;
		}

		/// <summary>
		/// Find all Resources that the user can access in all Delivery Farms listed in the configuration data.
		/// </summary>
		/// <param name="query">Details of the user request, including search terms.</param>
		/// <param name="env">Details of the user such as username etc.</param>
		/// <returns>List of Resources matching the request.</returns>
		public async Task<QueryResult> findResourcesAsync(Query query, Context env)
		{
			ConcurrentDictionary<Query, QueryResult> queryCache = getQueryCache(env);
			QueryResult queryResult;
			// The lookup is not locked: two concurrent misses both query the source and the last
			// write wins.
			queryCache.TryGetValue(query, out queryResult);
			PerfTimer.record("CacheProvider.findResources(Queried cache)");
			if (queryResult == null)
			{
				queryResult = await this.Source.findResourcesAsync(query, env);
				PerfTimer.record("CacheProvider.findResources(CACHE MISS - Search done)");
				// A copy of the query is stored as the key so later changes to the caller's query
				// cannot alter the cache entry.
				queryCache[new Query(query)] = queryResult;
				PerfTimer.record("CacheProvider.findResources(Cache updated)");
			}
			// Cached ResourceCollection contains the actual objects.  We must be sure not to return those
			// as myriad callers will modify the objects, e.g. by application of subscriptions.  Therefore we return a copy
			var result = queryResult.Resources.Select(r => new ResourceShield(r)).ToList(); // COR7.18 - faster .ToList()
			PerfTimer.record("CacheProvider.findResources(Done)");
			return new QueryResult(result, queryResult.Status);
		}

		/// <summary>
		/// Find all Resources that the user can access in all Delivery Farms listed in the configuration data.
		/// </summary>
		/// <param name="query">Details of the user request, including search terms.</param>
		/// <param name="env">Details of the user such as username etc.</param>
		/// <returns>List of Resources matching the request.</returns>
		public QueryResult findResources(Query query, Context env)
		{
			ConcurrentDictionary<Query, QueryResult> queryCache = getQueryCache(env);
			QueryResult queryResult;
			queryCache.TryGetValue(query, out queryResult);
			PerfTimer.record("CacheProvider.findResources(Queried cache)");
			if (queryResult == null)
			{
				queryResult = this.Source.findResources(query, env);
				PerfTimer.record("CacheProvider.findResources(CACHE MISS - Search done)");
				queryCache[new Query(query)] = queryResult;
				PerfTimer.record("CacheProvider.findResources(Cache updated)");
			}
			// Cached ResourceCollection contains the actual objects.  We must be sure not to return those
			// as myriad callers will modify the objects, e.g. by application of subscriptions.  Therefore we return a copy
			var result = queryResult.Resources.Select(r => new ResourceShield(r)).ToList(); // COR7.18 - faster .ToList()
			PerfTimer.record("CacheProvider.findResources(Done)");
			return new QueryResult(result, queryResult.Status);
		}

		private ConcurrentDictionary<Query, QueryResult> getQueryCache(Context env)
		{
			var caches = env.getCache(this.cacheType);
			// The cache for this instance is created on first use within the given cache type.
			var queryCache = (ConcurrentDictionary<Query, QueryResult>)caches.GetOrCreate(this.cacheId, () =>
				new ConcurrentDictionary<Query, QueryResult>()
				);
			return queryCache;
		}

		public IProvider Source
		{
			get
			{
				return source;
			}
		}

		private static String GetNextInstanceId()
		{
			// Interlocked makes ids unique across threads, for example "CACHING_PROVIDER_INSTANCE:
			// 1", then 2.
			return "CACHING_PROVIDER_INSTANCE: " + Interlocked.Increment(ref instance);
		}


		public void Dispose() { }

	}
}
