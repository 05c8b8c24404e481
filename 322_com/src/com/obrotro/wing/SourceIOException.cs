using System;

namespace com.obrotro.wing
{
  /// <summary>
  /// This exception wraps an exception sent by an adaptor in order
  /// to indicate some condition has occurred preventing the requested
  /// operation from succeeding.  
  /// </summary>
  public class SourceIOException : Exception
  {
    /// <summary>
    /// Base of both RetryRequiredException (retry) and SourceUnavailableException (do not retry),
    /// so check for those first.
    /// </summary>
    public SourceIOException(string msg, Exception cause)
      : base(msg, cause)
    {
    }

    /// <summary>
    /// Uses a fixed generic message. Use the other constructor when the cause needs describing.
    /// </summary>
    public SourceIOException(string msg)
      : base(msg)
    {
    }

    public SourceIOException(Exception cause)
      : base("Source IO Exception", cause)
    {
    }
  }
}
