using System;

namespace com.obrotro.wing
{
  /// <summary>
  /// This exception is thrown if a resource can't be launched since the Session Limit is reached
  /// </summary>
  public class SessionLimitExceededException : UnsupportedResourceOperationException
  {
    /// <summary>
    /// Passes a null resource id, so ResourceId is always null here.
    /// </summary>
    public SessionLimitExceededException(Exception cause)
      : base("Session Limit Exceeded", null, cause)
    {
    }
  }
}
