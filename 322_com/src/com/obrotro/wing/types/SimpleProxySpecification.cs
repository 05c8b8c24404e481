namespace com.obrotro.wing.types
{
  /// <summary>
  /// A proxy given by its type alone (none, auto, client, script...).
  /// </summary>
  public sealed class SimpleProxySpecification : ProxySpecification
  {
    public SimpleProxySpecification(ProxyType proxyType)
    {
      this.ProxyType = proxyType;
    }

    public ProxyType ProxyType { get; private set; }
  }
}
