using com.obrotro.wing.util;

namespace com.obrotro.wing
{
    /// <summary>
    /// Section and value names of ICA launch files, and the values they take.
    /// </summary>
    public static class ICAConstants
    {
        /// <summary>The application's own section, whatever the application is called.</summary>
        public const string SECTION_APPLICATION = "Application";
        public const string SECTION_APPSERVERS = "ApplicationServers";
        public const string SECTION_ENCODING = "Encoding";
        public const string SECTION_WFCLIENT = "WFClient";

        public const string VALNAME_INPUTENCODING = "InputEncoding";
        public const string VALNAME_LONG_COMMAND_LINE = "LongCommandLine";
        public const string VALNAME_DESIRED_COLOR = "DesiredColor";
        public const string VALNAME_ENCRYPTION_SESSION_LEVEL = "EncryptionLevelSession";
        public const string VALNAME_AUDIO_BANDWIDTH_LIMIT = "AudioBandwidthLimit";
        public const string VALNAME_CLIENT_AUDIO = "ClientAudio";
        public const string VALNAME_SPECIAL_FOLDER_REDIRECTION = "SpecialFolderRedirection";
        public const string VALNAME_VIRTUAL_COM_PORT = "VirtualCOMPortEmulation";
        public const string VALNAME_COM_ALLOWED = "COMAllowed";
        public const string VALNAME_CPM_ALLOWED = "CPMAllowed";
        public const string VALNAME_VSL_ALLOWED = "VSLAllowed";
        public const string VALNAME_TWI_DISABLE_SESSION_SHARING = "TWIDisableSessionSharing";
        public const string VALNAME_ENABLE_SESSION_SHARING = "EnableSessionSharing";

        public const string VALNAME_TITLE = "Title";
        public const string VALNAME_LAUNCHER = "Launcher";
        public const string VALNAME_TRANSACTION_ID = "TransactionId";
        public const string VALNAME_TRANSPORT_DRIVER = "TransportDriver";
        public const string VALNAME_ADDRESS = "Address";
        public const string VALNAME_INITIAL_PROGRAM = "InitialProgram";
        public const string VALNAME_CLIENT_NAME = "ClientName";
        public const string VALNAME_LAUNCH_REFERENCE = "LaunchReference";
        public const string VALNAME_AUTOLOGON_ALLOWED = "AutologonAllowed";
        public const string VALNAME_CONNECTION_BAR = "ConnectionBar";
        public const string VALNAME_TWI_MODE = "TWIMode";
        public const string VALNAME_RTWI_MODE = "RTWIMode";
        public const string VALNAME_CLIENT_HOSTED_APPS = "ClientHostedApps";
        public const string VALNAME_SESSIONSHARING_KEY = "SessionsharingKey";
        public const string VALNAME_DESKTOP_RESTART_ALLOWED = "DesktopRestartAllowed";
        public const string VALNAME_SCREEN_PERCENT = "ScreenPercent";
        public const string VALNAME_DESIRED_H_RES = "DesiredHRES";
        public const string VALNAME_DESIRED_V_RES = "DesiredVRES";
        public const string VALNAME_FONT_SMOOTHING_TYPE = "FontSmoothingType";
        public const string VALNAME_TRANSPARENT_KEY_PASSTHROUGH = "TransparentKeyPassthrough";
        public const string VALNAME_TRANSPORT_RECONNECT_ENABLED = "TransportReconnectEnabled";
        public const string VALNAME_SSL_ENABLE = "SSLEnable";
        public const string VALNAME_SSL_PROXY_HOST = "SSLProxyHost";
        public const string VALNAME_SSL_CIPHERS = "SSLCiphers";
        public const string VALNAME_SECURE_CHANNEL_PROTOCOL = "SecureChannelProtocol";
        public const string VALNAME_BROWSER_PROTOCOL = "BrowserProtocol";
        public const string VALNAME_HTTP_BROWSER_ADDRESS = "HttpBrowserAddress";
        public const string VALNAME_CGP_SECURITY_TICKET = "CGPSecurityTicket";
        public const string VALNAME_CGP_ADDRESS = "CGPAddress";
        public const string VALNAME_WEB_SOCKET_PORT = "WebSocketPort";
        public const string VALNAME_HDX_OVER_UDP = "HDXoverUDP";
        public const string VALNAME_UDP_CGP_PORT = "UDPCGPAddress";
        public const string VALNAME_UDP_DTLS_PORT = "UDPDTLSAddress";
        public const string VALNAME_UDP_ICA_PORT = "UDPICAAddress";
        public const string VALNAME_UDP_WEBSOCKET_PORT = "UDPWebSocketAddress";
        public const string VALNAME_PROXY_TYPE = "ProxyType";
        public const string VALNAME_PROXY_HOST = "ProxyHost";
        public const string VALNAME_PROXY_AUTO_CONFIG_URL = "ProxyAutoConfigURL";
        public const string VALNAME_ICA_SOCKS_PROTOCOL_VERSION = "ICASOCKSProtocolVersion";
        public const string VALNAME_ICA_SOCKS_PROXY_HOST = "ICASOCKSProxyHost";
        public const string VALNAME_ICA_SOCKS_PROXY_PORT_NUMBER = "ICASOCKSProxyPortNumber";
        public const string VALNAME_USE_LOCAL_USER_AND_PASSWORD = "UseLocalUserAndPassword";
        public const string VALNAME_SSPI_ENABLED = "SSPIEnable";
        public const string VALNAME_DISABLE_CTRL_ALT_DEL = "DisableCtrlAltDel";
        public const string VALNAME_USERNAME = "Username";
        public const string VALNAME_DOMAIN = "Domain";
        public const string VALNAME_PASSWORD = "Password";
        public const string VALNAME_CLEAR_PASSWORD = "ClearPassword";
        public const string VALNAME_LOGON_TICKET = "LogonTicket";
        public const string VALNAME_LOGON_TICKET_TYPE = "LogonTicketType";

