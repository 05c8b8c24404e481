using System;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
  /// <summary>
  /// Thrown when a source finds an access token invalid: carries the token, the source that
  /// checked it, the validator to retry with and the validation result.
  /// </summary>
  public class AccessTokenInvalidException : AccessTokenException
  {
    public AccessTokenInvalidException(string msg, AccessToken token, string sourceName,
      AccessTokenValidator validator, AccessTokenValidationResult code, Exception cause)
      : base(msg, token, cause)
    {
      this.SourceName = sourceName;
      this.Validator = validator;
      this.ValidationResult = code;
    }

    public string SourceName { get; private set; }

    public AccessTokenValidator Validator { get; private set; }

    public AccessTokenValidationResult ValidationResult { get; private set; }

    /// <summary>The validation result: why the token was found invalid.</summary>
    public AccessTokenValidationResult getReason()
    {
      return this.ValidationResult;
    }
  }
}
