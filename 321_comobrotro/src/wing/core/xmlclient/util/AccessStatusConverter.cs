/*
 * Maps status error ids carried by a TransactionStatusException onto AccessTokenValidationResult
 * values, and wraps those values in the matching access-token exception. convertToCode tests the
 * known ids in order and returns null for any id it does not list. convertToException builds on
 * that, so an unrecognised status yields a null exception that the caller has to handle.
 */
using System;

using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;

using AccessToken = com.obrotro.authentication.tokens.AccessToken;

namespace com.obrotro.wing.core.xmlclient.util
{
	/// <summary>
	/// Converts an access status from a return call into an object
	/// </summary>
	public static class AccessStatusConverter
	{
		/// <summary>
		/// Converts a TransactionStatusException into an
		/// AccessTokenValidationResult
		/// </summary>
		/// <param name="tse"></param>
		/// <returns></returns>
		public static AccessTokenValidationResult convertToCode(TransactionStatusException tse)
		{
			AccessTokenValidationResult code = null;

			if (tse.isEqual("CharlotteErrorAccountDisabled"))
			{
				code = AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED;
			}
			else if (tse.isEqual("CharlotteErrorAccountLockedOut"))
			{
				code = AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT;
			}
			else if (tse.isEqual("CharlotteErrorCredentialsExpired"))
			{
				code = AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED;
			}
			else if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
			{
				code = AccessTokenValidationResult.FAILED_SECRET_EXPIRED;
			}
			else if (tse.isEqual("CharlotteErrorInvalidLogonHours"))
			{
				code = AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS;
			}
			else if (tse.isEqual("CharlotteErrorBadCredentials"))
			{
				// Bad credentials and an unknown user both map to plain FAILED, so the result
				// cannot tell these two cases apart.
				code = AccessTokenValidationResult.FAILED;
			}
			else if (tse.isEqual("UserNotFound"))
			{
				code = AccessTokenValidationResult.FAILED;
			}

			return code;
		}

		public static AccessTokenException convertToException(
			TransactionStatusException tse,
			String msg,
			AccessToken token,
			String sourceName,
			AccessTokenValidator validator,
			PasswordChanger changer)
		{
			AccessTokenException atie = null;
			var code = convertToCode(tse);
			if (code != null)
			{
				// Reference comparison against the shared instance. Secret-expired is the only
				// code that produces a PasswordExpiredException carrying the PasswordChanger.
				// Every other recognised code becomes an AccessTokenInvalidException carrying the
				// validator and the code.
				if ((object)code == (object)AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
				{
					atie = new PasswordExpiredException(msg, token, sourceName, validator, changer, tse);
				}
				else
				{
					atie = new AccessTokenInvalidException(msg, token, sourceName, validator, code, tse);
				}
			}

			return atie;
		}
	}
}
