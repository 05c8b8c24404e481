namespace com.obrotro.wing
{
  /// <summary>
  /// Constants indicating the TWI version.
  /// </summary>
  public class Version
  {
    /// <summary>TWI major version.  e.g., 1 in 1.2.3 </summary>
    public static readonly int MAJOR = 3;
    /// <summary>TWI minor version.  e.g., 2 in 1.2.3 </summary>
    public static readonly int MINOR = 4;
    /// <summary>TWI revision.  e.g., 3 in 1.2.3.4444 </summary>
    public static readonly long REVISION = 0;
    /// <summary>TWI vendor string. </summary>
    public static readonly string VENDOR = "Obrotro Systems Inc.";

    /// <summary>
    /// The class only holds static constants and is never instantiated. The values are static
    /// readonly rather than const, so other assemblies read them at run time instead of compiling
    /// them in.
    /// </summary>
    private Version()
    {
    }
  }
}
