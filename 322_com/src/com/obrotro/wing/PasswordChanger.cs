using com.obrotro.wing.types;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing {
	/*
	 * An interface for sources that support password changing.
     * Anything which wishes to act as a password changer should implement this interface.
	 * 
	 * @since 1.0.0
	 */
	public interface PasswordChanger{

		/*
		 * Attempts to change a user's password on the given token with the given new password.
		 * 
		 * @param token The token to use as authentication for the current session.
		 * @param oldPassword The user's current password.
		 * @param newPassword The new password for the user.
		 * @return a ChangePasswordResult for what was done.
		 * @throws a ResolvableException if the system knows how to fix the problem that led to the failure.
		 * If any other exception is thrown, the system will mark the farm as unusable and the user may have to revert to ui default authentication.
		 * 
		 * @since 1.5.0
		 */
		ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword);
	}
}
