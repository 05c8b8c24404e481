namespace com.obrotro.authentication.tokens {
	/*
	 * Simple token that encapsulates a single user-name and a single password.
	 * Any token that has a password for a user
	 * 
	 * @since 1.6.0
	 */
	public interface PasswordBasedToken: AccessToken, SupportsTicketing {
		
		/*
		 * @return The password for this user.
		 * 
		 * @since 1.6.0
		 */
		string Password {get;}

		/*
		 * @return true if the user's stored password has expired, else false.
		 * If the password has expired, a connection attempt with the encoded credentials is likely to fail.
		 * 
		 * @since 2.6.0
		 */
		bool HasPasswordExpired {get;}
		
		/*
		 * Worker that marks the password have having expired and then sends the credentials to the
		 * server to allow it to mark the password as having expired too.
		 * 
		 * @since 2.6.0
		 */
		void ExpirePassword();
		
	}
}
