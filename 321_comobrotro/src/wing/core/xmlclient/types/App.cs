using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// A published application or desktop. Equality uses the name, ignoring case, plus the sequence
    /// number. Launch settings live in Settings, and many properties simply pass through to it.
    /// </summary>
    public class App
    {
        /// <summary>
        /// Bits within typeFlags; desktop and content are tracked independently.
        /// </summary>
        private const int AppIsDesktopTypeMask = 1;
        private const int AppIsContentTypeMask = 2;
        private readonly string appName;
        private readonly string displayName;
        private readonly string serverType;
        private readonly string[] clientTypes;
        private readonly string radeOfflineMode;
        private readonly string radeLicenseType;
        private readonly string hostId;
        private readonly string hostIdType;
        private readonly string sessionId;
        private readonly int sequenceNum;
        private readonly NameValueTargetTriplet[] clientCookies;
        private int typeFlags;
        private string contentAddress;
        private List<string> zoneIds;

        /// <summary>
        /// App constructor for normal applications.
        /// </summary>
        /// <param name="appName"> app Name used for Picture Retrieval</param>
        /// <param name="displayName"> displayName from XML response</param>
        /// <param name="sequenceNum"> sequenceNum from XML response</param>
        /// <param name="disabled"> disabled flag from XML response</param>
        /// <param name="isDesktop"> isDesktop flag from XML response</param>
        /// <param name="contentAdr"> contentAddress from XML response</param>
        /// <param name="fileTypes"> FileTypes from XML response</param>
        /// <param name="clientCookies"> clientCookies from XML response</param>
        /// <param name="serverType"> serverType from XML response</param>
        /// <param name="clientTypes"> clientType from XML response</param>
        /// <param name="radeOfflineMode">The offline mode supported by the resource. This could be one of "deny" ,"keep" , "masterImage" </param>
        /// <param name="radeLicenseType">The license type expected. This could be one of "none"<ICA>, "cpu"<ICA>, lu"<ICA></param>
        /// <param name="zoneIds">Collection of Zones this launchable is in</param>
        public App(string appName, string displayName, int sequenceNum, bool disabled, bool isDesktop, string contentAdr, FileType[] fileTypes, NameValueTargetTriplet[] clientCookies, string serverType, string[] clientTypes, string radeOfflineMode, string radeLicenseType, List<string> zoneIds) : this(appName, displayName, null, null, null, sequenceNum, disabled, isDesktop, contentAdr, fileTypes, clientCookies, serverType, clientTypes, radeOfflineMode, radeLicenseType, zoneIds)
        {
        }

        /// <summary>
        /// App constructor for a "not found" app, needed for Picture Retrieval
        /// </summary>
        /// <param name="appName"> app Name used for Picture Retrieval</param>
        /// <param name="displayName"> displayName from XML response</param>
        /// <param name="hostId">Id of ICA host</param>
        /// <param name="hostIdType">Id type of ICA host e.g. sid</param>
        /// <param name="sessionId">Session Id to attach to</param>
        /// <param name="serverType">Server type of ICA host e.g. ps4, ps4+1 or ps5</param>
        /// <param name="zoneIds">Collection of Zones this launchable is in</param>
        public App(string appName, string displayName, string hostId, string hostIdType, string sessionId, string serverType, List<string> zoneIds) : this(appName, displayName, hostId, hostIdType, sessionId, 0, false, false, null, null, null, serverType, null, null, null, zoneIds)
        {
        }

        /// <summary>
        /// Create the App object
        /// </summary>
        /// <param name="appName"> app Name used for Picture Retrieval</param>
        /// <param name="displayName"> displayName from XML response</param>
        /// <param name="hostId">Id of ICA host</param>
        /// <param name="hostIdType">Id type of ICA host e.g. sid</param>
        /// <param name="sessionId">Session Id to attach to</param>
        /// <param name="sequenceNum"> sequenceNum from XML response</param>
        /// <param name="disabled"> disabled flag from XML response</param>
        /// <param name="isDesktop"> isDesktop flag from XML response</param>
        /// <param name="contentAdr"> contentAddress from XML response</param>
        /// <param name="fileTypes"> FileTypes from XML response</param>
        /// <param name="clientCookies"> clientCookies from XML response</param>
        /// <param name="serverType"> serverType from XML response</param>
        /// <param name="clientTypes"> clientType from XML response</param>
        /// <param name="radeOfflineMode">The offline mode supported by the resource. This could be one of "deny" ,"keep" , "masterImage" </param>
        /// <param name="radeLicenseType">The license type expected. This could be one of "none"<ICA>, "cpu"<ICA>, lu"<ICA></param>
        /// <param name="zoneIds">Collection of zones this launchable is in</param>
        private App(string appName, string displayName, string hostId, string hostIdType, string sessionId, int sequenceNum, bool disabled, bool isDesktop, string contentAdr, FileType[] fileTypes, NameValueTargetTriplet[] clientCookies, string serverType, string[] clientTypes, string radeOfflineMode, string radeLicenseType, List<string> zoneIds)
        {
            this.appName = appName;
            this.displayName = displayName;
            this.hostId = hostId;
            this.hostIdType = hostIdType;
            this.sessionId = sessionId;
            this.radeOfflineMode = radeOfflineMode;
            this.radeLicenseType = radeLicenseType;
            this.sequenceNum = sequenceNum;
            this.clientCookies = clientCookies;
            this.serverType = serverType;
            // clientTypes is copied so later changes to the caller's array do not reach this
            // object.
            this.clientTypes = clientTypes != null ? CtxArrays.CreateCopy(clientTypes) : null;
            this.zoneIds = zoneIds;
            // When omitted, ContentAddress stays null and IsContent stays clear, because typeFlags
            // starts at zero.
            if (contentAdr != null)
                ContentAddress = contentAdr;
            IsDisabled = disabled;
            IsDesktop = isDesktop;
            FileTypes = fileTypes;
            if (clientTypes != null)
                this.clientTypes = CtxArrays.CreateCopy(clientTypes);
            // Settings always starts with defaults; applySettings overlays later values onto it.
            Settings = new AppSettings();
        }

        /// <summary>
        /// Copies mutable details from another App, keeping this one's identity fields. Settings,
        /// FileTypes and zoneIds become shared references, not copies.
        /// </summary>
        public void setDetails(App src)
        {
            IsDisabled = src.IsDisabled;
            ContentAddress = src.ContentAddress;
            Settings = src.Settings;
            // Assigning typeFlags directly overrides the IsContent value the ContentAddress setter
            // just derived, along with IsDesktop.
            typeFlags = src.typeFlags;
            FileTypes = src.FileTypes;
            zoneIds = src.zoneIds;
        }

        public string AppName
        {
            get
            {
                return appName;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        public string ServerType
        {
            get
            {
                return serverType;
            }
        }

        /// <summary>
        ///  A String array containing the supported client types.
        /// </summary>
        /// <returns> A String array containing the supported client types. </returns>
        public string[] ClientTypes
        {
            get
            {
                return clientTypes;
            }
        }

        /// <summary>
        ///  Returns the offline mode supported by the resource. This could be one of "deny" ,"keep" , "masterImage"
        /// </summary>
        /// <returns>Returns the offline mode supported by the resource. This could be one of "deny" ,"keep" , "masterImage"</returns>
        public string RadeOfflineMode
        {
            get
            {
                return radeOfflineMode;
            }
        }

        public string RadeLicenseType
        {
            get
            {
                return radeLicenseType;
            }
        }

        public string HostId
        {
            get
            {
                return hostId;
            }
        }

        public string HostIdType
        {
            get
            {
                return hostIdType;
            }
        }

        public string SessionId
        {
            get
            {
                return sessionId;
            }
        }

        public int SequenceNum
        {
            get
            {
                return sequenceNum;
            }
        }

        /// <summary>
        ///  Returns the zone ids where the app is launched from
        /// </summary>
        /// <returns>Returns the zone ids as a list where the app is launched from</returns>
        public List<string> ZoneIds
        {
            get
            {
                return zoneIds;
            }
        }

        public bool IsDisabled { get; private set; }

        public bool IsDesktop
        {
            get
            {
                return GetFlag(typeFlags, AppIsDesktopTypeMask);
            }
            private set
            {
                typeFlags = SetFlag(typeFlags, AppIsDesktopTypeMask, value);
            }
        }

        public bool IsContent
        {
            get
            {
                return GetFlag(typeFlags, AppIsContentTypeMask);
            }
            private set
            {
                typeFlags = SetFlag(typeFlags, AppIsContentTypeMask, value);
            }
        }

        public string ContentAddress
        {
            get
            {
                return contentAddress;
            }
            private set
            {
                // Trims whitespace and then surrounding quotes. For example "  'x.doc' " becomes
                // x.doc. An empty result clears both the address and IsContent.
                string str = (value ?? "").Trim().Trim(new char[] { '"', '\'' });
                if (!string.IsNullOrEmpty(str))
                {
                    contentAddress = str;
                    IsContent = true;
                }
                else
                {
                    contentAddress = null;
                    IsContent = false;
                }
            }
        }

        public int WindowPercentage
        {
            get
            {
                return Settings.WindowPercentage;
            }
        }

        public int WindowWidth
        {
            get
            {
                return Settings.WindowWidth;
            }
        }

        public int WindowHeight
        {
            get
            {
                return Settings.WindowHeight;
            }
        }

        public int ColorDepth
        {
            get
            {
                return Settings.ColorDepth;
            }
        }

        public string SoundType
        {
            get
            {
                return Settings.SoundType;
            }
        }

        public string EncryptionLevel
        {
            get
            {
                return Settings.EncryptionLevel;
            }
        }

        public bool Startmenu
        {
            get
            {
                return Settings.Startmenu;
            }
        }

        public string StartmenuRoot
        {
            get
            {
                return Settings.StartmenuRoot;
            }
        }

        public string StartmenuPath
        {
            get
            {
                return Settings.StartmenuPath;
            }
        }

        public bool Desktop
        {
            get
            {
                return Settings.Desktop;
            }
        }

        public string Folder
        {
            get
            {
                return Settings.Folder;
            }
        }

        public string PublisherName
        {
            get
            {
                return Settings.PublisherName;
            }
        }

        /// <summary>
        ///  For use with published content.
        /// <p>true if SSL is enabled, otherwise false.
        /// </summary>
        /// <returns> <code>true</code> if SSL is enabled, otherwise <code>false</code>. </returns>
        public bool SSLEnabled
        {
            get
            {
                return Settings.SSLEnabled;
            }
        }

        public bool RemoteAccessEnabled
        {
            get
            {
                return Settings.RemoteAccessEnabled;
            }
        }

        public string Description
        {
            get
            {
                return Settings.Description;
            }
        }

        public Icon Icon
        {
            get
            {
                return Settings.Icon;
            }
            set
            {
                Settings.Icon = value;
            }
        }

        public List<Icon> IconData
        {
            get
            {
                return Settings.IconData;
            }
            set
            {
                Settings.IconData = value;
            }
        }

        public IcoData FullIconData
        {
            get
            {
                return Settings.FullIconData;
            }
            set
            {
                Settings.FullIconData = value;
            }
        }

        public string FullIconHash
        {
            get
            {
                return Settings.FullIconHash;
            }
            set
            {
                Settings.FullIconHash = value;
            }
        }

        /// <summary>
        ///  Gets the settings for this application.
        /// </summary>
        public AppSettings Settings { get; private set; }

        public void applySettings(AppSettings newSettings)
        {
            Settings.overlaySettings(newSettings);
        }

        public string WindowType
        {
            get
            {
                return Settings.WindowType;
            }
        }

        public string DesktopAssignmentType
        {
            get
            {
                return Settings.DesktopAssignmentType;
            }
        }

        public string DesktopHostName
        {
            get
            {
                return Settings.DesktopHostName;
            }
        }

        public override bool Equals(object o)
        {
            var app = o as App;
            // Keep consistent with GetHashCode; the name comparison ignores case here.
            return app != null && Strings.EqualsIgnoreCase(app.AppName, AppName) && app.SequenceNum == SequenceNum;
        }

        public override int GetHashCode()
        {
            // Hashes appName with case sensitivity while Equals ignores case, so names differing
            // only by case can be equal yet hash differently.
            return 13 ^ (appName != null ? appName.GetHashCode() : 0) ^ sequenceNum.GetHashCode();
        }

        /// <summary>
        /// Returns the first file type that supports the extension, or null when there is none or
        /// FileTypes is null.
        /// </summary>
        public FileType getFileTypeByExtension(string extension)
        {
            if (FileTypes == null)
                return null;
            var fileType = FileTypes.FirstOrDefault(file => file.supportsExtension(extension));
            return fileType;
        }

        public FileType getFileTypeByMimeType(string mimeType)
        {
            if (FileTypes == null)
                return null;
            var fileType = FileTypes.FirstOrDefault(file => file.supportsMimeType(mimeType));
            return fileType;
        }

        public NameValueTargetTriplet[] ClientCookies
        {
            get
            {
                return clientCookies;
            }
        }

        /// <summary>
        ///  Get all <FileType>s which this xml app has.
        /// </summary>
        /// <returns> An array of all file types of this xml app. </returns>
        public FileType[] FileTypes { get; private set; }

        public string RadeInitialApp
        {
            get
            {
                return Settings.RadeInitialApp;
            }
        }

        public string RadeExtraCmdLine
        {
            get
            {
                return Settings.RadeExtraCmdLine;
            }
        }

        public string RadeRunSaferLevel
        {
            get
            {
                return Settings.RadeRunSaferLevel;
            }
        }

        public List<string> Permissions { get; set; }

        public override string ToString()
        {
            string str = "App details:\n";
            var sb = new System.Text.StringBuilder(str);
            sb.Append("appName = " + AppName + "\n");
            sb.Append("displayName = " + DisplayName + "\n");
            sb.Append("hostId = " + HostId + "\n");
            sb.Append("hostIdType = " + HostIdType + "\n");
            sb.Append("sessionId = " + SessionId + "\n");
            sb.Append("sequenceNum = " + SequenceNum + "\n");
            sb.Append("disabled = " + IsDisabled + "\n");
            return sb.ToString();
        }

        /// <summary>
        /// Sets or clears the mask bits. For example, flags 3 with mask 1 and value false gives 2.
        /// </summary>
        private static int SetFlag(int flags, int mask, bool value)
        {
            if (!value)
                return flags & ~mask;
            return flags | mask;
        }

        private static bool GetFlag(int flags, int mask)
        {
            return (flags & mask) != 0;
        }
    }
}
