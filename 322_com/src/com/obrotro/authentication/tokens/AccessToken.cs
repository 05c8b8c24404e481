namespace com.obrotro.authentication.tokens {
	/*
	 * Interface representing a user's identity, typically via some token.
	 * 
	 * @since 1.0.0
	 */
	public interface AccessToken {

		/*
		 * @return string The UserIdentity as known to the system performing authentication.
		 * 
		 * @since 1.0.0
		 */
		string UserIdentity {get;}
		/// <summary>
		/// The user name without the domain or realm part.
		/// </summary>
		string ShortUserName{get;}

		/*
		 * @return AccountIdentity an accountIdentity instance for this api.
		 * 
		 * @since 2.4.0
		 */
		AccountIdentity AccountIdentity {get;}

		/*
		 * Removes any references to potentially sensitive data in memory.
		 * This can be used while a token is still in use in order to prevent lingering access.
		 * 
		 * @since 1.6.0
		 */
		void destroy();
	}
}
