/*
 * Holds per-application launch and placement settings and records which of them were explicitly
 * set. Each tracked setter ORs a one-bit flag into validSettingsMask, so a setting left at its
 * default can be told apart from one set to that same value. overlaySettings layers one instance
 * onto another by copying only the settings whose bits are set in the source, through the same
 * setters, so the target's mask gains those bits too. The static validate methods check raw values
 * such as window type, sound type, color depth and desktop assignment type against fixed allowed
 * sets and read no instance state.
 */
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.util;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.types {
    public class AppSettings {
        /// <summary>
        /// Color depth codes are distinct bits. validateColorDepth accepts exactly these four
        /// values, while the ColorDepth setter takes any non-negative number.
        /// </summary>
        public const int COLOR_DEPTH_16_COLORS = 1;
        public const int COLOR_DEPTH_256_COLORS = 2;
        public const int COLOR_DEPTH_HIGH_COLOR = 4;
        public const int COLOR_DEPTH_TRUE_COLOR = 8;

        /// <summary>
        /// Each VALID_ flag is a distinct power of two from 1 (bit 0) to 268435456 (bit 28), so
        /// flags can be ORed into one int and tested with &amp;. A new flag needs an unused bit and
        /// its own check in overlaySettings before it will be copied.
        /// </summary>
        private static readonly int VALID_WINDOW_TYPE = 1;
        private static readonly int VALID_COLOR_DEPTH = 2;
        private static readonly int VALID_SOUND = 4;
        private static readonly int VALID_VIDEO = 8;
        private static readonly int VALID_ENCRYPTION = 16;
        private static readonly int VALID_DESKTOP = 32;
        private static readonly int VALID_STARTMENU = 64;
        private static readonly int VALID_FOLDER = 128;
        private static readonly int VALID_PERCENT = 256;
        private static readonly int VALID_PIXELS = 512;
        private static readonly int VALID_PUBLISHER = 1024;
        private static readonly int VALID_SSLENABLED = 2048;
        private static readonly int VALID_STARTMENUPATH = 4096;
        private static readonly int VALID_STARTMENUROOT = 8192;
        private static readonly int VALID_ICON = 16384;
        private static readonly int VALID_REMOTEACCESSENABLED = 32768;
        private static readonly int VALID_RADEINITIALAPP = 65536;
        private static readonly int VALID_RADEEXTRACMDLINE = 131072;
        private static readonly int VALID_RADERUNSAFERLEVEL = 262144;
        private static readonly int VALID_ICON_DATA = 524288;
        private static readonly int VALID_FULL_ICON_HASH = 1048576;
        private static readonly int VALID_DESKTOP_ASSIGNMENT_TYPE = 2097152;
        private static readonly int VALID_DESKTOP_HOST_NAME = 4194304;
        private static readonly int VALID_DESCRIPTION = 8388608;
        private static readonly int VALID_FULL_ICON_DATA = 16777216;
        private static readonly int VALID_HAS_CLIENT_HOSTED_APPS = 33554432;
        private static readonly int VALID_USE_RTWIMODE = 67108864;
        private static readonly int VALID_USE_CONNECTION_BAR = 134217728;
        private static readonly int VALID_USE_VPREFER = 268435456;

        /// <summary>
        /// Bits are only ever added, since no member clears them. Once a setting is marked, it
        /// stays marked even if it is later set back to its default.
        /// </summary>
        private int validSettingsMask = 0;
        // window information settings
        private String windowType;
        private int windowScale;        // if windowType is percent, this is the percentage
        // color depth settings
        private int colorDepth;
        // sound settings
        private String soundType;

        private String videoType;
        private String encryptionLevel;
        private String folder;
        private String publisherName;
        private Boolean sslEnabled;
        private Boolean remoteAccessEnabled;
        private String description;
        private bool placeOnDesktop = false;
        private bool placeInStartMenu = false;
        private String startMenuPath;
        private String startMenuRoot;
        private Icon icon;
        private List<Icon> iconData;
        private IcoData fullIconData;
        private String fullIconHash;
        private string radeInitialApp;
        private string radeExtraCmdLine;
        private String radeRunSaferLevel;
        private String desktopAssignmentType;
        private String desktopHostName;
        /// <summary>
        /// These four launch-path values are meant to change together through SetVPrefer; their own
        /// property setters mark no bit.
        /// </summary>
        private bool appLimit;
        private String path;
        private String commandLineArgument;
        private String workingDirectory;
        /// <summary>
        /// A null default means "not specified", which is distinct from an explicit false.
        /// </summary>
        private bool? hasClientHostedApps = null;
        private bool? useRTWIMode = null;
        private bool? useConnectionBar = null;

        public String WindowType {
            get { return this.windowType; }
            set { this.windowType = value; this.setValid(AppSettings.VALID_WINDOW_TYPE); }
        }

        /// <summary>
        /// Width and height can only be changed through setWindowPixels, which checks them as a
        /// pair.
        /// </summary>
        public int WindowHeight {
            get;
            private set;
        }

        public int WindowWidth {
            get; 
            private set;
        }

        /// <summary>
        /// Accepts the pair only if both values lie between 1 and Int32.MaxValue - 1. Otherwise
        /// neither dimension changes and the pixels bit is not set. Example: (1024, 0) is ignored
        /// entirely, while (1024, 768) stores both and marks VALID_PIXELS.
        /// </summary>
        public void setWindowPixels(int windowWidth, int windowHeight) {
            if (windowWidth > 0 &&  windowWidth < Int32.MaxValue &&
                windowHeight > 0 && windowHeight < Int32.MaxValue) {
                this.WindowHeight = windowHeight;
                this.WindowWidth = windowWidth;
                this.setValid(AppSettings.VALID_PIXELS);
            }
        }

        public int WindowPercentage {
            // The check is an ordinal, case-sensitive == against "percent", so the stored scale is
            // reported only for that exact spelling and 0 otherwise, even though
            // validateWindowType accepts any casing. During overlaySettings this getter runs on
            // the source, so the copied percentage is 0 unless the source's window type is exactly
            // "percent".
            get { return (this.windowType != "percent")? 0 : this.windowScale; }
            set { this.windowScale = value; this.setValid(AppSettings.VALID_PERCENT); }
        }

        /// <summary>
        /// Assigning null still marks the bit, so overlaySettings can carry an explicit "not
        /// specified" across to the target.
        /// </summary>
        public bool? HasClientHostedApps {
            get { return this.hasClientHostedApps; }
            set { this.hasClientHostedApps = value; this.setValid(AppSettings.VALID_HAS_CLIENT_HOSTED_APPS); }
        }

        public bool? UseRTWIMode {
            get { return this.useRTWIMode; }
            set { this.useRTWIMode = value; this.setValid(AppSettings.VALID_USE_RTWIMODE); }
        }

        public bool? UseConnectionBar {
            get { return this.useConnectionBar; }
            set { this.useConnectionBar = value; this.setValid(AppSettings.VALID_USE_CONNECTION_BAR); }
        }

        public int ColorDepth {
            get { return this.colorDepth; }
            // Negative values are ignored and leave the bit unset. 0 is stored and marked,
            // although validateColorDepth rejects it.
            set { if (value >= 0) { this.colorDepth = value; this.setValid(AppSettings.VALID_COLOR_DEPTH); } }
        }

        public String PublisherName {
            get { return this.publisherName; }
            set { this.setValid(AppSettings.VALID_PUBLISHER); this.publisherName = value; }
        }

        public Boolean SSLEnabled {
            get { return this.sslEnabled; }
            set { this.setValid(AppSettings.VALID_SSLENABLED); this.sslEnabled = value; }
        }

        public Boolean RemoteAccessEnabled {
            get { return this.remoteAccessEnabled; }
            set { this.setValid(AppSettings.VALID_REMOTEACCESSENABLED); this.remoteAccessEnabled = value; }
        }

        /// <summary>
        /// Plain OR, so marking the same flag more than once changes nothing.
        /// </summary>
        private void setValid(int validFlags) {
            this.validSettingsMask = this.validSettingsMask | validFlags;
        }
        
        public String SoundType {
            get { return this.soundType; }
            set {
                // Unlike most setters, this one ignores null and leaves the bit unset. An overlay
                // therefore never replaces a sound type with null.
                if (value != null) {
                    this.setValid(AppSettings.VALID_SOUND);
                    this.soundType = value;
                }
            }

        }

        public String EncryptionLevel {
            get { return this.encryptionLevel; }
            set {
                // Same null rule as SoundType: null leaves both the value and the bit untouched.
                if (value != null) {
                    this.setValid(AppSettings.VALID_ENCRYPTION);
                    this.encryptionLevel = value;
                }
            }

        }

        public String VideoType {
            get { return this.videoType; }
            set {
                // Same null rule as SoundType.
                if (value != null) {
                    this.setValid(AppSettings.VALID_VIDEO);
                    this.videoType = value;
                }
            }

        }

        public bool Startmenu {
            get { return this.placeInStartMenu; }
            set { this.setValid(AppSettings.VALID_STARTMENU); this.placeInStartMenu = value; }
        }

        public String StartmenuPath {
            get { return this.startMenuPath; }
            set { this.setValid(AppSettings.VALID_STARTMENUPATH); this.startMenuPath = value; }
        }

        public String StartmenuRoot {
            get { return this.startMenuRoot; }
            set { this.setValid(AppSettings.VALID_STARTMENUROOT); this.startMenuRoot = value; }
        }

        public string RadeInitialApp {
            get { return this.radeInitialApp; }
            set { this.setValid(AppSettings.VALID_RADEINITIALAPP); this.radeInitialApp = value; }
        }

        public string RadeExtraCmdLine {
            get { return this.radeExtraCmdLine; }
            set { this.setValid(AppSettings.VALID_RADEEXTRACMDLINE); this.radeExtraCmdLine = value; }
        }

        public string RadeRunSaferLevel {
            get { return this.radeRunSaferLevel; }
            set { this.setValid(AppSettings.VALID_RADERUNSAFERLEVEL); this.radeRunSaferLevel = value; }
        }

        public bool Desktop {
            get { return this.placeOnDesktop; }
            set { this.setValid(AppSettings.VALID_DESKTOP); this.placeOnDesktop = value; }
        }
        
        public String Folder {
            get { return this.folder; }
            set { this.setValid(AppSettings.VALID_FOLDER); this.folder = value; }
        }

        public String Description {
            // A null or empty stored description is reported as "", so readers always get a
            // string; the setter still stores null as given.
            get { return string.IsNullOrEmpty(this.description) ? "" : this.description; }
            set { this.setValid(AppSettings.VALID_DESCRIPTION); this.description = value; }
        }

        public Icon Icon {
            get { return this.icon; }
            set { this.setValid(AppSettings.VALID_ICON); this.icon = value; }
        }

        public List<Icon> IconData {
            get { return this.iconData; }
            set { this.setValid(AppSettings.VALID_ICON_DATA); this.iconData = value; }
        }
        
        public String FullIconHash {
            get { return this.fullIconHash; }
            set { this.setValid(AppSettings.VALID_FULL_ICON_HASH); this.fullIconHash = value; }
        }
        
        public IcoData FullIconData {
            get { return this.fullIconData; }
            set { this.setValid(AppSettings.VALID_FULL_ICON_DATA); this.fullIconData = value; }
        }

        public String DesktopAssignmentType {
            get { return this.desktopAssignmentType; }
            set { this.setValid(AppSettings.VALID_DESKTOP_ASSIGNMENT_TYPE); this.desktopAssignmentType = value; }
        }

        public String DesktopHostName {
            get { return this.desktopHostName; }
            set { this.setValid(AppSettings.VALID_DESKTOP_HOST_NAME); this.desktopHostName = value; }
        }

        /// <summary>
        /// Internal, so overlaySettings can read another instance's mask.
        /// </summary>
        internal int getValidMask() {
            return this.validSettingsMask;
        }
        /// <summary>
        /// Plain property with no bit; SetVPrefer is the path that marks VALID_USE_VPREFER.
        /// </summary>
        public bool AppLimit {
            get { return this.appLimit; }
            set { this.appLimit = value; }
        }

        public String Path {
            get { return this.path; }
            set { this.path = value; }
        }

        public String CommandLineArgument {
            get { return this.commandLineArgument; }
            set { this.commandLineArgument = value; }
        }

        public String WorkingDirectory {
            get { return this.workingDirectory; }
            set { this.workingDirectory = value; }
        }

        /// <summary>
        /// Copies each setting marked in newSettings' mask into this instance through the public
        /// setters and leaves unmarked settings alone. Example: if this has SoundType "basic" and
        /// newSettings had only ColorDepth set to 8, the result keeps SoundType "basic" and gets
        /// ColorDepth 8. Because the setters also mark the copied bits here, a later overlay of
        /// this instance onto another carries both layers.
        /// </summary>
        public void overlaySettings(AppSettings newSettings) {
            int validMask = newSettings.getValidMask();
            if ((validMask & AppSettings.VALID_WINDOW_TYPE) != 0) this.WindowType = newSettings.WindowType;
            // Copied through the WindowPercentage getter, so the value depends on the source's
            // window type as well as its scale.
            if ((validMask & AppSettings.VALID_PERCENT) != 0) this.WindowPercentage = newSettings.WindowPercentage;
            if ((validMask & AppSettings.VALID_PIXELS) != 0) this.setWindowPixels(newSettings.WindowWidth, newSettings.WindowHeight);
            if ((validMask & AppSettings.VALID_COLOR_DEPTH) != 0) this.ColorDepth = newSettings.ColorDepth;
            if ((validMask & AppSettings.VALID_SOUND) != 0) this.SoundType = newSettings.SoundType;
            if ((validMask & AppSettings.VALID_VIDEO) != 0) this.VideoType = newSettings.VideoType;
            if ((validMask & AppSettings.VALID_ENCRYPTION) != 0) this.EncryptionLevel = newSettings.EncryptionLevel;
            if ((validMask & AppSettings.VALID_FOLDER) != 0) this.Folder = newSettings.Folder;
            if ((validMask & AppSettings.VALID_SSLENABLED) != 0) this.SSLEnabled = newSettings.SSLEnabled;
            if ((validMask & AppSettings.VALID_REMOTEACCESSENABLED) != 0) this.RemoteAccessEnabled = newSettings.RemoteAccessEnabled;
            if ((validMask & AppSettings.VALID_PUBLISHER) != 0) this.PublisherName = newSettings.PublisherName;
            if ((validMask & AppSettings.VALID_DESCRIPTION) != 0) this.Description = newSettings.Description;
            if ((validMask & AppSettings.VALID_ICON) != 0) this.Icon = newSettings.Icon;
            if ((validMask & AppSettings.VALID_ICON_DATA) != 0) this.IconData = newSettings.IconData;
            if ((validMask & AppSettings.VALID_FULL_ICON_HASH) != 0) this.FullIconHash = newSettings.FullIconHash;
            if ((validMask & AppSettings.VALID_FULL_ICON_DATA) != 0) this.FullIconData = newSettings.FullIconData;
            if ((validMask & AppSettings.VALID_STARTMENU) != 0) this.Startmenu = newSettings.Startmenu;
            if ((validMask & AppSettings.VALID_STARTMENUPATH) != 0) this.StartmenuPath = newSettings.StartmenuPath;
            if ((validMask & AppSettings.VALID_STARTMENUROOT) != 0) this.StartmenuRoot = newSettings.StartmenuRoot;
            if ((validMask & AppSettings.VALID_DESKTOP) != 0) {
                this.Desktop = newSettings.Desktop;
            }
            if ((validMask & AppSettings.VALID_RADEINITIALAPP) != 0) {
                this.RadeInitialApp = newSettings.RadeInitialApp;
            }
            if ((validMask & AppSettings.VALID_RADEEXTRACMDLINE) != 0) {
                this.RadeExtraCmdLine = newSettings.RadeExtraCmdLine;
            }
            if ((validMask & AppSettings.VALID_RADERUNSAFERLEVEL) != 0) {
                this.RadeRunSaferLevel = newSettings.RadeRunSaferLevel;
            }
            if ((validMask & AppSettings.VALID_DESKTOP_ASSIGNMENT_TYPE) != 0) {
                this.DesktopAssignmentType = newSettings.DesktopAssignmentType;
            }
            if ((validMask & AppSettings.VALID_DESKTOP_HOST_NAME) != 0) {
                this.DesktopHostName = newSettings.DesktopHostName;
            }
            if ((validMask & AppSettings.VALID_HAS_CLIENT_HOSTED_APPS) != 0) {
                this.HasClientHostedApps = newSettings.HasClientHostedApps;
            }
            if ((validMask & AppSettings.VALID_USE_RTWIMODE) != 0) {
                this.UseRTWIMode = newSettings.UseRTWIMode;
            }
            if ((validMask & AppSettings.VALID_USE_CONNECTION_BAR) != 0) {
                this.UseConnectionBar = newSettings.UseConnectionBar;
            }
            if ((validMask & AppSettings.VALID_PIXELS) != 0) this.setWindowPixels(newSettings.WindowWidth, newSettings.WindowHeight);
            this.setValid(AppSettings.VALID_USE_VPREFER);
            // The four launch-path values are read directly from newSettings' fields and passed
            // through SetVPrefer. A blank path in the source therefore leaves this instance's
            // values unchanged.
            if ((validMask & AppSettings.VALID_USE_VPREFER) != 0) {
                this.SetVPrefer(newSettings.appLimit, newSettings.path, newSettings.commandLineArgument, newSettings.workingDirectory);
            }
        }

        /// <summary>
        /// Sets the four launch-path values together, and marks VALID_USE_VPREFER, only when path
        /// has non-whitespace content. Example: SetVPrefer(true, "  ", "x", "y") changes nothing.
        /// </summary>
        public void SetVPrefer(bool appLimit, string path, string commandLineArgument, string workingDirectory) {
            if (Strings.IsEmptyOrWhitespace(path) == false) {
                this.AppLimit = appLimit;
                this.Path = path;
                this.CommandLineArgument = commandLineArgument;
                this.WorkingDirectory = workingDirectory;
                this.setValid(AppSettings.VALID_USE_VPREFER);
            }
        }

        /// <summary>
        /// Case-insensitive match against four accepted window types: fullscreen, pixels, seamless
        /// and percent.
        /// </summary>
        public static Boolean validateWindowType(String windowType) {
            bool isValid = Strings.EqualsIgnoreCase("fullscreen", windowType) || Strings.EqualsIgnoreCase("pixels", windowType) || 
                    Strings.EqualsIgnoreCase("seamless", windowType) || Strings.EqualsIgnoreCase("percent", windowType);

            return isValid;
        }

        public static Boolean validateEncryptionLevel(String encryptionLevelStr) {
            // The string counts as valid when EncryptionLevel.fromString yields a non-null value
            // for it.
            com.obrotro.wing.types.EncryptionLevel encryptionLevel = com.obrotro.wing.types.EncryptionLevel.fromString(encryptionLevelStr);
            return encryptionLevel != null;
        }

        public static Boolean validateSoundType(String soundType) {
            bool isValid = Strings.EqualsIgnoreCase("none", soundType) || Strings.EqualsIgnoreCase("basic", soundType);

            return isValid;
        }

        /// <summary>
        /// Only the four single COLOR_DEPTH codes pass. Values such as 0, 3, 16, or a combination
        /// such as 6, return false.
        /// </summary>
        public static Boolean validateColorDepth(int colorDepth) {
            Boolean valid = false;
            switch (colorDepth) {
                case AppSettings.COLOR_DEPTH_16_COLORS:
                    valid = true;
                    break;

                case AppSettings.COLOR_DEPTH_256_COLORS:
                    valid = true;
                    break;

                case AppSettings.COLOR_DEPTH_HIGH_COLOR:
                    valid = true;
                    break;

                case AppSettings.COLOR_DEPTH_TRUE_COLOR:
                    valid = true;
                    break;
            }
            return valid;
        }

        /// <summary>
        /// Only a lower bound applies here, whereas setWindowPixels also rejects Int32.MaxValue.
        /// </summary>
        public static Boolean validateWindowHeight(int windowHeight) {
            return windowHeight >= 1;
        }

        public static Boolean validateWindowWidth(int windowWidth) {
            return windowWidth >= 1;
        }

        /// <summary>
        /// Inclusive range, so 1 and 100 pass while 0 and 101 fail.
        /// </summary>
        public static Boolean validateWindowScale(int windowScale) {
            return windowScale >= 1 && windowScale <= 100;
        }

        /// <summary>
        /// Case-insensitive match against the three accepted assignment types.
        /// </summary>
        public static Boolean validateDesktopAssignmentType(String desktopAssignmentType) {
            bool isValid = Strings.EqualsIgnoreCase("shared", desktopAssignmentType) || Strings.EqualsIgnoreCase("assigned", desktopAssignmentType) || 
                    Strings.EqualsIgnoreCase("assign-on-first-use", desktopAssignmentType);
            return isValid;
        }
    }
}
