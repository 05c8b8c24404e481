using System;

namespace com.obrotro.wing
{
  /// <summary>
  /// Indicates the source or resource is unavailable, so there is no
  /// use in retrying the operation.
  /// </summary>
  public class SourceUnavailableException : SourceIOException
  {
    /// <summary>
    /// Unlike RetryRequiredException, this tells the caller not to retry.
    /// </summary>
    public SourceUnavailableException(String message)
      : base(message)
    {
    }

    public SourceUnavailableException(String message, Exception cause)
      : base(message, cause)
    {
    }
  }
}
