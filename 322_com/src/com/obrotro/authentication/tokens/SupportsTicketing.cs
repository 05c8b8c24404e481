namespace com.obrotro.authentication.tokens {

	/*
	 * Interface provided for tokens that support tickets as an authentication mechanism to backend servers.
	 *Typically these are tokens that are supported by the FMA access methods.
	 * @since 2.6.0
	 */
	public interface SupportsTicketing {

		/*
		 * @return true if tickets should be used for servers supporting them
		 * if the token object itself doesn't support ticketing (like cqUserToken etc.)
		 * then it should return false since ticketing can't be used
		 * 
		 * @since 2.6.0
		 */
		bool UsesTicketing {
			// Tokens that cannot carry tickets must return false here, whatever the server
			// supports.
			get;
		}

	}
}
