using System;

namespace com.obrotro.wing
{
  ///<summary>
  ///  This exception is thrown if the resource platform cannot support the launch 
  ///  the requested resource.
  ///</summary>
  public class UnsupportedResourceOperationException : ResourceUseException
  {
    /// <summary>
    /// Base of SessionLimitExceededException, so catch that first when the session limit needs its
    /// own handling.
    /// </summary>
    public UnsupportedResourceOperationException(string msg, string resourceId, Exception cause)
      : base(msg, resourceId, cause)
    {
    }
  }
}