        public const string VALUE_TRANSPORT_DRIVER_TCPIP = "TCP/IP";
        public const string VALUE_CONNECTION_BAR_ENABLED = "1";
        public const string VALUE_RESTART_ENABLED = "On";
        public const string VALUE_PREFERRED = "Preferred";
        /// <summary>The largest size, which the client takes as the whole screen.</summary>
        public const string VALUE_FULL_SCREEN = "4294967295";
        public const string VALUE_BROWSER_PROTOCOL_HTTPONTCP = "HTTPonTCP";
        /// <summary>An address that no browser request can use, so none is sent.</summary>
        public const string VALUE_HTTP_BROWSER_ADDRESS_DISABLE = "!";
        public const string VALUE_SECURE_CHANNEL_CIPHER_ALL = "ALL";
        public const string VALUE_SECURE_CHANNEL_PROTOCOL_DETECT = "Detect";
        public const string VALUE_PROXY_AUTO = "Auto";
        public const string VALUE_PROXY_WPAD = "Wpad";
        public const string VALUE_PROXY_HTTPS = "Secure";
        public const string VALUE_PROXY_NONE = "None";
        public const string VALUE_PROXY_SOCKS = "Socks";
        public const string VALUE_PROXY_SCRIPT = "Script";
        /// <summary>0 leaves the SOCKS version to detection.</summary>
        public const string VALUE_ICA_SOCKS_PROTOCOL_VERSION = "0";

        public const string VALUE_ON = "On";
        public const string VALUE_OFF = "Off";

        /// <summary>AudioBandwidthLimit values.</summary>
        public const string VALUE_AUDIO_HIGH_QUALITY = "0";
        public const string VALUE_AUDIO_MEDIUM_QUALITY = "1";
        public const string VALUE_AUDIO_LOW_QUALITY = "2";

        /// <summary>Audio values passed in a launch's session key.</summary>
        public const string VALUE_SESSION_KEY_AUDIO_HIGH = "high";
        public const string VALUE_SESSION_KEY_AUDIO_MEDIUM = "medium";
        public const string VALUE_SESSION_KEY_AUDIO_LOW = "low";
        public const string VALUE_SESSION_KEY_AUDIO_OFF = "off";

        /// <summary>
        /// "On" or "1" gives true, "Off" or "0" gives false (case ignored); anything else gives null.
        /// </summary>
        public static bool? parseOnOff(string value)
        {
            if (value == null)
            {
                return null;
            }
            string trimmed = value.Trim();
            if (Strings.EqualsIgnoreCase(VALUE_ON, trimmed) || trimmed == "1")
            {
                return true;
            }
            if (Strings.EqualsIgnoreCase(VALUE_OFF, trimmed) || trimmed == "0")
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// "On" for true, "Off" for false, and the given default for no value: the inverse of parseOnOff.
        /// </summary>
        public static string boolToIcaConstant(bool? value, string defaultValue = null)
        {
            return value.HasValue ? (value.Value ? VALUE_ON : VALUE_OFF) : defaultValue;
        }
    }
}
