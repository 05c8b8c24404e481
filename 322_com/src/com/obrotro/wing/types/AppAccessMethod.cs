using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Enumerates ways of accessing applications.
  /// </summary>
  public sealed class AppAccessMethod
  {
    /// <summary>Method indicating app streaming </summary>
    public static readonly AppAccessMethod STREAMING = new AppAccessMethod("Streaming");
    /// <summary>Method indicating a remote display </summary>
    public static readonly AppAccessMethod REMOTE = new AppAccessMethod("Remote");
    /// <summary>Method indicating a remote application </summary>
    public static readonly AppAccessMethod RDPREMOTEONLY = new AppAccessMethod("RDPOnly");

    private readonly String name;

    /// <summary>
    /// The constructor is private, so the three constants are the only instances.
    /// </summary>
    private AppAccessMethod(String name)
    {
      this.name = name;
    }

    /// <summary>
    /// Returns the access method's name.
    /// </summary>
    public override String ToString()
    {
      return this.name;
    }

    /// <summary>
    /// Converts the specified String value to an access method.
    /// </summary>
    /// <param name="str">the String value; may not be null</param>
    /// <returns> an access method or null if unrecognized</returns>
    public static AppAccessMethod fromString(String str)
    {
      // Matching uses Strings.EqualsIgnoreCase. The text for RDPREMOTEONLY is "RDPOnly", not the
      // field name.
      if (Strings.EqualsIgnoreCase(STREAMING.ToString(), str))
      {
        return STREAMING;
      }
      else if (Strings.EqualsIgnoreCase(REMOTE.ToString(), str))
      {
        return REMOTE;
      }
      else if (Strings.EqualsIgnoreCase(RDPREMOTEONLY.ToString(), str))
      {
        return RDPREMOTEONLY;
      }
      return null;
    }
  }
}
