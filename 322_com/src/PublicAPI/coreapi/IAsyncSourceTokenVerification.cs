using com.obrotro.authentication.tokens;

namespace PublicAPI.coreapi
{

	/*
	 * Implementation that provides the Async Source Token Verification feature per
	 * aggregator, since the intent is to provide individual settings enable/disable for
	 * users based on specific usecases.
	 *
	 * @since 3.10.0
	 */
	public interface IAsyncSourceTokenVerification
	{
		/*
		 * Does a Synchronous validation mechanism to see if the tokens are valid or not
		 * based on the aggregator implementation, if the Aggregator supports asynchronous
		 * implementation of Token validation, this mechanism is used, otherwise the aggregator
		 * based legacy sync token validation is used to provide backwards compatibility.
		 *
		 * @param token to be verified at all sources
		 * 
		 */
		bool ValidateToken(AccessToken token);

	}
}
