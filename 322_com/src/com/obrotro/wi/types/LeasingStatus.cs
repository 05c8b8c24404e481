using com.obrotro.wing.util;

namespace com.obrotro.wi.types {
	/**
  * The status of the STA leasing for a resource store source
  */
	public enum LeasingStatus {
		/// <summary>
		/// Leasing state of a store source.
		/// </summary>
		Working,
		Leasing,
		Failed,
		PendingFailed
	}
}
