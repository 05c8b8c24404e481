/*
 * Gathers the string and integer tokens of an XML protocol as named constants, grouped by a shared
 * name prefix and followed by the token's own spelling. Most are const, which the compiler copies
 * into every caller, so a changed value reaches only code that is rebuilt. The Encryption_ values
 * are static readonly fields instead, filled when the type is first used. ErrorResponsePacket uses
 * the ErrorId_ group as keys of its error table.
 */
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public class NFuseDtd
    {
        /// <summary>
        /// The protocol version 5.8, held as two separate integers.
        /// </summary>
        public const int     currentVersionMajor = 5;
        public const int     currentVersionMinor = 8;
        /// <summary>
        /// Address type tokens are lower-case words joined by hyphens, and "no-change" sits
        /// alongside the concrete forms.
        /// </summary>
        public const string  Addresstype_no_change = "no-change";
        public const string  Addresstype_dot = "dot";
        public const string  Addresstype_dns = "dns";
        public const string  Addresstype_dot_port = "dot-port";
        public const string  Addresstype_dns_port = "dns-port";
        public const string  Addresstype_port = "port";
        public const string  Addresstype_uri = "uri";
        /// <summary>
        /// Boolean settings here are the lower-case strings "true" and "false", not bool values;
        /// bool.ToString() gives "True", which would not match in an ordinal comparison.
        /// </summary>
        public const string  AppOnDesktop_value_true = "true";
        public const string  AppOnDesktop_value_false = "false";
        public const string  AppInStartmenu_value_true = "true";
        public const string  AppInStartmenu_value_false = "false";
        /// <summary>
        /// A single asterisk.
        /// </summary>
        public const string  CGPAddress_wildcard = "*";
        /// <summary>
        /// "all" is a token like the others in this group, and the same spelling recurs as
        /// DesiredDetails_all and ServerType_all.
        /// </summary>
        public const string  ClientType_ica30 = "ica30";
        public const string  ClientType_rade = "rade";
        public const string  ClientType_rdp = "rdp";
        public const string  ClientType_viewsoft = "viewsoft";
        public const string  ClientType_content = "content";
        public const string  ClientType_all = "all";
        /// <summary>
        /// EncryptionLevel.ToString() is not a compile-time constant, so these are static readonly:
        /// they cannot be used as switch case labels or attribute arguments, and their text is
        /// whatever that call returns.
        /// </summary>
        public static readonly string  Encryption_basic = EncryptionLevel.BASIC.ToString();
        public static readonly string  Encryption_rc5_login = EncryptionLevel.RC5_LOGIN.ToString();
        public static readonly string  Encryption_rc5_40 = EncryptionLevel.RC5_40.ToString();
        public static readonly string  Encryption_rc5_56 = EncryptionLevel.RC5_56.ToString();
        public static readonly string  Encryption_rc5_128 = EncryptionLevel.RC5_128.ToString();
        /// <summary>
        /// A literal, yet declared static readonly like its neighbours, so it cannot be a case
        /// label either.
        /// </summary>
        public static readonly string  Encryption_SSL = "SSL";
        /// <summary>
        /// Connection type tokens; only the tunnel token contains a hyphen.
        /// </summary>
        public const string  ConnectionType_tcp = "tcp";
        public const string  ConnectionType_ssl = "ssl";
        public const string  ConnectionType_socks = "socks";
        public const string  ConnectionType_http_tunnel = "http-tunnel";
        /// <summary>
        /// Credential type tokens are upper-case, unlike most tokens here, so "upn" would not match
        /// in an ordinal comparison.
        /// </summary>
        public const string  Credentials_type_upn = "UPN";
        public const string  Credentials_type_sam = "SAM";
        public const string  Credentials_type_sid = "SID";
        /// <summary>
        /// DataType_value_app and AppDataType_app both hold "app", so the string alone does not
        /// show which group it came from.
        /// </summary>
        public const string  DataType_value_app = "app";
        public const string  DataType_value_server = "server";
        public const string  AppDataType_app = "app";
        public const string  AppDataType_session = "session";
        public const string  DesktopAssignmentType_assigned = "assigned";
        public const string  DesktopAssignmentType_shared = "shared";
        public const string  DesktopAssignmentType_assign_on_first_use = "assign-on-first-use";
        /// <summary>
        /// Ten detail tokens, with "defaults" and "all" next to the specific items.
        /// </summary>
        public const string  DesiredDetails_defaults = "defaults";
        public const string  DesiredDetails_icon = "icon";
        public const string  DesiredDetails_accessList = "access-list";
        public const string  DesiredDetails_fileType = "file-type";
        public const string  DesiredDetails_radeOfflineMode = "rade-offline-mode";
        public const string  DesiredDetails_permissions = "permissions";
        public const string  DesiredDetails_fullIconData = "full-icon-data";
        public const string  DesiredDetails_fullIconHash = "full-icon-hash";
        public const string  DesiredDetails_desktopInfo = "desktop-info";
        public const string  DesiredDetails_all = "all";
        public const string  DesiredInfo_userIdentity = "user-identity";
        /// <summary>
        /// Domain type tokens, upper-case.
        /// </summary>
        public const string  Domain_type_NT = "NT";
        public const string  Domain_type_NDS = "NDS";
        public const string  Domain_type_UNIX = "UNIX";
        public const string  Encryption_minimum_true = "true";
        public const string  Encryption_minimum_false = "false";
        /// <summary>
        /// Error ids, in alphabetical order; ErrorResponsePacket registers each of these, and a few
        /// more ids appear there only as literals.
        /// </summary>
        public const string  ErrorId_account_disabled = "account-disabled";
        public const string  ErrorId_account_locked_out = "account-locked-out";
        public const string  ErrorId_active_session_limit_reached = "active-session-limit-reached";
        public const string  ErrorId_bad_request = "bad-request";
        public const string  ErrorId_connection_refused = "connection-refused";
        public const string  ErrorId_disallowed = "disallowed";
        public const string  ErrorId_expired_credentials = "expired-credentials";
        public const string  ErrorId_failed_credentials = "failed-credentials";
        public const string  ErrorId_host_unreachable = "host-unreachable";
        public const string  ErrorId_invalid_logon_hours = "invalid-logon-hours";
        public const string  ErrorId_mfserver_overloaded = "mfserver-overloaded";
        public const string  ErrorId_must_change_credentials = "must-change-credentials";
        public const string  ErrorId_no_alt_address = "no-alt-address";
        public const string  ErrorId_no_available_workstation = "no-available-workstation";
        public const string  ErrorId_no_server = "no-server";
        /// <summary>
        /// This value also appears as a literal in ErrorResponsePacket, where the later
        /// registration decides its mapping.
        /// </summary>
        public const string  ErrorId_not_found = "not-found";
        public const string  ErrorId_not_licensed = "not-licensed";
        public const string  ErrorId_not_trusted = "not-trusted";
        public const string  ErrorId_parser_error = "parser-error";
        public const string  ErrorId_resource_unavailable = "resource-unavailable";
        public const string  ErrorId_retry_required = "retry-required";
        public const string  ErrorId_service_unavailable = "service-unavailable";
        public const string  ErrorId_sid_enumeration_denied = "sid-enumeration-denied";
        public const string  ErrorId_sid_enumeration_failed = "sid-enumeration-failed";
        public const string  ErrorId_ticketing_disabled = "ticketing-disabled";
        public const string  ErrorId_unspecified = "unspecified";
        public const string  ErrorId_unsupported_address_type = "unsupported-address-type";
        public const string  ErrorId_unsupported_client_type = "unsupported-client-type";
        public const string  ErrorId_version_mismatch = "version-mismatch";
        public const string  ErrorId_workstation_in_maintenance = "workstation-in-maintenance";
        public const string  IconFormat_raw = "raw";
        /// <summary>
        /// Upper-case error type tokens.
        /// </summary>
        public const string  MPSError_type_IMA = "IMA";
        public const string  MPSError_type_MFU = "MFU";
        /// <summary>
        /// Flag tokens, lower-case and hyphenated.
        /// </summary>
        public const string  Flags_alt_addr = "alt-addr";
        public const string  Flags_no_load_bias = "no-load-bias";
        public const string  Flags_multi_addr = "multi-addr";
        /// <summary>
        /// Password encoding tokens: lower-case, some ending in digits.
        /// </summary>
        public const string  Password_encoding_cleartext = "cleartext";
        public const string  Password_encoding_ctx1 = "ctx1";
        public const string  Password_encoding_rsa56 = "rsa56";
        public const string  Password_encoding_rsa128 = "rsa128";
        public const string  PermissionId_machine_poweroff = "machine-poweroff";
        public const string  RemedyHint_restart_desktop = "restart-desktop";
        public const string  Scope_traverse_onelevel = "onelevel";
        public const string  Scope_traverse_subtree = "subtree";
        /// <summary>
        /// The ServerAddress_ and UdpAddress_ protocol tokens are the same strings under separate
        /// names.
        /// </summary>
        public const string  ServerAddress_protocol_ipv4 = "ipv4";
        public const string  ServerAddress_protocol_ipv6 = "ipv6";
        public const string  UdpAddress_protocol_ipv4 = "ipv4";
        public const string  UdpAddress_protocol_ipv6 = "ipv6";
        /// <summary>
        /// Written in PascalCase, the only mixed-case literals here, so their exact capitals matter
        /// when comparing.
        /// </summary>
        public const string  UdpAddress_preference_UseTcp = "UseTcp";
        public const string  UdpAddress_preference_UseUdp = "UseUdp";
        public const string  UdpAddress_preference_UdpWithFallbackToTcp = "UdpWithFallbackToTcp";
        /// <summary>
        /// Server type tokens; "all" again shares its spelling with the other "all" tokens.
        /// </summary>
        public const string  ServerType_win32 = "win32";
        public const string  ServerType_videoframe = "videoframe";
        public const string  ServerType_x = "x";
        public const string  ServerType_java = "java";
        public const string  ServerType_viewsoft = "viewsoft";
        public const string  ServerType_all = "all";
        public const string  ShowPasswordExpiryWarning_value_true = "true";
        public const string  ShowPasswordExpiryWarning_value_false = "false";
        /// <summary>
        /// Sound and video each have "none" and "basic" plus a "true"/"false" minimum flag, the
        /// same strings repeated under separate names.
        /// </summary>
        public const string  SoundType_none = "none";
        public const string  SoundType_basic = "basic";
        public const string  SoundType_minimum_true = "true";
        public const string  SoundType_minimum_false = "false";
        public const string  VideoType_none = "none";
        public const string  VideoType_basic = "basic";
        public const string  VideoType_minimum_true = "true";
        public const string  VideoType_minimum_false = "false";
        /// <summary>
        /// Window type tokens, all single lower-case words.
        /// </summary>
        public const string  WinType_pixels = "pixels";
        public const string  WinType_percent = "percent";
        public const string  WinType_seamless = "seamless";
        public const string  WinType_fullscreen = "fullscreen";
        /// <summary>
        /// "none" here has the same spelling as SoundType_none and VideoType_none.
        /// </summary>
        public const string  RadeOfflineMode_none = "none";
        public const string  RadeOfflineMode_immediate = "immediate";
        public const string  RadeOfflineMode_launch = "launch";
        /// <summary>
        /// License type tokens; the streaming variants add a hyphenated suffix to "online" and
        /// "offline".
        /// </summary>
        public const string  RadeLicenseType_online = "online";
        public const string  RadeLicenseType_offline = "offline";
        public const string  RadeLicenseType_online_streaming = "online-streaming";
        public const string  RadeLicenseType_offline_streaming = "offline-streaming";
        /// <summary>
        /// Leasing status tokens; "pending-failed" and "failed" are distinct values.
        /// </summary>
        public const string  LeasingStatus_working = "working";
        public const string  LeasingStatus_leasing = "leasing";
        public const string  LeasingStatus_pendingfailed = "pending-failed";
        public const string  LeasingStatus_failed = "failed";

        // New descriptors for XD
        public const string Settings_appisdisabled_true = "true";
        /// <summary>
        /// More "true"/"false" pairs that follow the same lower-case spelling.
        /// </summary>
        public const string Settings_appisdisabled_false = "false";
        public const string Settings_appisdesktop_true = "true";
        public const string Settings_appisdesktop_false = "false";
        public const string FileType_isdefault_true = "true";
        public const string FileType_isdefault_false = "false";
        public const string FileType_overwrite_true = "true";
        public const string FileType_overwrite_false = "false";
    }
}
