namespace com.obrotro.wing.types
{
  /// <summary>
  /// A proxy of a type that needs an address (SOCKS or secure), with that address.
  /// </summary>
  public sealed class DirectProxySpecification : ProxySpecification
  {
    public DirectProxySpecification(ProxyType proxyType, ServiceAddress address)
    {
      this.ProxyType = proxyType;
      this.Address = address;
    }

    public ProxyType ProxyType { get; private set; }

    public ServiceAddress Address { get; private set; }
  }
}
