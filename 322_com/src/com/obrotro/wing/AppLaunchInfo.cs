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
      // Where and how the client connects, as the farm's address answer and the routing providers set it.

    public com.obrotro.authentication.tokens.AccessToken AccessToken { get { return (com.obrotro.authentication.tokens.AccessToken)this.getParameter("AccessToken"); } set { this.setParameter("AccessToken", value); } }
    public ServiceAddress ServerAddress { get { return (ServiceAddress)this.getParameter("ServerAddress"); } set { this.setParameter("ServerAddress", value); } }
    public bool CGPEnabled { get { return (this.getParameter("CGPEnabled") as bool?) ?? false; } set { this.setParameter("CGPEnabled", value); } }
    public ServiceAddress CGPAddress { get { return (ServiceAddress)this.getParameter("CGPAddress"); } set { this.setParameter("CGPAddress", value); } }
    public bool SSLEnabled { get { return (this.getParameter("SSLEnabled") as bool?) ?? false; } set { this.setParameter("SSLEnabled", value); } }
    public ServiceAddress SSLAddress { get { return (ServiceAddress)this.getParameter("SSLAddress"); } set { this.setParameter("SSLAddress", value); } }
    public SSLConnectionMode SSLConnectionMode { get { return (SSLConnectionMode)this.getParameter("SSLConnectionMode"); } set { this.setParameter("SSLConnectionMode", value); } }
    public UdpAddressPreference UdpAddressPreference { get { return (UdpAddressPreference)this.getParameter("UdpAddressPreference"); } set { this.setParameter("UdpAddressPreference", value); } }
    public ServiceAddress UdpServerAddress { get { return (ServiceAddress)this.getParameter("UdpServerAddress"); } set { this.setParameter("UdpServerAddress", value); } }
    public ServiceAddress UdpCGPAddress { get { return (ServiceAddress)this.getParameter("UdpCGPAddress"); } set { this.setParameter("UdpCGPAddress", value); } }
    public ServiceAddress UdpDTLSAddress { get { return (ServiceAddress)this.getParameter("UdpDTLSAddress"); } set { this.setParameter("UdpDTLSAddress", value); } }
    public ServiceAddress UdpWebSocketAddress { get { return (ServiceAddress)this.getParameter("UdpWebSocketAddress"); } set { this.setParameter("UdpWebSocketAddress", value); } }
    public bool RendezvousEnabled { get { return (this.getParameter("RendezvousEnabled") as bool?) ?? false; } set { this.setParameter("RendezvousEnabled", value); } }
    public string ZoneUid { get { return (string)this.getParameter("ZoneUid"); } set { this.setParameter("ZoneUid", value); } }
    public string ZoneName { get { return (string)this.getParameter("ZoneName"); } set { this.setParameter("ZoneName", value); } }
    public string ClientName { get { return (string)this.getParameter("ClientName"); } set { this.setParameter("ClientName", value); } }
    public bool? IncludeClientName { get { return (bool?)this.getParameter("IncludeClientName"); } set { this.setParameter("IncludeClientName", value); } }
    public bool? OverlayCredentialsWithTicket { get { return (bool?)this.getParameter("OverlayCredentialsWithTicket"); } set { this.setParameter("OverlayCredentialsWithTicket", value); } }
    public string NameOfSource { get { return (string)this.getParameter("NameOfSource"); } set { this.setParameter("NameOfSource", value); } }
    public bool IsDesktop { get { return (this.getParameter("IsDesktop") as bool?) ?? false; } set { this.setParameter("IsDesktop", value); } }
    public bool? IsDesktopRestartAllowed { get { return (bool?)this.getParameter("IsDesktopRestartAllowed"); } set { this.setParameter("IsDesktopRestartAllowed", value); } }
    public AppDisplaySize PublishedDisplaySize { get { return (AppDisplaySize)this.getParameter("PublishedDisplaySize"); } set { this.setParameter("PublishedDisplaySize", value); } }
    public string InternalServerAddress { get { return (string)this.getParameter("InternalServerAddress"); } set { this.setParameter("InternalServerAddress", value); } }
    public string WebSocketPort { get { return (string)this.getParameter("WebSocketPort"); } set { this.setParameter("WebSocketPort", value); } }
    public string VdaAuthInfo { get { return (string)this.getParameter("VdaAuthInfo"); } set { this.setParameter("VdaAuthInfo", value); } }
    public string SessionSharingKey { get { return (string)this.getParameter("SessionSharingKey"); } set { this.setParameter("SessionSharingKey", value); } }
    public string LaunchReference { get { return (string)this.getParameter("LaunchReference"); } set { this.setParameter("LaunchReference", value); } }
    public bool AppProtectionScreenCapture { get { return (this.getParameter("AppProtectionScreenCapture") as bool?) ?? false; } set { this.setParameter("AppProtectionScreenCapture", value); } }
    public bool AppProtectionKeyLogging { get { return (this.getParameter("AppProtectionKeyLogging") as bool?) ?? false; } set { this.setParameter("AppProtectionKeyLogging", value); } }
    public bool IsProtected { get { return (this.getParameter("IsProtected") as bool?) ?? false; } set { this.setParameter("IsProtected", value); } }

    // How long the launch's requests to the farm took, in milliseconds.
    public long NameResolutionDuration { get { return (this.getParameter("NameResolutionDuration") as long?) ?? 0; } set { this.setParameter("NameResolutionDuration", value); } }
    public long TicketRequestDuration { get { return (this.getParameter("TicketRequestDuration") as long?) ?? 0; } set { this.setParameter("TicketRequestDuration", value); } }
    public ProxySpecification NetworkProxy { get { return (ProxySpecification)this.getParameter("NetworkProxy"); } set { this.setParameter("NetworkProxy", value); } }

    // The user's access preferences that a launch override carries into the launch.

    public AppDisplaySize DisplaySize { get { return (AppDisplaySize)this.getParameter("DisplaySize"); } set { this.setParameter("DisplaySize", value); } }
    public ClearTypeRemoting AllowFontSmoothing { get { return (ClearTypeRemoting)this.getParameter("AllowFontSmoothing"); } set { this.setParameter("AllowFontSmoothing", value); } }
    public BandwidthProfile BandwidthProfile { get { return (BandwidthProfile)this.getParameter("BandwidthProfile"); } set { this.setParameter("BandwidthProfile", value); } }
    public KeyPassthroughOption KeyPassthroughOption { get { return (KeyPassthroughOption)this.getParameter("KeyPassthroughOption"); } set { this.setParameter("KeyPassthroughOption", value); } }
    public System.Globalization.CultureInfo Locale { get { return (System.Globalization.CultureInfo)this.getParameter("Locale"); } set { this.setParameter("Locale", value); } }
    public bool? UseSmartCardAuth { get { return (bool?)this.getParameter("UseSmartCardAuth"); } set { this.setParameter("UseSmartCardAuth", value); } }
    public bool? UsePassthroughAuth { get { return (bool?)this.getParameter("UsePassthroughAuth"); } set { this.setParameter("UsePassthroughAuth", value); } }
    public bool? UseSSPIAuth { get { return (bool?)this.getParameter("UseSSPIAuth"); } set { this.setParameter("UseSSPIAuth", value); } }

    /// <summary>
    /// The settings two launches must share to run in one session: the source, the user, the
    /// colour depth, the encryption level and the audio.
    /// </summary>
    public string generateSessionSharingKey()
    {
      var account = this.AccessToken == null || this.AccessToken.AccountIdentity == null ? null : this.AccessToken.AccountIdentity.getAccount();
      return string.Join("|", this.NameOfSource, account, this.ColorDepth, this.EncryptionLevel,
        this.AudioQuality == null ? ICAConstants.VALUE_SESSION_KEY_AUDIO_OFF : this.AudioQuality.convertToSessionKey());
    }
  }
}
