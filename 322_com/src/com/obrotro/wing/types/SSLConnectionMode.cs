namespace com.obrotro.wing.types
{
  /// <summary>
  /// The secure channel a client is asked to use: a protocol and a cipher suite set, each null
  /// when the client may choose (detect any).
  /// </summary>
  public class SSLConnectionMode
  {
    public SSLConnectionMode(SSLProtocol protocol, CipherSuite cipherSuite)
    {
      this.Protocol = protocol;
      this.CipherSuite = cipherSuite;
    }

    public SSLProtocol Protocol { get; private set; }

    public CipherSuite CipherSuite { get; private set; }
  }
}
