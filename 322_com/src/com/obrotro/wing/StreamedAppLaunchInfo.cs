/*
 * Typed view over the inherited parameter store for launching a streamed application: each
 * property reads or writes one key through getParameter and setParameter, so the properties hold
 * no state of their own. The ten key strings match the RADFile value names, such as ExtraCmdLine
 * and LicenseType. The constructor registers every key with a null value, and ToString reports
 * them by delegating to the base class.
 */
using System;
using com.obrotro.wing.types;

namespace com.obrotro.wing
{
  public sealed class StreamedAppLaunchInfo : CommonAppLaunchInfo
  {
    /// <summary>
    /// Key names passed to getParameter and setParameter; each one is used in the constructor and
    /// in its own property.
    /// </summary>
    private static readonly string key_extraCmdLine = "ExtraCmdLine";
    private static readonly string key_runSaferLevel = "RunSaferLevel";
    private static readonly string key_routing = "Routing";
    private static readonly string key_initialApp = "InitialApp";
    private static readonly string key_launchTicket = "LaunchTicket";
    private static readonly string key_packageLocation = "PackageLocation";
    private static readonly string key_userName = "UserName";
    private static readonly string key_domain = "Domain";
    private static readonly string key_domainType = "DomainType";
    private static readonly string key_licenseType = "LicenseType";

    /// <summary>
    /// Seeds all ten keys with null, so each key is present in parameters from construction even if
    /// its setter is never called.
    /// </summary>
    public StreamedAppLaunchInfo()
    {
      this.parameters[key_extraCmdLine] = null;
      this.parameters[key_runSaferLevel] = null;
      this.parameters[key_routing] = null;
      this.parameters[key_initialApp] = null;
      this.parameters[key_launchTicket] = null;
      this.parameters[key_packageLocation] = null;
      this.parameters[key_userName] = null;
      this.parameters[key_domain] = null;
      this.parameters[key_domainType] = null;
      this.parameters[key_licenseType] = null;
    }

    public string ExtraCmdLine
    {
      get
      {
        // A stored null, as seeded by the constructor, comes back as null through this string
        // cast.
        return (string)this.getParameter(key_extraCmdLine);
      }
      set
      {
        this.setParameter(key_extraCmdLine, value);
      }
    }

    public string RunSaferLevel
    {
      get
      {
        return (string)this.getParameter(key_runSaferLevel);
      }
      set
      {
        this.setParameter(key_runSaferLevel, value);
      }
    }

    public string Routing
    {
      get
      {
        return (string)this.getParameter(key_routing);
      }
      set
      {
        this.setParameter(key_routing, value);
      }
    }

    public string InitialApp
    {
      get
      {
        return (string)this.getParameter(key_initialApp);
      }
      set
      {
        this.setParameter(key_initialApp, value);
      }
    }

    public string LaunchTicket
    {
      get
      {
        return (string)this.getParameter(key_launchTicket);
      }
      set
      {
        this.setParameter(key_launchTicket, value);
      }
    }

    public string PackageLocation
    {
      get
      {
        return (string)this.getParameter(key_packageLocation);
      }
      set
      {
        this.setParameter(key_packageLocation, value);
      }
    }

    public string UserName
    {
      get
      {
        return (string)this.getParameter(key_userName);
      }
      set
      {
        this.setParameter(key_userName, value);
      }
    }

    public string Domain
    {
      get
      {
        return (string)this.getParameter(key_domain);
      }
      set
      {
        this.setParameter(key_domain, value);
      }
    }

    public string DomainType
    {
      get
      {
        return (string)this.getParameter(key_domainType);
      }
      set
      {
        this.setParameter(key_domainType, value);
      }
    }

    public StreamingLicenseType LicenseType
    {
      get
      {
        // The stored object is cast back to StreamingLicenseType, so a value of any other type
        // stored under this key makes the cast throw.
        return (StreamingLicenseType)this.getParameter(key_licenseType);
      }
      set
      {
        this.setParameter(key_licenseType, value);
      }
    }

    /// <summary>
    /// Concatenates the set keys and values into a string
    /// </summary>
    public override String ToString()
    {
      // Prefixes the type name and a newline so the base class text is labelled with this class.
      String str = "StreamedAppLaunchInfo\nDerived from " + base.ToString();
      return str;
    }
  }
}
