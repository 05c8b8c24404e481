using System;

namespace com.obrotro.wing
{
  /// <summary>
  /// Thrown when a source needs the user's access token for a request and the context holds none:
  /// carries the source and the validator that can take a token for it.
  /// </summary>
  public class AccessTokenRequiredException : AccessTokenException
  {
    public AccessTokenRequiredException(string msg, string sourceName, AccessTokenValidator validator, Exception cause = null)
      : base(msg, null, cause)
    {
      this.SourceName = sourceName;
      this.Validator = validator;
    }

    public string SourceName { get; private set; }
    public AccessTokenValidator Validator { get; private set; }
  }
}
