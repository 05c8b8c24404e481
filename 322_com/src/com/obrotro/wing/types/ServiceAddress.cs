using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// A service's network address: a host and a port, either of which may be left unspecified.
  /// </summary>
  public class ServiceAddress
  {
    /// <summary>The host of an address given only by its port.</summary>
    public const string HOST_UNSPECIFIED = null;

    /// <summary>The port of an address given only by its host.</summary>
    public const int PORT_UNSPECIFIED = -1;

    public ServiceAddress(string host) : this(host, PORT_UNSPECIFIED)
    {
    }

    public ServiceAddress(int port) : this(HOST_UNSPECIFIED, port)
    {
    }

    public ServiceAddress(string host, int port)
    {
      this.Host = host;
      this.Port = port;
    }

    public string Host { get; private set; }

    public int Port { get; private set; }

    /// <summary>
    /// "host:port", "host" or ":port", as the configuration writes service addresses.
    /// </summary>
    public override string ToString()
    {
      return this.Port == PORT_UNSPECIFIED ? this.Host : this.Host + ":" + this.Port;
    }

    public override bool Equals(object o)
    {
      var other = o as ServiceAddress;
      return other != null && other.Port == this.Port
             && string.Equals(other.Host, this.Host, StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
      return (this.Host == null ? 0 : this.Host.ToUpperInvariant().GetHashCode()) ^ this.Port;
    }
  }
}
