using com.obrotro.wing.types;

namespace com.obrotro.wing
{
  /// <summary>
  /// The client settings of an application launch (display, encryption, sound, device mapping).
  /// </summary>
  public class AppLaunchInfo : CommonAppLaunchInfo
  {
    public ColorDepth ColorDepth
    {
      get { return (ColorDepth)this.getParameter("ColorDepth"); }
      set { this.setParameter("ColorDepth", value); }
    }

    public EncryptionLevel EncryptionLevel
    {
      get { return (EncryptionLevel)this.getParameter("EncryptionLevel"); }
      set { this.setParameter("EncryptionLevel", value); }
    }

    public AudioQuality AudioQuality
    {
      get { return (AudioQuality)this.getParameter("AudioQuality"); }
      set { this.setParameter("AudioQuality", value); }
    }

    public bool? SpecialFolderRedirectionEnabled
    {
      get { return (bool?)this.getParameter("SpecialFolderRedirectionEnabled"); }
      set { this.setParameter("SpecialFolderRedirectionEnabled", value); }
    }

    public bool? VirtualCOMPortEnabled
    {
      get { return (bool?)this.getParameter("VirtualCOMPortEnabled"); }
      set { this.setParameter("VirtualCOMPortEnabled", value); }
    }

    public bool? COMPortMappingEnabled
    {
      get { return (bool?)this.getParameter("COMPortMappingEnabled"); }
      set { this.setParameter("COMPortMappingEnabled", value); }
    }

    public bool? ClientPrinterPortMapping
    {
      get { return (bool?)this.getParameter("ClientPrinterPortMapping"); }
      set { this.setParameter("ClientPrinterPortMapping", value); }
    }

    public bool? ClientPrinterSpooling
    {
      get { return (bool?)this.getParameter("ClientPrinterSpooling"); }
      set { this.setParameter("ClientPrinterSpooling", value); }
    }
  }
}
