using System.Threading.Tasks;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing {

	/**
	 * An interface whose sole purpose is to abstract out the verification of a token.
	 * 
	 * @since 3.0.0
	 */
	public interface AccessTokenValidator {

		/**
		 * Attempts to verify a token's validity.
		 * Will return {@code true} if the token could be verified and is still valid.
		 * 
		 * @return AccessTokenValidity if the token is still valid and its expiration time.
		 * 
		 * @since 3.13.0
		 */
		AccessTokenValidity checkAccessTokenWithExpiry(AccessToken token);

		/**
		 * Async version of the above
		 *
		 * @param token the access token to verify.
		 * @return TaskSource of the AccessTokenValidity
		 */
		Task<AccessTokenValidity> checkAccessTokenWithExpiryAsync(AccessToken token);


		/**
		 * Attempts to verify a token's validity.
		 * Will return {@code true} if the token could be verified and is still valid.
		 * @param token the access token to verify.
		 * @return the AccessTokenValidity of the token.
		 *
		 * @since 4.0.0
		 */
		AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken token);

		/**
		 * Async version of the above
		 *
		 * @param token the access token to verify.
		 * @return TaskSource of the AccessTokenValidity
		 */
		Task<AccessTokenValidity> checkAccessTokenWithAccountInfoAsync(SIDBasedToken token);
	}
}
