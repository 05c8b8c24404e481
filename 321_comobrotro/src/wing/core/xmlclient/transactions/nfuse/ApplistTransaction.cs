/*
 * Asks an NFuse service for the list of applications a user can see and turns the reply into App
 * objects. The caller fills in the request properties, at least ServerType and one
 * RequestedClientTypes entry, and then runs either transact method. Both methods build the same
 * request and feed every response to HandleResponses. That walks each response's data sets and app
 * entries and adds one App per usable entry to AppData. Entries with no InName are counted in
 * BadAppsCount instead.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ServiceLocator;
    using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using com.obrotro.xml.rt;
    using NFuseProtocol;
    using Enumerable = System.Linq.Enumerable;
    using com.obrotro.wing;
    using com.obrotro.wing.util;
    using com.obrotro.wing.types;

    /// <summary>
    /// Results pile up in AppData and BadAppsCount. Neither transact method clears them, so they
    /// cover every response this instance has handled.
    /// </summary>
    public class ApplistTransaction : NFuseAccessConditionTransaction {
        private readonly AccessToken accessToken;

        public ApplistTransaction(IOConfig ioConfig, AccessToken accessToken, MPSService mpsService) : base(ioConfig, mpsService) {
            this.accessToken = accessToken;
            // Runs in the constructor so that every list property is non-null. Callers fill those
            // lists in place, because their setters are private.
            InitializeProperties();
        }

        private void InitializeProperties() {
            AppData = new List<App>();
            DesiredAttributes = new List<string>();
            RequestedClientTypes = new List<string>();
            DesiredIcons = new List<TDesiredIconData>();
            RequestAppNames = new List<string>();
        }

        public List<string> DesiredAttributes { get; private set; }
        public List<string> RequestAppNames { get; private set; }
        public List<TDesiredIconData> DesiredIcons { get; private set; }

        /// <summary>
        /// The three values go into the request as plain strings. The icon list is sent only when
        /// it holds at least one entry.
        /// </summary>
        public void AddDesiredIcon(string size, string bpp, string format) {
            DesiredIcons.Add(new TDesiredIconData { size = size, bpp = bpp, format = format });
        }

        /// <summary>
        /// These setter-only inputs are read only by BuildRequest. ClientAddress is sent only when
        /// ClientAddressType is also set.
        /// </summary>
        public string ClientName { private get; set; }
        public string ClientAddress { private get; set; }
        public string ClientAddressType { private get; set; }
        public string CRC { private get; set; }
        public string Scope { private get; set; }
        public string ServerType { private get; set; }

        public List<string> RequestedClientTypes{ get; private set; }
        /// <summary>
        /// Takes effect only when the AppProtectionPolicy feature toggle is also enabled; see
        /// BuildRequest.
        /// </summary>
        public bool AppProtectionCapable { get; set; }
        public List<App> AppData { get; private set; }
        /// <summary>
        /// Counts app-type entries that have a null or empty InName and were dropped instead of
        /// becoming an App.
        /// </summary>
        public int BadAppsCount { get; private set; }

        public override void TransactImpl() {
            AOLogEventSource.Tracer.EntryTrace("AppList Transact");
            // Only Windows tokens go through the integrated-auth check, and it runs before the
            // request is built.
            if (accessToken is WindowsToken) {
                CheckIntegratedAuthCapability(accessToken);
            }

            TRequestAppData request = BuildRequest();

            // The send can return several responses, and each one is handled in turn.
            var responses = SendAndReceiveMultipleNFuseMessages<TRequestAppData, TResponseAppData>(request, accessToken);
            HandleResponses(responses);
        }

        public override async Task TransactImplAsync() {
            AOLogEventSource.Tracer.EntryTrace("AppList Transact");
            if (accessToken is WindowsToken) {
                CheckIntegratedAuthCapability(accessToken);
            }

            TRequestAppData request = BuildRequest();
            
            var responses = await SendAndReceiveMultipleNFuseMessagesAsync<TRequestAppData, TResponseAppData>(request, accessToken);
            HandleResponses(responses);
        }

        private void HandleResponses(IEnumerable<TResponseAppData> responses) {
            foreach (var response in responses) {
                // A response with either an ErrorId or an MPSError goes to handleResponseError. If
                // that call returns, the response's app data is still processed.
                if (response.ErrorId != null || response.MPSError != null) {
                    handleResponseError(response);
                }
                ProcessResponseAppData(response);
            }

            if (AOLogEventSource.Tracer.IsEnabled()) {
                // Logs SessionId for any App whose AppName is null, so every entry still shows up
                // in the trace.
                var appNames = AppData.Select(app => app.AppName ?? app.SessionId).ToArray();
                AOLogEventSource.Tracer.AppDataResponse(appNames, BadAppsCount, ObrotroServer);
            }
        }

        /// <summary>
        /// Fills in the optional fields first and then checks the required ones. Any missing server
        /// type, client types or token throws InternalException. The request trace is written
        /// before the token check, so it also appears for a request that then fails on a null
        /// token.
        /// </summary>
        private TRequestAppData BuildRequest() {
            var req = new TRequestAppData {
                Scope = new TScope { traverse = "subtree", Scope = Scope},
                ClientName = ClientName
            };

            if (ClientAddress != null && ClientAddressType != null) {
                req.ClientAddress = new TClientAddress {
                    ClientAddress = ClientAddress,
                    addresstype = ClientAddressType
                };
            }

            // RequestAppNames is set only in InitializeProperties, so this branch always runs.
            // With no names given, it sends an empty array.
            if (RequestAppNames != null) {
                req.AppName = RequestAppNames.ToArray();
            }

            // When there are no desired attributes, DesiredDetails stays unset rather than
            // becoming an empty array.
            if (!CollectionUtils.IsNullOrEmpty(DesiredAttributes)) {
                req.DesiredDetails = DesiredAttributes.ToArray();
            }

            if (!CollectionUtils.IsNullOrEmpty(DesiredIcons)) {
                req.DesiredIconData = DesiredIcons.ToArray();
            }

            if (ServerType == null) {
                AOLogEventSource.Tracer.TraceErrorMsg("AppList -> Server Type MUST be specified.");
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            // Only one server type can be requested; it is wrapped in a one-element array.
            req.ServerType = new[] {ServerType};
            req.CRC = CRC;

            if (CollectionUtils.IsNullOrEmpty(RequestedClientTypes)) {
                AOLogEventSource.Tracer.TraceErrorMsg("AppList -> Client Type MUST be specified.");
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            req.ClientType = RequestedClientTypes.ToArray();

            AOLogEventSource.Tracer.AppDataRequest(req.AppName, req.DesiredDetails, req.ClientType, ObrotroServer);

            if (accessToken != null) {
                // The token itself, the result of QueryServiceRequiresSids and ScopeGuid all go to
                // the credential converter.
                bool isQueryServiceAuthority = QueryServiceRequiresSids(accessToken);
                req.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, isQueryServiceAuthority, ScopeGuid);
            } else {
                AOLogEventSource.Tracer.TraceErrorMsg("AppList -> Access Token is null.");
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            // The converted session context may be null. The block below handles that case before
            // appending to it.
            req.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);

            // add new session context values if the App Protection Policy Feature toggle enabled.
            var featureToggle = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            // GetInstanceOrDefault gives null when no toggle service is registered. In that case,
            // or when the toggle is off or AppProtectionCapable is false, nothing is added.
            if (featureToggle != null && featureToggle.IsEnabled("Obrotro.StoreFront.AppProtectionPolicy.Control") && AppProtectionCapable) {
                if (req.SessionContext == null) {
                    req.SessionContext = new TSessionContext();
                }

                var appProtectionCapableSessionContext = new TSessionContextEntry {
                    name = "Obrotro-AppProtection-Capable",
                    SessionContextEntry = "True" // string representation of bool Nfuse requires
                };
                // Arrays have a fixed size, so the entries are copied into a list and back. For
                // example, two existing entries become three, with the capability entry last.
                var sessionContextStringList = req.SessionContext.SessionContextEntry;
                if (sessionContextStringList != null) {
                    var newList = sessionContextStringList.ToList();
                    newList.Add(appProtectionCapableSessionContext);
                    req.SessionContext.SessionContextEntry = newList.ToArray();
                } else {
                    req.SessionContext.SessionContextEntry = new[] { appProtectionCapableSessionContext };
                }
            }

            return req;
        }

        /// <summary>
        /// Null AppDataSet arrays, null sets and sets without an AppDataList are skipped, so a
        /// response with no data adds nothing.
        /// </summary>
        private void ProcessResponseAppData(TResponseAppData appdataResponse) {
            if (appdataResponse.AppDataSet != null) {
                foreach (var appDataSet in appdataResponse.AppDataSet) {
                    if (appDataSet != null && appDataSet.AppDataList != null) {
                        ProcessAppDataSet(appDataSet);
                    }
                }
            }
        }

        private void ProcessAppDataSet(TAppDataSet appDataSet) {
            // The cookies and licence type are converted once per data set and shared by every App
            // built from that set.
            var clientCookies = CollectionUtils.ConvertArray(appDataSet.ClientCookie, cc => new NameValueTargetTriplet(cc.name, cc.ClientCookie, cc.target));
            var radeLicenseType = appDataSet.RadeLicenseType;
            foreach (var appData in appDataSet.AppDataList) {
                if (appData != null) {
                    ProcessAppData(appData, clientCookies, radeLicenseType);
                }
            }
        }

        private void ProcessAppData(TAppData appData, NameValueTargetTriplet[] clientCookies, string radeLicenseType) {
            // A missing DataType or value, or "app" in any case, counts as an application. Any
            // other data type is skipped and is not counted in BadAppsCount.
            if (appData.DataType == null || appData.DataType.value == null || Strings.EqualsIgnoreCase(appData.DataType.value, "app")) {
                if (!string.IsNullOrEmpty(appData.InName)) {
                    AppData.Add(CreateAppObj(appData, clientCookies, radeLicenseType));
                } else {
                    BadAppsCount++;
                }
            }
        }

        /// <summary>
        /// Reads only the first element of Details, and of its Settings, ContentSettings and Icon
        /// arrays. Without details, the App is built from defaults: not disabled, not a desktop, no
        /// content address and no file types.
        /// </summary>
        private static App CreateAppObj(TAppData appData, NameValueTargetTriplet[] clientCookies, string radeLicenseType) {
            string contentAddress = null;
            var isDisabled = false;
            var isDesktop = false;
            var appSettings = new AppSettings();
            FileType[] fileTypes = null;

            TDetails[] details = appData.Details;
            if (details != null && details.Length > 0 && details[0] != null) {
                if (details[0].Settings != null) {
                    TSettings xmlSettings = details[0].Settings[0];
                    isDisabled = xmlSettings.appisdisabled;
                    isDesktop = xmlSettings.appisdesktop;
                    CopySettings(xmlSettings, appSettings);
                }

                // ContentSettings is applied after Settings, so its appisdisabled, Folder,
                // Description, RemoteAccessEnabled, desktop and start-menu values win when both
                // are present. isDesktop comes only from Settings.
                if (details[0].ContentSettings != null) {
                    TContentSettings xmlContentSettings = details[0].ContentSettings[0];
                    isDisabled = xmlContentSettings.appisdisabled;
                    contentAddress = xmlContentSettings.ContentAddress;
                    CopyContentSettings(xmlContentSettings, appSettings);
                }

                if (details[0].Icon != null) {
                    // This single icon is decoded with decodeAtoP and always built as a 32-pixel
                    // Icon4Bpp.
                    string base64Icon = details[0].Icon[0];
                    byte[] iconData = ObrotroCodec.decodeAtoP(base64Icon);
                    appSettings.Icon = new Icon4Bpp(iconData, 32);
                }

                if (details[0].FileType != null) {
                    fileTypes = CollectionUtils.ConvertArray(details[0].FileType, ConvertFileType);
                }

                if (details[0].FullIconHash != null) {
                    appSettings.FullIconHash = details[0].FullIconHash;
                }

                if (details[0].FullIconData != null) {
                    byte[] fullIconData = ObrotroCodec.base64Decode(details[0].FullIconData.ToCharArray());
                    appSettings.FullIconData = new IcoData(fullIconData);
                }

                // Desktop assignment data is copied only when validateDesktopAssignmentType
                // accepts the type. Otherwise both desktop fields keep their defaults.
                if (details[0].DesktopInfo != null && AppSettings.validateDesktopAssignmentType(details[0].DesktopInfo.DesktopAssignmentType)) {
                    appSettings.DesktopAssignmentType = details[0].DesktopInfo.DesktopAssignmentType;
                    appSettings.DesktopHostName = details[0].DesktopInfo.DesktopHostName;
                }

                // This runs after CopySettings, so VPrefer values from the details replace
                // whatever SetVPrefer call CopySettings made.
                if (details[0].VPrefer != null) {
                    appSettings.SetVPrefer(  details[0].VPrefer.applimit, details[0].VPrefer.Path,
                                            details[0].VPrefer.CommandLineArgument, details[0].VPrefer.WorkingDirectory);
                }
            }

            // The sized icon list comes from appData.IconData and is separate from the single Icon
            // set above.
            appSettings.IconData = GetIconData(appData);

            // The display name falls back to InName when FName is null.
            var fName = appData.FName ?? appData.InName;
            // A null or empty zone array gives a null zone list, not an empty one.
            var appDataZone = CollectionUtils.IsNullOrEmpty(appData.Zone) ? null : appData.Zone.Select(item => item.ZoneUid).ToList();
            App appObj = new App(appData.InName, fName, appData.SeqNo, isDisabled, isDesktop, contentAddress, fileTypes, clientCookies, appData.ServerType,
                                 appData.ClientType, appData.RadeOfflineMode, radeLicenseType, appDataZone);
            // Applied after construction, so the settings gathered above are layered onto the App
            // created from the entry's basic fields.
            appObj.applySettings(appSettings);

            if (appData.Permissions != null && appData.Permissions.PermissionId != null) {
                // Permission IDs are copied into a new list, so later changes to the response
                // array do not reach the App.
                appObj.Permissions = new List<string>(appData.Permissions.PermissionId);
            }

            return appObj;
        }

        private static void CopySettings(TSettings settings, AppSettings appSettings) {
            appSettings.Folder = new FolderPath(settings.Folder).ToString();
            appSettings.Description = settings.Description;

            appSettings.WindowType = settings.WinType;
            appSettings.WindowPercentage = settings.WinScale;
            appSettings.setWindowPixels(settings.WinWidth, settings.WinHeight);
            appSettings.ColorDepth = settings.WinColor;

            appSettings.PublisherName = settings.PublisherName;
            // SSLEnabled falls back to false for anything other than exact "true" or "false". The
            // three flags below keep null in that case.
            appSettings.SSLEnabled = ParseNfuseBoolean(settings.SSLEnabled) ?? false;
            appSettings.RemoteAccessEnabled = settings.RemoteAccessEnabled;
            appSettings.RadeInitialApp = settings.RadeInitialApp;
            appSettings.RadeExtraCmdLine = settings.RadeExtraCmdLine;
            appSettings.RadeRunSaferLevel = settings.RadeRunSaferLevel;
            appSettings.HasClientHostedApps = ParseNfuseBoolean(settings.HasClientHostedApps);
            appSettings.UseRTWIMode = ParseNfuseBoolean(settings.UseRTWIMode);
            appSettings.UseConnectionBar = ParseNfuseBoolean(settings.UseConnectionBar);

            appSettings.SetVPrefer(
                appSettings.AppLimit, appSettings.Path,
                appSettings.CommandLineArgument, appSettings.WorkingDirectory);

            if (settings.SoundType != null) {
                appSettings.SoundType = settings.SoundType.SoundType;
            }

            if (settings.Encryption != null) {
                appSettings.EncryptionLevel = settings.Encryption.Encryption;
            }

            if (settings.AppOnDesktop != null) {
                appSettings.Desktop = settings.AppOnDesktop.value;
            }

            TAppInStartmenu startmenu = settings.AppInStartmenu;
            if (startmenu != null) {
                appSettings.Startmenu = startmenu.value;
                appSettings.StartmenuPath = startmenu.AppInStartmenu;
                appSettings.StartmenuRoot = startmenu.root;
            }
        }

        /// <summary>
        /// Copies only the fields that content entries carry: folder, description, remote access,
        /// desktop and start-menu placement.
        /// </summary>
        private static void CopyContentSettings(TContentSettings cSettings, AppSettings appSettings) {
            appSettings.Folder = new FolderPath(cSettings.Folder).ToString();
            appSettings.Description = cSettings.Description;
            appSettings.RemoteAccessEnabled = cSettings.RemoteAccessEnabled;

            if (cSettings.AppOnDesktop != null) {
                appSettings.Desktop = cSettings.AppOnDesktop.value;
            }

            TAppInStartmenu startmenu = cSettings.AppInStartmenu;
            if (startmenu != null) {
                appSettings.Startmenu = startmenu.value;
                appSettings.StartmenuPath = startmenu.AppInStartmenu;
                appSettings.StartmenuRoot = startmenu.root;
            }
        }

        /// <summary>
        /// Returns an empty list, never null, when the entry has no sized icons.
        /// </summary>
        private static List<Icon> GetIconData(TAppData appData) {
            var icons = appData.IconData;
            if (icons == null || icons.Length == 0) {
                return new List<Icon>();
            }

            // ConvertIconData gives null for unsupported format, size and depth combinations, and
            // those are filtered out here.
            return Enumerable.Select(icons, ConvertIconData).Where(icon => icon != null).ToList();
        }

        private static Icon ConvertIconData(TIconData iconData) {
            string format = iconData.format;
            int size = iconData.size;
            int bpp = iconData.bpp;

            // The 4-bpp check comes first, so data that both icon types accept becomes an
            // Icon4Bpp.
            if (Icon4Bpp.isSupportedIconData(format, size, bpp)) {
                byte[] data = ObrotroCodec.base64Decode(iconData.IconData.ToCharArray());
                return new Icon4Bpp(data, size);
            }

            if (Icon32Bpp.isSupportedIconData(format, size, bpp)) {
                byte[] data =  ObrotroCodec.base64Decode(iconData.IconData.ToCharArray());
                return new Icon32Bpp(data, size);
            }

            return null;
        }

        private static FileType ConvertFileType(TFileType xmlFileType) {
            // Matches "true" ignoring case. For example, "TRUE" gives true and "yes" gives false.
            var isDefault = Strings.EqualsIgnoreCase(xmlFileType.isdefault, "true");
            var overwrite = Strings.EqualsIgnoreCase(xmlFileType.overwrite, "true");

            return new FileType(xmlFileType.name, isDefault, overwrite, xmlFileType.Description, xmlFileType.Parameters, xmlFileType.FileExtension, xmlFileType.MimeType);
        }

        /// <summary>
        /// Case-sensitive and three-valued: "True" or an unknown string gives null, not false.
        /// </summary>
        private static bool? ParseNfuseBoolean(string nfuseBooleanString) {
            if ("true".Equals(nfuseBooleanString, StringComparison.Ordinal)) {
                return true;
            }

            if ("false".Equals(nfuseBooleanString, StringComparison.Ordinal)) {
                return false;
            }

            return null;
        }
    }
}
