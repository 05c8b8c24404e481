/*
 * Holds a set of client access preferences and converts them to and from a dictionary of strings.
 * The preferences cover display size, device mappings, authentication flags, bandwidth, colour
 * depth, audio quality, locale and font smoothing. persist writes every property under a fixed
 * key, using an empty string for unset values. recover reads the same keys back and parses them
 * into locals, assigning the properties only after every key has passed, so a false return leaves
 * the object unchanged. Equals, GetHashCode and ToString cover every preference except
 * AllowClearTypeRemoting, which takes part only in persistence.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Utilities;

namespace com.obrotro.wing.facadesupport
{
    public sealed class AccessPrefsImpl : AccessPrefs
    {
        /// <summary>
        /// persist and recover share these keys. Renaming one makes earlier persisted dictionaries
        /// fail to recover, because recover treats a missing key as failure.
        /// </summary>
        private static readonly String DISPLAYSIZE_NAME = "AppDispSize";
        private static readonly String PRINTERMAPPING_NAME = "PrinterMapping";
        private static readonly String SPECIALFOLDERREDIRECTION_NAME = "SpecialFolderRedirection";
        private static readonly String COMPORTMAPPING_NAME = "COMPortMapping";
        private static readonly String VIRTUALCOMPORT_NAME = "VirtualCOMPortEmulation";
        private static readonly String KEYPASSTHROUGH_NAME = "KeyPassthrough";
        private static readonly String BANDWIDTH_NAME = "Bandwidth";
        private static readonly String COLORDEPTH_NAME = "ColorDepth";
        private static readonly String AUDIOQUALITY_NAME = "AudioQuality";
        private static readonly String SMARTCARDAUTH_NAME = "SmartCardAuth";
        private static readonly String PASSTHROUGHAUTH_NAME = "PassthroughAuth";
        private static readonly String SSPIAUTH_NAME = "SSPIAuth";
        private static readonly String LOCALE_NAME = "Locale";
        /// <summary>
        /// This key stores the AllowClearTypeRemoting property, not a property with a matching
        /// name.
        /// </summary>
        private static readonly String FONTSMOOTHINGTYPE_NAME = "FontSmoothingType";


        #region Object methods

        public override bool Equals(object o)
        {
            // Accepts any AccessPrefs implementation and compares through the interface
            // properties. object.Equals handles null on either side, so two unset values count as
            // equal.
            AccessPrefs that = o as AccessPrefs;
            if ((object)that == null)
            {
                return false;
            }

            return object.Equals(this.AppDisplaySize, that.AppDisplaySize)
                && object.Equals(this.PrefLocale, that.PrefLocale)
                && object.Equals(this.PrinterEnabled, that.PrinterEnabled)
                && object.Equals(this.SpecialFolderRedirectionEnabled, that.SpecialFolderRedirectionEnabled)
                && object.Equals(this.COMPortEnabled, that.COMPortEnabled)
                && object.Equals(this.VirtualCOMPortEnabled, that.VirtualCOMPortEnabled)
                && object.Equals(this.SmartCardAuth, that.SmartCardAuth)
                && object.Equals(this.PassthroughAuth, that.PassthroughAuth)
                && object.Equals(this.SSPIAuth, that.SSPIAuth)
                && object.Equals(this.BandwidthProfile, that.BandwidthProfile)
                && object.Equals(this.KeyPassthroughOption, that.KeyPassthroughOption)
                && object.Equals(this.ColorDepth, that.ColorDepth)
                && object.Equals(this.AudioQuality, that.AudioQuality);
        }

        public override int GetHashCode()
        {
            // An unset value adds a fixed constant, so PrinterEnabled unset and PrinterEnabled
            // false hash differently. Every bool? hashes true as 1, so the shifts move each one to
            // its own bit. For example, PrinterEnabled and COMPortEnabled both true give 1<<2 ^
            // 1<<3 = 12, where without the shifts 1 ^ 1 would give 0.
            return ((object)AppDisplaySize == null ? 338412510 : AppDisplaySize.GetHashCode()) ^
                   ((object)BandwidthProfile == null ? 473687610 : BandwidthProfile.GetHashCode()) ^
                   (!PrinterEnabled.HasValue ? 1002970514 : PrinterEnabled.GetHashCode() << 2) ^
                   (!COMPortEnabled.HasValue ? 66116176 : COMPortEnabled.GetHashCode() << 3) ^
                   (!VirtualCOMPortEnabled.HasValue ? 542092289 : VirtualCOMPortEnabled.GetHashCode() << 4) ^
                   ((object)KeyPassthroughOption == null ? 531420714 : KeyPassthroughOption.GetHashCode()) ^
                   ((object)ColorDepth == null ? 633111217 : ColorDepth.GetHashCode()) ^
                   ((object)AudioQuality == null ? 327178114 : AudioQuality.GetHashCode()) ^
                   (!SmartCardAuth.HasValue ? 373018087 : SmartCardAuth.GetHashCode() << 5) ^
                   (!PassthroughAuth.HasValue ? 760959949 : PassthroughAuth.GetHashCode() << 6) ^
                   (!SSPIAuth.HasValue ? 3851079 : SSPIAuth.GetHashCode() << 7) ^
                   (PrefLocale == null ? 196743732 : PrefLocale.GetHashCode() << 8) ^
                   (!SpecialFolderRedirectionEnabled.HasValue ? 1215127184 : SpecialFolderRedirectionEnabled.GetHashCode() << 9);
        }

        public override String ToString()
        {
            // Unset values print as empty text, because concatenating a null reference or a null
            // bool? adds nothing.
            return "App Display Size: " + AppDisplaySize +
                   "\nPrinter: " + PrinterEnabled +
                   "\nSpecial Folder Redirection: " + SpecialFolderRedirectionEnabled +
                   "\nCOM Port: " + COMPortEnabled +
                   "\nVirtual COM Port: " + VirtualCOMPortEnabled +
                   "\nKey Passthrough: " + KeyPassthroughOption +
                   "\nBandwidth Profile: " + BandwidthProfile +
                   "\nColor Depth: " + ColorDepth +
                   "\nAudio Quality: " + AudioQuality +
                   "\nSmartCard Auth: " + SmartCardAuth +
                   "\nPassthrough Auth: " + PassthroughAuth +
                   "\nSSPI Auth: " + SSPIAuth +
                   "\nLocale: " + PrefLocale + "\n";
        }

        #endregion Object methods

        #region IPersistables methods

        /// <summary>
        /// Every key is always written, even for unset values, which become "". Booleans become
        /// "True" or "False" through bool.ToString, which bool.Parse in recover accepts.
        /// </summary>
        public void persist(Dictionary<string, Object> dest)
        {
            dest[DISPLAYSIZE_NAME] = ToStringOrEmpty(AppDisplaySize);
            dest[PRINTERMAPPING_NAME] = ToStringOrEmpty(PrinterEnabled);
            dest[SPECIALFOLDERREDIRECTION_NAME] = ToStringOrEmpty(SpecialFolderRedirectionEnabled);
            dest[COMPORTMAPPING_NAME] = ToStringOrEmpty(COMPortEnabled);
            dest[VIRTUALCOMPORT_NAME] = ToStringOrEmpty(VirtualCOMPortEnabled);
            dest[KEYPASSTHROUGH_NAME] = ToStringOrEmpty(KeyPassthroughOption);
            dest[BANDWIDTH_NAME] = ToStringOrEmpty(BandwidthProfile);
            dest[COLORDEPTH_NAME] = ToStringOrEmpty(ColorDepth);
            dest[AUDIOQUALITY_NAME] = ToStringOrEmpty(AudioQuality);
            dest[SMARTCARDAUTH_NAME] = ToStringOrEmpty(SmartCardAuth);
            dest[PASSTHROUGHAUTH_NAME] = ToStringOrEmpty(PassthroughAuth);
            dest[SSPIAUTH_NAME] = ToStringOrEmpty(SSPIAuth);
            dest[LOCALE_NAME] = ToStringOrEmpty(PrefLocale);
            dest[FONTSMOOTHINGTYPE_NAME] = ToStringOrEmpty(AllowClearTypeRemoting);
        }

        /// <summary>
        /// A missing key or a non-string value always makes this return false. An empty string is
        /// accepted and means unset. The locals are copied to the properties only at the end, so
        /// every early return leaves the current state intact.
        /// </summary>
        public bool recover(Dictionary<string, Object> src)
        {
            String appDispString = null;
            bool? prefSpecialFolderRedirection = null;
            AppDisplaySize prefAppDisp = null;
            bool? prefPrinterEnabled = null;
            bool? prefCOMPortEnabled = null;
            bool? prefVirtualCOMPortEnabled = null;
            KeyPassthroughOption prefKeyPassthrough = null;
            BandwidthProfile prefBandwidth = null;
            ColorDepth prefColorDepth = null;
            AudioQuality prefAudioQuality = null;
            bool? prefSmartCardAuth = null;
            bool? prefPassthroughAuth = null;
            bool? prefSSPIAuth = null;
            ClearTypeRemoting prefFontSmoothingType = null;

            appDispString = GetStringOrNull(src, DISPLAYSIZE_NAME);
            prefAppDisp = AppDisplaySize.fromString(appDispString);
            // A null parse result fails only when the text is non-empty. Empty text is therefore
            // accepted as unset, and "abc" that fromString cannot parse returns false.
            if (appDispString == null || prefAppDisp == null && appDispString.Length > 0)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, PRINTERMAPPING_NAME);
            // Boolean keys are checked only for presence. Non-empty text other than true or false
            // makes bool.Parse throw FormatException out of recover rather than return false.
            prefPrinterEnabled = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, SPECIALFOLDERREDIRECTION_NAME);
            prefSpecialFolderRedirection = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, COMPORTMAPPING_NAME);
            prefCOMPortEnabled = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, VIRTUALCOMPORT_NAME);
            prefVirtualCOMPortEnabled = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, KEYPASSTHROUGH_NAME);
            prefKeyPassthrough = KeyPassthroughOption.fromString(appDispString);
            if (appDispString == null || prefKeyPassthrough == null && appDispString.Length > 0)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, BANDWIDTH_NAME);
            prefBandwidth = BandwidthProfile.fromString(appDispString);
            if (appDispString == null || prefBandwidth == null && appDispString.Length > 0)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, COLORDEPTH_NAME);
            prefColorDepth = ColorDepth.fromString(appDispString);
            if (appDispString == null || prefColorDepth == null && appDispString.Length > 0)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, AUDIOQUALITY_NAME);
            prefAudioQuality = AudioQuality.fromString(appDispString);
            if (appDispString == null || prefAudioQuality == null && appDispString.Length > 0)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, SMARTCARDAUTH_NAME);
            prefSmartCardAuth = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, PASSTHROUGHAUTH_NAME);
            prefPassthroughAuth = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            appDispString = GetStringOrNull(src, SSPIAUTH_NAME);
            prefSSPIAuth = booleanValue(appDispString);
            if (appDispString == null)
            {
                return false;
            }

            CultureInfo cultureInfo;
            {
                appDispString = GetStringOrNull(src, LOCALE_NAME);
                // Same rule as the other parsed fields: empty text means no locale preference, and
                // non-empty text that does not parse fails.
                cultureInfo = CultureInfoUtilities.Parse(appDispString);
                if (appDispString == null || (cultureInfo == null && appDispString.Length > 0))
                {
                    return false;
                }
            }

            // Read last. Its value ends up in AllowClearTypeRemoting, under the FontSmoothingType
            // key.
            appDispString = GetStringOrNull(src, FONTSMOOTHINGTYPE_NAME);
            prefFontSmoothingType = ClearTypeRemoting.fromString(appDispString);
            if (appDispString == null || prefFontSmoothingType == null && appDispString.Length > 0)
            {
                return false;
            }

            // Populate any remaining instance variables...
            AppDisplaySize = prefAppDisp;
            PrinterEnabled = prefPrinterEnabled;
            SpecialFolderRedirectionEnabled = prefSpecialFolderRedirection;
            COMPortEnabled = prefCOMPortEnabled;
            VirtualCOMPortEnabled = prefVirtualCOMPortEnabled;
            KeyPassthroughOption = prefKeyPassthrough;
            BandwidthProfile = prefBandwidth;
            ColorDepth = prefColorDepth;
            AudioQuality = prefAudioQuality;
            SmartCardAuth = prefSmartCardAuth;
            PassthroughAuth = prefPassthroughAuth;
            SSPIAuth = prefSSPIAuth;
            PrefLocale = cultureInfo;
            AllowClearTypeRemoting = prefFontSmoothingType;
            return true;
        }

        #endregion IPersistables methods

        /// <summary>
        /// Null or empty text gives null, meaning unset. Otherwise bool.Parse accepts "true" or
        /// "false" in any letter case and throws FormatException on anything else.
        /// </summary>
        private static bool? booleanValue(string str)
        {
            return !string.IsNullOrEmpty(str) ? bool.Parse(str) : (bool?)null;
        }

        public ClearTypeRemoting AllowClearTypeRemoting { get; set; }

        public AppDisplaySize AppDisplaySize { get; set; }

        public BandwidthProfile BandwidthProfile { get; set; }

        public ColorDepth ColorDepth { get; set; }

        public AudioQuality AudioQuality { get; set; }

        public KeyPassthroughOption KeyPassthroughOption { get; set; }

        public bool? PrinterEnabled { get; set; }

        public bool? SpecialFolderRedirectionEnabled { get; set; }

        public bool? COMPortEnabled { get; set; }

        public bool? VirtualCOMPortEnabled { get; set; }

        public bool? SmartCardAuth { get; set; }

        public bool? PassthroughAuth { get; set; }

        public bool? SSPIAuth { get; set; }

        /// <value> The locale preference (or null if not set) </value>
        public CultureInfo PrefLocale { get; set; }

        #region Private utility methods

        private static string GetStringOrNull(Dictionary<string, Object> dict, string key)
        {
            // A value that is not a string becomes null through the as cast, and recover treats
            // that the same as a missing entry.
            return dict.GetOrDefault(key) as string;
        }

        /// <summary>
        /// Convert the value to a string, or return an empty string if value is null.
        /// </summary>
        private static string ToStringOrEmpty<T>(T value)
        {
            // For a bool? argument, an unset value compares equal to null here, so unset booleans
            // are persisted as "".
            var result = value != null ? value.ToString() : string.Empty;
            return result;
        }

        #endregion Private utility methods

    }

}
