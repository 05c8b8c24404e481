using System.Threading.Tasks;
using System;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core {

	/**
	 * An object that can retrieve lists of resources.
	 * 
	 * @since 1.0.0
	 */
	public interface IProvider: IDisposable {

		/**
		 * Performs a search of content governed by the specified query.
		 * 
		 * This <b>must</b> be repeatable, but need not necessarily return identical results each time it is performed.
		 * 
		 * If the user has no resources found heir query, <i>and</i> the query finished with no errors, it <b>must</b> return an empty list.
		 * If the lookup did not succeed, it <i>may</i> return null instead.
		 * 
		 * @param query the query to use when searching for resources (i.e. which resources to retrieve).
		 * @param env a UserEnvironmentAdaptor tha may be needed by certain providers (like those that can perform transforms)
		 * @return {@code null} or an unmodifiable list of 
		 */
		Task<QueryResult> findResourcesAsync(Query query, Context env);
        /// <summary>
        /// Blocking form of findResourcesAsync, with the same rules for null and empty results.
        /// </summary>
        QueryResult findResources(Query query, Context env);
	}
}
