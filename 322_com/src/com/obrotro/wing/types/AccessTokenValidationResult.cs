using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Indicates the result of validating an access token.
  /// </summary>
  /// <see>AccessTokenValidator.validateAccessToken</see>
  public sealed class AccessTokenValidationResult
  {
    /// <summary>Result indicating the token is valid and usable </summary>
    public static readonly AccessTokenValidationResult SUCCESS = 
      new AccessTokenValidationResult("success", true);
    /// <summary>Result indicating the token is valid, but the user is in the expiry period </summary>
    public static readonly AccessTokenValidationResult SUCCESS_IN_EXPIRY_PERIOD = 
      new AccessTokenValidationResult("success-in-expiry-period", true);
    /// <summary>Result indicating the token is invalid </summary>
    public static readonly AccessTokenValidationResult FAILED = 
      new AccessTokenValidationResult("failed", false);
    /// <summary>Result indicating the token is invalid because no user is licensed </summary>
    public static readonly AccessTokenValidationResult FAILED_NOT_LICENSED = 
      new AccessTokenValidationResult("failed-not-licensed", false);
    /// <summary>Result indicating the token is invalid because the password is expired </summary>
    public static readonly AccessTokenValidationResult FAILED_SECRET_EXPIRED = 
      new AccessTokenValidationResult("failed-secret-expired", false);
    /// <summary>Result indicating the token is invalid because the account is expired </summary>
    public static readonly AccessTokenValidationResult FAILED_ACCOUNT_EXPIRED = 
      new AccessTokenValidationResult("failed-account-expired", false);
    /// <summary>Result indicating the token is invalid because the account is locked out </summary>
    public static readonly AccessTokenValidationResult FAILED_ACCOUNT_LOCKED_OUT =
      new AccessTokenValidationResult("failed-account-locked-out", false);
    /// <summary>Result indicating the token is invalid because the account is disabled </summary>
    public static readonly AccessTokenValidationResult FAILED_ACCOUNT_DISABLED =
      new AccessTokenValidationResult("failed-account-disabled", false);
    /// <summary>Result indicating the token is invalid because the account has a restriction </summary>
    public static readonly AccessTokenValidationResult FAILED_OUTSIDE_LOGIN_HOURS = new AccessTokenValidationResult("failed-outside-login-hours", false);

    /// <summary>
    /// The constructor is private, so the static fields above are the only instances. Equals is not
    /// overridden, so results compare by reference.
    /// </summary>
    private readonly String name;

    /// <summary> Whether the result represents validation success </summary>
    public bool IsSuccess { get; private set; }

    /// <summary>
    /// IsSuccess is true only for SUCCESS and SUCCESS_IN_EXPIRY_PERIOD. Test IsSuccess, not
    /// equality with SUCCESS, to also accept the expiry period.
    /// </summary>
    private AccessTokenValidationResult(String name, bool isSuccess)
    {
      this.name = name;
      this.IsSuccess = isSuccess;
    }

    /// <summary>
    /// Returns the result's name.
    /// </summary>
    public override String ToString()
    {
      // Returns the hyphenated name, e.g. "failed-secret-expired". Nothing here parses it back.
      return this.name;
    }
  }
}
