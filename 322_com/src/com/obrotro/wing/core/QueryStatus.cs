/*
 * Query behaviours; NOT_APPLICABLE is set to -1, so FULL is 0.
 */
namespace com.obrotro.wing.core {
	/// Describes query behaviours.
	public enum QueryStatus {
		NOT_APPLICABLE = -1,
		FULL,
		PARTIAL_PERSISTENT,
		PARTIAL_TEMPORARY
	}
}
