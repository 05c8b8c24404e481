namespace com.obrotro.wing
{
  /// <summary>
  /// Environment keys usable by an EnvironmentAdaptor.  These are
  /// named for file and directory names associated with the TWI 
  /// installation. 
  /// </summary>
  public static class StaticEnvironmentAdaptorConst
  {
    /// <summary>Environment key which identifies the directory containing SSL Certificates. </summary>
    public static readonly string SSL_KEY_STORE = "SSLKeyStore";
    
    /// <summary>Environment key which identifies the directory containing DTD files. </summary>
    public static readonly string DTD = "DTD";

    /// <summary>Environment key which identifies the directory containing XML documents configuring the TWI. </summary>
    public static readonly string CONFIG = "Config";

    /// <summary>Environment key which identifies the directory containing miscellaneous related file. </summary>
    public static readonly string RESOURCE_FILES = "ResourceFiles";
  }
}
