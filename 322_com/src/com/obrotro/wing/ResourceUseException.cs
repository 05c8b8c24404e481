using System;

namespace com.obrotro.wing
{
  ///<summary>  
  ///  This exception is thrown when a launch request for a resource fails. 
  ///  Note that this exception can also be thrown when a launch is disallowed by the policy configured on the platform.
  ///</summary>
  ///<remarks> 
  /// If a web interface needs to distinguish the actual cause of the underlying failure, the following exceptions can also thrown:
  ///  UnsupportedResourceOperationException
  ///  ResourceUnavailableException
  ///</remarks>
  public class ResourceUseException : Exception
  {
    public string ResourceId
    {
      get;
      private set;
    }

    /// <summary>
    /// Base of the launch-failure exceptions, so catch blocks for subclasses must come first.
    /// ResourceId can be null: SessionLimitExceededException passes none.
    /// </summary>
    public ResourceUseException(string msg, string resourceId, Exception cause)
      : base(msg, cause)
    {
      this.ResourceId = resourceId;
    }

    public ResourceUseException(string msg, string resourceId)
      : this(msg, resourceId, null)
    {
    }
  }
}
