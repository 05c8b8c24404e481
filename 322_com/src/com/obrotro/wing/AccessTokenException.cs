using System;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing
{
  /// <summary>
  /// Thrown when a user's access token can't be used with a source: carries the token concerned.
  /// </summary>
  public class AccessTokenException : Exception
  {
    public AccessTokenException(string msg, AccessToken token, Exception cause)
      : base(msg, cause)
    {
      this.Token = token;
    }

    public AccessToken Token { get; private set; }
  }
}
