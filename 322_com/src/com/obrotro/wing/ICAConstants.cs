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
        public static string boolToIcaConstant(bool? value, string defaultValue)
        {
            return value.HasValue ? (value.Value ? VALUE_ON : VALUE_OFF) : defaultValue;
        }
    }
}
