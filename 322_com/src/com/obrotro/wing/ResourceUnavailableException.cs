using System;

namespace com.obrotro.wing
{
  ///<summary>
  /// This exception is thrown if a resource can't be launched due to resource constraints, network or server failures
  ///</summary>
  public class ResourceUnavailableException : ResourceUseException
  {
    /// <summary>
    /// Derives from ResourceUseException, so catch it before that type to tell it apart from other
    /// launch failures.
    /// </summary>
    public ResourceUnavailableException(string msg, string resourceId, Exception cause)
      : base(msg, resourceId, cause)
    {
    }
  }
}
