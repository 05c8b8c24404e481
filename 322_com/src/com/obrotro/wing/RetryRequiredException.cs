using System;

namespace com.obrotro.wing
{
  /// <summary>
  /// This exception should be thrown when a temporary condition occurs that 
  /// requires the Web Interface to retry the operation.  
  /// </summary>
  public class RetryRequiredException : SourceIOException 
  {
    /// <summary>
    /// When set (e.g., non-zero), provides an estimate of how long
    /// (in milliseconds) until the condition is expected to pass.
    /// This is an optional setting.
    /// </summary>
    public int RetryDelayHint
    {
      get;
      set;
    }

    /// <summary>
    /// When set indicates the cause of retry operation
    /// </summary>
    public string RetryReason
    {
      get; set;
    }

    /// <summary>
    /// When set indicates the key for retry operation. Note this is a generic key defined by the TWI impl. It can used to 
    /// insert localized messages.
    /// </summary>
    public string RetryKey
    {
      get; set;
    }


    /// <summary>
    /// The delay hint starts at 0, meaning no estimate, and RetryReason and RetryKey start null.
    /// Handlers for SourceIOException also catch this, so test for it first when a retry must be
    /// told apart.
    /// </summary>
    public RetryRequiredException(Exception cause)
      : base("Retry required Exception", cause)
    {
      RetryDelayHint = 0;
    }
  }
}
