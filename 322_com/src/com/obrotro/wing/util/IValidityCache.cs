namespace com.obrotro.wing.util {

	/**
	 * Represents a cache of items under a key.
	 * 
	 * @sicne 3.2.0
	 */
	public interface IValidityCache<in TKey, in TTag, TData> {

		/**
		 * @param key
		 * @return the matching value if a key exists or null otherwise.
		 * 
		 * @since 3.2.0
		 */
		TData this[TKey key, TTag validityTag] {get;set;}

        /**
         * @param key
         * @param validityTag used to discriminate against the validity of objects in the cache
         * @param factory a factory that create a new value iff the key requested did not have a value in the cache.
         * will always use the key of the first asked for value.
         * @return the matching value, created value or null if an exception occurs while creating a value.
         *
         * @since 3.2.0
         */
        TData GetOrAdd(TKey key, TTag validityTag, System.Func<TData> factory);

        /**
         * Trys to get without tag if available tests for equality
         * @param key
         * @return the matching value if a key exists or null otherwise.
         * 
         * @since 3.6.0
         */
        TData TryGetWithoutTag(TKey key);
	}
}
