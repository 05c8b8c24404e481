using System.Threading.Tasks;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing {

	/**
	 * An interface facilitating the retrieval of a authentication token's SID information.
	 * 
	 * @since 3.0.0
	 */
	public interface IdentityInfoRequester {

		/**
		 * @param nonSidToken A non Sid-based token.
		 * @return TaskSource of filled in SidBasedToken
		 * @throws if there is any failure in retrieval.
		 * 
		 * @since 3.0.0
		 */
		Task fillInUserIdentityInfo(SIDBasedToken token);
	}
}
