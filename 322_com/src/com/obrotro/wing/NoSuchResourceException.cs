/*
 * Exception carrying a message, an inner cause and the id of the resource concerned, exposed
 * read-only as ResourceId.
 */
using System;

namespace com.obrotro.wing
{
  public class NoSuchResourceException : Exception
  {
    public string ResourceId
    {
      get;
      private set;
    }

    public NoSuchResourceException(string msg, string resourceId, Exception cause)
      : base(msg, cause)
    {
      this.ResourceId = resourceId;
    }
  }
}
