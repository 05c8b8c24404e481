using System;

namespace com.obrotro.wing.types
{
  /// <summary>
  /// Encapsulates the information required to specify auto-config proxy settings.
  /// </summary>
  public sealed class AutoConfigProxySpecification : ProxySpecification
  {
    /// <summary>
    /// Constructs a new proxy specification with the given URL of the auto configuration file.
    /// </summary>
    public AutoConfigProxySpecification(string configURL)
    {
      // Null is rejected but an empty string is accepted. ConfigURL is never null, so GetHashCode
      // and Equals cannot throw.
      if (configURL == null)
      {
        throw new ArgumentException("Auto-config URL must be non-null");
      }
      this.ConfigURL = configURL;
    }

    /// <summary>
    /// Returns the URL of the  auto configuration file.
    /// </summary>
    public string ConfigURL
    {
      get;
      private set;
    }

    /// <summary>
    /// Returns the constant type for script-based auto configuration.
    /// </summary>
    public ProxyType ProxyType
    {
      get { return com.obrotro.wing.types.ProxyType.SCRIPT; }
    }

    public override int GetHashCode()
    {
      return this.ConfigURL.GetHashCode();
    }

    public override Boolean Equals(Object o)
    {
      AutoConfigProxySpecification a = o as AutoConfigProxySpecification;
      if (a == null)
      {
        return false;
      }
      // Ordinal, case-sensitive match, so URLs differing only in case are different
      // specifications.
      return this.ConfigURL == a.ConfigURL;
    }

    public override String ToString()
    {
      // Renders as the SCRIPT type name followed by the URL in parentheses.
      return ProxyType.SCRIPT.ToString() + "(" + this.ConfigURL + ")";
    }
  }
}
