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

    public ServiceAddress(IPv4Address address) : this(address.ToString())
    {
    }

    public string Host { get; private set; }

    public int Port { get; private set; }

    /// <summary>The address as text, in the form ToString gives.</summary>
    public string Address
    {
      get { return this.ToString(); }
    }

    public bool HasUnspecifiedPort
    {
      get { return this.Port == PORT_UNSPECIFIED; }
    }

    /// <summary>This address, or the same port on the given host when it names no host.</summary>
    public ServiceAddress EnsureHostSpecified(string host)
    {
      return this.Host == HOST_UNSPECIFIED ? new ServiceAddress(host, this.Port) : this;
    }

    /// <summary>This address, or the same host on the given port when it names no port.</summary>
    public ServiceAddress EnsurePortSpecified(int port)
    {
      return this.HasUnspecifiedPort ? new ServiceAddress(this.Host, port) : this;
    }

    public ServiceAddress EnsureHostAndPortSpecified(string host, int port)
    {
      return this.EnsureHostSpecified(host).EnsurePortSpecified(port);
    }

    /// <summary>The address as an ICA file writes it.</summary>
    public string toICAAddress()
    {
      return this.ToString();
    }

    /// <summary>The port alone when the host is the given one (which the client then takes as understood).</summary>
    public ServiceAddress UnspecifyHostIfMatching(string host)
    {
      return string.Equals(this.Host, host, StringComparison.OrdinalIgnoreCase) ? new ServiceAddress(this.Port) : this;
    }

    /// <summary>The host alone when the port is the default one.</summary>
    public ServiceAddress UnspecifyPortIfDefault(int defaultPort)
    {
      return this.Port == defaultPort ? new ServiceAddress(this.Host) : this;
    }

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
