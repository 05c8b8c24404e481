using System;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
  /// <summary>
  /// This exception is thrown by AccessTokenValidator.validateAccessToken() if the user
  /// token is valid and in an expiry period, but the user password has expired.  
  /// Information indicating whether the user can change the password is available from the 
  /// PasswordChanger object.
  /// </summary>
  public class PasswordExpiredException : AccessTokenInvalidException
  {
    public PasswordChanger changer;

    /// <summary>
    /// The result is always FAILED_SECRET_EXPIRED, so handlers for AccessTokenInvalidException also
    /// catch this.
    /// </summary>
    public PasswordExpiredException(string msg, AccessToken token, string sourceName,
      AccessTokenValidator validator, PasswordChanger changer, Exception cause)
      : base(msg, token, sourceName, validator, AccessTokenValidationResult.FAILED_SECRET_EXPIRED, cause)
    {
      // changer is stored as given and may be null. getPasswordChanger returns this same field.
      this.changer = changer;
    }

    public PasswordChanger getPasswordChanger()
    {
      return changer;
    }
  }
}
