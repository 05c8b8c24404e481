namespace com.obrotro.wing.core {
	/// Determines which match will be returned for a search.  For example
	/// HAS_VALUE returns equality - so value key equals value fails
	/// HAS_VALUE_STARTING returns a .startsWith comparison
	public enum QueryOperator {
		/// <summary>
		/// Exact match; HAS_VALUE_STARTING matches on a prefix, and there is no contains match.
		/// </summary>
		HAS_VALUE,
		HAS_VALUE_STARTING,
		/// <summary>An attribute value that differs from the rule's value.</summary>
		HAS_VALUE_OTHER_THAN
		// No contains support
	}
}
